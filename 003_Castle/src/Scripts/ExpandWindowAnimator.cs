/*
 * Animates a window's show and hide by key-framing its relative position and size between a tiny
 * collapsed rectangle and the rectangle captured when Target was set, with Mode choosing where the
 * collapsed rectangle sits. Target must be assigned first, because its setter records the window's
 * rect and each text sub-control's position, size and visibility, and AnimateShow and AnimateHide
 * build their keys from those saved values. Looping, speed, progress, state and events all pass
 * through to the single box animation. On show, each label gets its own animation. On hide, the
 * labels are hidden at once, and end restores their saved visibility.
 */
using UnityEngine;
using System.Collections.Generic;
using Castle.Generics;
using Castle.Units;

namespace Castle
{
	public abstract class ExpandWindowAnimator : WindowShowAnimationController, AnimationController
	{
		/// <summary>
		/// Each mode is handled by a branch in both AnimateShow and AnimateHide, which set the
		/// collapsed rectangle for that mode.
		/// </summary>
		public enum ExpandMode {TOPLEFT_BOTTOMRIGHT, RIGHT_LEFT, CENTER_OUT, LEFT_RIGHT}
		public ExpandMode Mode;
		
		public const string Animation_Show = "AnimateShow";
		public const string Animation_Hide = "AnimateHide";
		
		private cuiWindow target;
		
		/// <summary>
		/// Subscribing here means OnAnimationEnd runs after every box animation, whether it is a
		/// show or a hide.
		/// </summary>
		public ExpandWindowAnimator()
		{
			animBox = new cuiStylerAnimation();
			animBox.OnAnimationEnd += OnAnimationEnd;
			animBox.Speed = 5f;
		}

		cuiStylerAnimation animBox;

		/// <summary>
		/// animTexts and the three orig*Labels lists are parallel to labels by index, since the
		/// Target setter rebuilds them together. Index i therefore refers to the same label in
		/// every list.
		/// </summary>
		List<cuiStylerAnimation> animTexts = new List<cuiStylerAnimation>();
		List<cuiTextControl> labels = new List<cuiTextControl> ();
		Vector2f origSize;
		Vector2f origPos;
		List<Vector2i> origSizeLabels = new List<Vector2i>();
		List<bool> origShowLabels = new List<bool>();
		List<Vector2i> origPosLabels = new List<Vector2i>();
		
		/// <summary>
		/// AutoPlay and PlayAll always report false and ignore any assignment.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore()]public bool AutoPlay
		{
			get
			{
				return false;
			}
			set
			{
			}
		}
		public bool PlayAll
		{
			get
			{
				return false;
			}
			set
			{
			}
		}
		public bool Loop
		{
			get
			{
				return animBox.Loop;
			}
			set
			{
				animBox.Loop = value;
			}
		}
		public float Progress
		{
			get
			{
				return animBox.animation.Progress;
			}
		}
		[System.Xml.Serialization.XmlIgnore()]public cuiAnimatedTexturedWindow.AnimationState State
		{
			get
			{
				return animBox.animation.State;
			}
		}
		[System.Xml.Serialization.XmlIgnore()]
		public ObservableEvent onAnimationLoopDelegate
		{
			get
			{
				return animBox.animation.onAnimationLoopDelegate;
			}
			set
			{
				animBox.animation.onAnimationLoopDelegate = value;
			}
		}
		[System.Xml.Serialization.XmlIgnore()]
		public ObservableEvent<AnimationController,string,cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange 
		{
			get
			{
				return animBox.animation.OnAnimationStateChange;
			}
			set
			{
				animBox.animation.OnAnimationStateChange = value;
			}
		}
		[System.Xml.Serialization.XmlIgnore()]
		public ObservableEvent<AnimationController,string> OnStop 
		{
			get
			{
				return animBox.animation.OnStop;
			}
			set
			{
				animBox.animation.OnStop = value;
			}
		}
		/// <summary>
		/// Only the two constant names are accepted, and any other string throws.
		/// </summary>
		public void play(string animation)
		{
			if (Animation_Show==animation)
			{
				AnimateShow();
			}
			else if (Animation_Hide==animation)
			{
				AnimateHide();
			}
			else
				throw new System.Exception("Unknown param animation: ["+animation+"]. Support Animations [AnimateShow, AnimateHide]");
		}
		public void pause(string animation)
		{
			animBox.animation.pause(animation);
		}
		public void stop(string animation)
		{
			animBox.animation.stop(animation);
		}

