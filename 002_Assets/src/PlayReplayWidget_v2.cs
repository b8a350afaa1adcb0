using System;
using System.Linq;
using System.Diagnostics;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Serialization;
using Castle.Layouts;
using Castle.Plugins.iCommands;
using Castle.Actions.Collection;
using Castle.Utilities;
using Castle.Actions;


namespace CyleTia.Widgets
{
    /// <summary>
    /// @brief <!-- Description: --> PlayReplayWidget implements basic functionality of playing the whole animation and playing the animation from the beginning
    /// @section PlayReplayWidget_v2
    /// @subsection Detail Detailed Description:
    /// PlayReplayWidget extends PlayerWidget_v2, has all functionality of the PlayerWidget_v2 player and has a PlayButton which plays the animation and a ReplayButton which plays the current animation from the beginning.
    /// PlayReplayWidget has five button properties which are used in the toolkit: @ref[PlayButton] , @ref[ReplayButton] , @ref[NextButton] , @ref[PrevButton] and @ref[ResetButton] .
    /// It uses the AnimatedController property inherited from PlayerWidget_v2, which refers to the object in the scene that has animations.
    /// </summary>
    [XmlType("CyleTia.Widgets.PlayReplayWidget_v2")]
    public class PlayReplayWidget_v2 : PlayerWidget_v2
    {
    
        #region Privates
        
        /// <summary>
        /// PlayButton toggles between Play and Pause.
        /// </summary>
        cuiButton playButton;
        
        /// <summary>
        /// ReplayButton Plays the current animation from the beginning.
        /// </summary>
        cuiButton replayButton;
        
        /// <summary>
        /// NextButton plays the next animation
        /// </summary>
        cuiButton nextButton;
        
        /// <summary>
        /// PrevButton plays the previous animation
        /// </summary>
        cuiButton prevButton;
        
        /// <summary>
        /// ResetButton plays the current animation from the beginning
        /// </summary>
        cuiButton resetButton;

        /// <summary>
        /// Relative Path to PlayButton:
        /// relative to the start of the widget layout.
        /// </summary>
        public WindowPath PlayButtonPath = "";

        /// <summary>
        /// Relative Path to ReplayButton:
        /// relative to the start of the widget layout.
        /// </summary>
        public WindowPath ReplayButtonPath = "";

        /// <summary>
        /// Relative Path to NextButton:
        /// relative to the start of the widget layout.
        /// </summary>
        public WindowPath NextButtonPath = "";

        /// <summary>
        /// Relative Path to PrevButton:
        /// relative to the start of the widget layout.
        /// </summary>
        public WindowPath PrevButtonPath = "";

        /// <summary>
        /// Relative Path to ResetButton:
        /// relative to the start of the widget layout.
        /// </summary>
        public WindowPath ResetButtonPath = "";
        #endregion
        
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>

        public PlayReplayWidget_v2() : base() { }
        #endregion
        
        #region Overrides

        /// <summary>
        /// If the client needs to locate non-class properties
        /// they can override this function
        /// they MUST call base.start() first
        /// </summary>
        public override void start()
        {
            base.start();
            findPlayButton();
            findReplayButton();
            findNextButton();
            findPrevButton();
            findResetButton();
            CurrentAnimation = 0;
            if (controller != null)
            {
                controller.Dispose();
                controller = null;
            }
            controller = new PlayReplayController_v2(this);
        }
        #endregion
        
        #region Utilities
        
        /// <summary>
        /// Finds the Path to PlayButton.
        /// </summary>
        private void findPlayButton()
        {
            if (PlayButtonPath != "")
            {
                cuiWindow tempWin = TopWindow.Parent.getWindowByPath(PlayButtonPath, false, false);
                if ((tempWin != null) && (tempWin is cuiButton))
                {
                    playButton = (cuiButton)tempWin;
                }
                else UnityEngine.Debug.Log("Cannot find PLAYBUTTON at path: " + PlayButtonPath );
            }
            else UnityEngine.Debug.Log("PLAYBUTTON path is null");
        }

        /// <summary>
        /// Finds the path to ReplayButton
        /// </summary>
        private void findReplayButton()
        {
            if (ReplayButtonPath != "")
            {
                cuiWindow tempWin = TopWindow.Parent.getWindowByPath(ReplayButtonPath, false, false);
                if ((tempWin != null) && (tempWin is cuiButton))
                {
                    replayButton = (cuiButton)tempWin;
                }
                else UnityEngine.Debug.LogError("Cannot find REPLAYBUTTON at path: " + ReplayButtonPath);
            }
            else UnityEngine.Debug.Log("REPLAYBUTTON path is null");
        }

