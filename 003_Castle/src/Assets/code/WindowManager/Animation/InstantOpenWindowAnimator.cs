/*
 * Shows or hides a window at once instead of animating it. play maps the two supported names to
 * setting Target.Show to true or false. The other interface methods do nothing. Target must be
 * assigned before play, or the setter call throws NullReferenceException.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;

namespace Castle
{
	public class InstantOpenWindowAnimator: WindowShowAnimationController
	{
        // Supported Animations
        public const string Animation_Show = "AnimateShow";
        public const string Animation_Hide = "AnimateHide";

		private cuiWindow target;
		
		public InstantOpenWindowAnimator()
		{
		}
        #region AnimatableUI Interface

        /// <summary>
        /// The comparison is an exact, case-sensitive match. Any other name throws and lists the
        /// two supported names.
        /// </summary>
        public void play(string animation)
        {
            if (Animation_Show == animation)
            {
                AnimateShow();
            }
            else if (Animation_Hide == animation)
            {
                AnimateHide();
            }
            else
                throw new Exception("Unknown param animation: [" + animation + "]. Support Animations [" + InstantOpenWindowAnimator.Animation_Show + ", " + InstantOpenWindowAnimator.Animation_Hide + "]");
        }

        public void pause(string animation)
        {
        }

        public void stop(string animation)
        {
        }

        public void reset()
        {
        }

        /// <summary>
        /// Left out of XML serialization, so a deserialized animator needs Target assigned again.
        /// </summary>
        [XmlIgnore]
        public cuiWindow Target
        {
            get
            {
                return this.target;
            }
            set
            {
                this.target = value;
            }
        }

        public void AnimateShow()
        {
            Target.Show = true;
        }

        public void AnimateHide()
        {
            Target.Show = false;
        }

        public void end()
        {
        }
        #endregion
	}
}