		/// <summary>
		/// Re-applies the box's current keys and leaves the label animations untouched.
		/// </summary>
		public void reset()
		{
			animBox.apply();
		}
		
		[System.Xml.Serialization.XmlIgnore()]
		public cuiWindow Target
		{
			get
			{
				return target;
			}
			set
			{
				target = value;
				if (target!=null) 
				{
					// The snapshot is taken at assignment time, so if the window is moved or
					// resized later, the keys still use the old rect until Target is set again.
					// Setting null keeps the previous snapshot.
					labels = target.getAllSubWindowsByType<cuiTextControl>();
					animTexts.Clear();
					origShowLabels.Clear();
					origPosLabels.Clear();
					origSizeLabels.Clear();
					for (int i=0;i<labels.Count;i++)
					{
						animTexts.Add(new cuiStylerAnimation());
						animTexts[i].Speed = 5f;
						origPosLabels.Add(labels[i].Pos);
						origSizeLabels.Add(labels[i].Size);
						origShowLabels.Add(labels[i].Show);
					}
					origPos = target.RelativePos;
					origSize = target.RelativeSize;
				}
			}
		}

		[System.Xml.Serialization.XmlIgnore()]
		public float Speed
		{
			get
			{
				return animBox.Speed;
			}
			set
			{
				animBox.Speed = value;
			}
		}
		