        /// <summary>
        /// Finds the path to NextButton
        /// </summary>
        private void findNextButton()
        {
            try
            {
                if (NextButtonPath != "")
                {
                    cuiWindow tempWin = TopWindow.Parent.getWindowByPath(NextButtonPath, false, false);
                    if ((tempWin != null) && (tempWin is cuiButton))
                    {
                        nextButton = (cuiButton)tempWin;
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log(e.Message + " : " + e.StackTrace);
            }
        }

        /// <summary>
        /// Finds the path to PrevButton
        /// </summary>
        private void findPrevButton()
        {
            if (PrevButtonPath != "")
            {
                cuiWindow tempWin = TopWindow.Parent.getWindowByPath(PrevButtonPath, false, false);
                if ((tempWin != null) && (tempWin is cuiButton))
                {
                    prevButton = (cuiButton)tempWin;
                }
                else UnityEngine.Debug.LogError("Cannot find PREVBUTTON at path: " + PrevButtonPath);
            }
            else UnityEngine.Debug.Log("PREVBUTTON path is null");
        }

        /// <summary>
        /// Finds the path to ResetButton
        /// </summary>
        private void findResetButton()
        {
            if (ResetButtonPath != "")
            {
                cuiWindow tempWin = TopWindow.Parent.getWindowByPath(ResetButtonPath, false, false);
                if ((tempWin != null) && (tempWin is cuiButton))
                {
                    resetButton = (cuiButton)tempWin;
                }
                else UnityEngine.Debug.LogError("Cannot find RESETBUTTON at path: " + ResetButtonPath);
            }
            else UnityEngine.Debug.Log("RESETBUTTON path is null");
        }
       #endregion
    
        #region Properties

        /// <summary>
        /// PlayButton toggles between Play and Pause.
        /// </summary>
        [XmlIgnore]
        public cuiButton PlayButton
        {
            get
            {
                return playButton;
            }
            set
            {
                playButton = value;
                if (playButton != null)
                {
                    PlayButtonPath = TopWindow.Parent.getPathToAnyRelative(playButton);
                }
                else
                {
                    PlayButtonPath = "";
                }
            }
        }

        /// <summary>
        ///  ReplayButton Plays the current animation from the beginning.
        /// </summary>
        [XmlIgnore]
        public cuiButton ReplayButton
        {
            get
            {
                return replayButton;
            }
            set
            {
                replayButton = value;
                if (replayButton != null)
                {
                    ReplayButtonPath = TopWindow.Parent.getPathToAnyRelative(replayButton); // mend: find*Button reads the path from TopWindow.Parent
                }
                else
                {
                    ReplayButtonPath = "";
                }
            }
        }

        /// <summary>
        /// NextButton plays the next animation
        /// </summary>
        [XmlIgnore]
        public cuiButton NextButton
        {
            get
            {
                return nextButton;
            }
            set
            {
                nextButton = value;
                if (nextButton != null)
                {
                    NextButtonPath = TopWindow.Parent.getPathToAnyRelative(nextButton); // mend: find*Button reads the path from TopWindow.Parent
                }
                else
                {
                    NextButtonPath = "";
                }
            }
        }

        /// <summary>
        /// PrevButton plays the previous animation
        /// </summary>
        [XmlIgnore]
        public cuiButton PrevButton
        {
            get
            {
                return prevButton;
            }
            set
            {
                prevButton = value;
                if (prevButton != null)
                {
                    PrevButtonPath = TopWindow.Parent.getPathToAnyRelative(prevButton); // mend: find*Button reads the path from TopWindow.Parent
                }
                else
                {
                    PrevButtonPath = "";
                }
            }
        }

        /// <summary>
        /// ResetButton plays the current animation from the beginning
        /// </summary>
        [XmlIgnore]
        public cuiButton ResetButton
        {
            get
            {
                return resetButton;
            }
            set
            {
                resetButton = value;
                if (resetButton != null)
                {
                    ResetButtonPath = TopWindow.Parent.getPathToAnyRelative(resetButton); // mend: find*Button reads the path from TopWindow.Parent
                }
                else
                {
                    ResetButtonPath = "";
                }
            }
        }
        #endregion
    }

    
}
