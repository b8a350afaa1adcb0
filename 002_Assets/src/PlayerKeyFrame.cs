using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Serialization;
using Castle.Utilities;
using Castle.Layouts;

namespace CyleTia.Widgets
{
    /// <summary>
    /// PlayerKeyFrame is a data class used with Player widget components that implement iPlayerWidget_v1
    /// 
    /// The PlayerKeyFrame defines a point in animation progress that must be reached before additional
    /// functionality (like enabling/disabling controls) or audio play.
    /// 
    /// The durationTimer is used to separate animation procession (like a slider) from key events. Think
    /// of it as a pause to make sure the user sees particular animation occurring (playing audio or displaying
    /// text as a script) before proceeding.
    /// 
    /// PlayerKeyFrame is also Observable through its OnStart and OnEnd events
    /// </summary>
    [XmlType("CyleTia.Widgets.PlayerKeyFrame")]
    public class PlayerKeyFrame : iNamed, iGloballyUniqueID, MemberItem_PathUtilityFindable, iSerializable
    {
        public enum PlayerKeyFrameAction
        {
            None,
            Freeze
        }
        #region Public
        public PlayerKeyFrameAction Action = PlayerKeyFrameAction.None;
        #endregion
        #region Events
        #region Private
        ObservableEvent<PlayerKeyFrame> _OnStart = new ObservableEvent<PlayerKeyFrame>();
        ObservableEvent<PlayerKeyFrame> _OnEnd = new ObservableEvent<PlayerKeyFrame>();
        #endregion
        #region Properites
        [XmlIgnore]
        public ObservableEvent<PlayerKeyFrame> OnStart
        {
            get { return _OnStart; }
            set { _OnStart = value; }
        }
        [XmlIgnore]
        public ObservableEvent<PlayerKeyFrame> OnEnd
        {
            get { return _OnEnd; }
            set { _OnEnd = value; }
        }
        #endregion
        #endregion
        #region Methods
        #region Private
        /// <summary>
        /// Track whether keyframe's start event has been fired
        /// </summary>
        private bool _fired = false;
        /// <summary>
        /// Timer used for watching animation duration associated with current key value being coded
        /// (For example, define a duration between period for play audio)
        /// </summary>
        SimpleMainThreadTimer durationTimer = null;
        #endregion
        #region Public
        /// <summary>
        /// start may be fired to begin keyframe processing of updates and proceeding
        /// to keyframe complete (if animation still progress past keyframe)
        /// </summary>
        public void start()
        {
            if (durationTimer != null)
            {
                durationTimer.onFire -= durationFired;
                durationTimer.stop();
                durationTimer = null;
            }

            durationTimer = new SimpleMainThreadTimer(Duration_Sec);
            durationTimer.onFire += durationFired;
            durationTimer.start();

            _fired = true;
            OnStart.fire(this);
        }

        /// <summary>
        /// Method is fired by SimpleMainThreadTimer when duration for responsiveness has elapsed
        /// </summary>
        private void durationFired()
        {
            end();
        }
        /// <summary>
        /// end may be called to force keyframe completion. 
        /// </summary>
        public void end()
        {
            if (durationTimer != null)
            {
                durationTimer.onFire -= durationFired;
                durationTimer.stop();
                durationTimer = null;
            }

            OnEnd.fire(this);
        }
        /// <summary>
        /// reset must be called to allow keyframe to proceed to completion again at subsequent ProgressValue
        /// </summary>
        public void reset()
        {
            if (durationTimer != null)
            {
                durationTimer.onFire -= durationFired;
                durationTimer.stop();
                durationTimer = null;
            }
            _fired = false;
        }
        #endregion
        #endregion
        #region Properites
        [XmlAttribute("UID")]
        public string UID
        {
            get { return _UID; }
            set { _UID = value; }
        }
        public void generateGUID()
        {
            _UID = Guid.NewGuid().ToString();
        }
        [XmlAttribute("Name")]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private float _ProgressValue = 0;
        public float ProgressValue
        {
            get { return _ProgressValue; }
            set { _ProgressValue = value; }
        }

        private float _Duration = 0;
        public float Duration_Sec
        {
            get { return _Duration; }
            set { _Duration = value; }
        }

        [XmlIgnore]
        public bool Fired
        {
            get { return _fired; }
        }
        #endregion

        #region Constructors
        string _UID = string.Empty;
        string _Name = string.Empty;

        public PlayerKeyFrame()
            : base()
        {
            generateGUID();
            Name = UID;
        }
        #endregion
    }
}