		public void AnimateShow ()
		{
			if (Target==null){throw new System.Exception("PopoutWindowAnimator.TopWindow must be not be NULL  before AnimateHide()");}
			
			animBox.clearAllKeys();
			animBox.Target = Target;
			// Speed is reset to 5 on every call, which overrides any value set through the Speed
			// property.
			animBox.Speed = 5f;
			if (Mode==ExpandMode.TOPLEFT_BOTTOMRIGHT)
			{
				// The animation starts from a 0.01 by 0.01 rect shifted 0.188 to the right. For
				// example, origPos (0.2, 0.3) gives a start at (0.388, 0.3), and the rect grows to
				// full size at key 1.
				animBox.addRelativeKey(0f, true, origPos + new Vector2f(0.188, 0), new Vector2f(0.01,0.01), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
				animBox.addRelativeKey(1f, true, origPos, origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			}
			else if (Mode==ExpandMode.RIGHT_LEFT)
			{
				// The animation starts as a strip 0.01 wide at the right edge. For example, pos.x
				// 0.2 and size.x 0.5 give x = 0.69, and the window then widens leftward to its
				// full width.
				animBox.addRelativeKey(0f, true, new Vector2f(origPos.x+origSize.x-.01f, origPos.y), new Vector2f(0.01f,origSize.y), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
				animBox.addRelativeKey(1f, true, origPos, origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			}
			else if (Mode==ExpandMode.LEFT_RIGHT)
			{
				animBox.addRelativeKey(0f, true, origPos, new Vector2f(0.01f,origSize.y), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
				animBox.addRelativeKey(1f, true, origPos, origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			}
			else if (Mode==ExpandMode.CENTER_OUT)
			{
				// The animation starts as a 0.01 square at the centre. For example, pos (0.2, 0.3)
				// and size (0.4, 0.2) give a start at (0.4, 0.4).
				animBox.addRelativeKey(0f, true, new Vector2f(origPos.x + 0.5f*origSize.x, origPos.y + 0.5f*origSize.y), new Vector2f(0.01,0.01), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
				animBox.addRelativeKey(1f, true, origPos, origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			}
			
			animBox.apply();
			for (int i=0;i<animTexts.Count;i++)
			{
				animTexts[i].clearAllKeys();
				animTexts[i].Target = labels[i];
				animTexts[i].Speed = 5f;
				// Each label is hidden at key 0 and gets back its saved visibility at key 1. Its
				// position and size do not change.
				animTexts[i].addKey(0f, false, origPosLabels[i], origSizeLabels[i], cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
				animTexts[i].addKey(1, origShowLabels[i], origPosLabels[i], origSizeLabels[i], cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
				animTexts[i].apply();
			}
			
		}
		
		public void AnimateHide ()
		{
			if (animBox==null){throw new System.Exception("PopoutWindowAnimator.TopWindow must be not be NULL before AnimateHide()");}
			// Hide does nothing while the box animation is stopped.
			if (animBox.animation.State == cuiAnimatedTexturedWindow.AnimationState.STOPPED) return;
			
			animBox.clearAllKeys();
			animBox.Target = Target;
			animBox.Speed = 5f;
			
			if (Mode == ExpandMode.TOPLEFT_BOTTOMRIGHT)
			{
				// The start key keeps the window's current Show value, and the end key is the
				// reverse of the show's collapsed rect for this mode.
				animBox.addRelativeKey(0f, Target.Show, origPos, origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);	
				animBox.addRelativeKey(1f, false, origPos + new Vector2f(0.188, 0), new Vector2f(0.01,0.01), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			}
			else if (Mode==ExpandMode.RIGHT_LEFT)
			{
				animBox.addRelativeKey(0f, Target.Show, origPos , origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
				animBox.addRelativeKey(1f, false, new Vector2f(origPos.x+origSize.x-0.01f, origPos.y), new Vector2f(0.01f,origSize.y), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			}
			else if (Mode==ExpandMode.LEFT_RIGHT)
			{
				animBox.addRelativeKey(0f, Target.Show, origPos, origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
				animBox.addRelativeKey(1f, false, origPos, new Vector2f(0.01f,origSize.y), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			}
			else if (Mode==ExpandMode.CENTER_OUT)
			{
				animBox.addRelativeKey(0f, Target.Show, origPos, origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);	
				animBox.addRelativeKey(1f, false, origPos +0.5f*origSize, new Vector2f(0.01,0.01), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			}
			
			// The final key puts the rect back to its original position and size while keeping the
			// window hidden, so the hidden window ends with its full-size layout.
			animBox.addRelativeKey(2f, false, origPos, origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			
			animBox.apply();
			
			// Labels are hidden immediately rather than animated out.
			for (int i=0;i<animTexts.Count;i++)
			{
				animTexts[i].Target = labels[i];
				animTexts[i].Target.Show = false;
			}
		}
		/// <summary>
		/// This runs only when the window is visible after the animation. Each scrolling sub-window
		/// then recalculates its scroll size and nudges ScrollPos.y by 1.
		/// </summary>
		protected void OnAnimationEnd (cuiWindow sender = null)
		{
			if (Target.Show == true)
			{
				List<cuiScrollingWindow> scrollWindows = Target.getAllSubWindowsByType<cuiScrollingWindow>();
				foreach (cuiScrollingWindow sw in scrollWindows)
				{
					sw.calculateScrollSize();
					sw.ScrollPos = new Vector2i(sw.ScrollPos.x, sw.ScrollPos.y+1);
				}
			}
		}

		/// <summary>
		/// Restores each label's visibility from the snapshot taken when Target was set.
		/// </summary>
		public void end ()
		{
			for (int i = 0; i < labels.Count; i ++)
			{
				labels[i].Show = origShowLabels[i];
			}
		}
	}
	
	/// <summary>
	/// Each subclass only presets Mode, so an animator for a given direction can be created without
	/// setting Mode by hand.
	/// </summary>
	public class ExpandTopLeft_BottomRightWindowAnimator : ExpandWindowAnimator
	{
		public ExpandTopLeft_BottomRightWindowAnimator()
		{
			Mode = ExpandMode.TOPLEFT_BOTTOMRIGHT;
		}
	}
	public class ExpandLeft_RightWindowAnimator : ExpandWindowAnimator
	{
		public ExpandLeft_RightWindowAnimator()
		{
			Mode = ExpandMode.LEFT_RIGHT;
		}
	}
	public class ExpandRight_LeftWindowAnimator : ExpandWindowAnimator
	{
		public ExpandRight_LeftWindowAnimator()
		{
			Mode = ExpandMode.RIGHT_LEFT;
		}
	}
	public class ExpandCenter_OutWindowAnimator : ExpandWindowAnimator
	{
		public ExpandCenter_OutWindowAnimator()
		{
			Mode = ExpandMode.CENTER_OUT;
		}
	}
}
