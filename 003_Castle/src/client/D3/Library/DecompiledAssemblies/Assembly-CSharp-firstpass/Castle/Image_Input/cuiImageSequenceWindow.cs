/*
 * Plays a list of textured child windows as a flip-book. Each appended frame becomes a child
 * window sized and fitted like this one, and only the first starts visible. On each update while
 * playing and visible, the elapsed time is added to CurrentTime, which wraps modulo TimeLength
 * (FrameCount / Framerate) and shows only the frame derived from it. Without looping, playback
 * stops on the last frame. Framerate and frame paths are saved as attributes, and the frame
 * windows are left out of the serialized children.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Castle.Calcifer;
using Castle.Attributes;
using Castle.Generics;
using Castle.Serialization;
using Castle.Utilities;
using Castle.Utilities.Expressions;
using Castle.Utilities.Mathematics;
using Castle.Units;

namespace Castle {
	public class cuiImageSequenceWindow : cuiAnimatedTexturedWindow {

		#region Variables
		protected List<cuiTexturedWindow> sequence = new List<cuiTexturedWindow>();
		protected float fps = 1.0f;
		#endregion
		#region Constructor/Destructor
		protected cuiImageSequenceWindow(cuiWindow parent, string name) 
				: base(parent, name) {
            // Runs before any frames exist; the time setters skip frame display while the sequence
            // is empty.
            stop(string.Empty);
			OnUpdateEvent += updateCurrentTime;
			OnSizeEvent += onThisSize;
		}

        public static cuiImageSequenceWindow makeImageSequenceWindow(cuiWindow parent, string name, List<string> framePathList = null) {
            cuiImageSequenceWindow win = null;

            if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY) {
                // win stays null when the implementation setting matches neither case.
                win = new cuiImageSequenceWindow(parent, name);
            } else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
                win = new cuiImageSequenceWindow_Unity3D(parent, name);
            }

            // prepare the frame list
            win.appendFrameList(framePathList);

            return win;
        }
		#endregion
		public void appendFrame(string path) {
			// Children are named after this window plus their index, e.g. "anim0", "anim1".
			cuiTexturedWindow window = cuiTexturedWindow.makeTexturedWindow(this, path, Name + sequence.Count.ToString());
			// Only the first frame starts visible.
			window.Show = (sequence.Count == 0);
			window.Size = Size;
			window.Fit = Fit;
			sequence.Add(window);
		}
		public void appendFrameList(List<string> pathList) {
			if(pathList != null) {
				for(int i = 0; i < pathList.Count; ++i) {
					appendFrame(pathList[i]);
				}
			}
		}
		public void removeEndFrame() {
			if(sequence.Count > 0) {
				// The child window is destroyed before it is removed from the list.
				sequence[sequence.Count - 1].destroy();
				sequence.RemoveAt(sequence.Count - 1);
			}
		}
		public cuiTexturedWindow getFrame(int frame) {
			// Out-of-range indices return null instead of throwing.
			if(frame >= 0 && frame < sequence.Count) {
				return sequence[frame];
			}
			return null;
		}

		#region Animation Control
        protected override void applyPlay() {
        }
        protected override void applyPause() {
        }
        protected override void applyLoop(bool loop) {
        }
		protected override void applyStop() {
			// Sets the property, which also updates the visible frame, and then the field
			// directly.
			CurrentTime = 0.0f;
            currentTime = 0.0f;
		}
        protected override void applyReset() {
			CurrentTime = 0.0f;
			currentTime = 0.0f;
		}
		protected override void applyPlaySpeed() {
		}

        protected float currentTime = 0.0f;
        #region Frame Props
        public int FrameCount {
			get {
				return sequence.Count;
			}
		}
		public float Framerate {
			get {
				return fps;
			}
			set {
				fps = value;
			}
		}
		public float TimeLength {
			get {
				if(Framerate == 0.0f) {
					return 0.0f;
				}
				// 10 frames at 5 fps gives 2 seconds; the setter reverses this, so 2 seconds for
				// 10 frames sets 5 fps.
				return FrameCount / Framerate;
			}
			set {
				if(value != 0.0f) {
					Framerate = FrameCount / value;
				} else {
					Framerate = 0.0f;
				}
			}
		}
		#endregion
		private void updateCurrentTime() {
			if(State == AnimationState.PLAYING && WindowShow == true) {
				float time = CurrentTime + windowManager.getElapsedTime();
				// A non-looping run that passes the end stops and is marked PAUSED. currentTime is
				// then pinned to TimeLength, so the CurrentFrame getter keeps returning the last
				// frame.
				if(time >= TimeLength && loop == false) {
					stop();
					state = AnimationState.PAUSED;
					CurrentFrame = FrameCount - 1;
					currentTime = TimeLength;
				} else {
					CurrentTime = time;
				}
			}
		}
		#region Current Time
		public float CurrentTime {
			get {
				return currentTime;
			}
			set {
				if(value == 0.0f || TimeLength == 0.0f) {
					currentTime = 0.0f;
				} else {
					// Wraps into [0, TimeLength): with TimeLength 2, a value of 2.5 becomes 0.5.
					currentTime = value % TimeLength;
				}
				// With no frames, CurrentFrame returns -1, so display is skipped.
				if(CurrentFrame >= 0) {
					cuiTexturedWindow frameWindow = sequence[CurrentFrame];
					frameWindow.Fit = Fit;
					for(int i = 0; i < sequence.Count; ++i) {
						if(frameWindow != sequence[i]) {
							sequence[i].Show = false;
						}
					}
					frameWindow.Show = true;
				}
			}
		}

        public override Vector2i getNativeSize() {
            return this.sequence[CurrentFrame].getNativeSize();
        }
		#endregion
		#region Current Frame
		public int CurrentFrame {
			get {
				if(CurrentTime >= TimeLength) {
					return sequence.Count - 1;
				} else {
					// 0.5 s at 5 fps gives 2.5, truncated to frame 2.
					return (int)(((CurrentTime * Framerate)) % FrameCount);
				}
			}
			set {
				for(int i = 0; i < sequence.Count; ++i) {
					sequence[i].Show = false;
				}
				if(Framerate == 0.0f) {
					CurrentTime = 0.0f;
				} else {
					// Frame 3 at 5 fps maps to 0.6 s.
					CurrentTime = value / Framerate;
				}
				// Requires at least one frame, since it indexes the sequence directly.
				sequence[CurrentFrame].Show = true;
			}
		}
		#endregion
		#endregion
		#region Callbacks
		protected void onThisSize(cuiWindow sender) {
			for(int i = 0; i < sequence.Count; ++i) {
				sequence[i].sizeRelativeToParent(1.0f, 1.0f);
			}
		}
		#endregion
		public override Type getUnityType() {
			return typeof(cuiImageSequenceWindow);
		}

		#region Serialization
		#region Overrides
		public override cuiWindowDataType getWindowData() {
			string prefix = "Castle.";
			// TrimStart drops leading characters found in "Castle.", not the exact prefix; here it
			// yields "cuiImageSequenceWindow".
			cuiWindowDataType wd = new cuiWindowDataType(getUnityType().ToString().TrimStart(prefix.ToCharArray()), Name);
			wd.attributes = getWindowDataAttributes();
			List<cuiWindow> removeChildren = new List<cuiWindow>();
			for(int i = 0; i < sequence.Count; ++i) {
				removeChildren.Add(sequence[i]);
			}
			// Frame windows are skipped because the FrameList attribute recreates them on load.
			for(int i = 0; i < SubWindows.Count; ++i) {
				cuiWindow cur = SubWindows[i];
				if(removeChildren.Contains(cur) == false) {
					wd.children.Add(cur.getWindowData());
				}
			}
			return wd;
		}

		public override cuiTexturedWindow.FitStyle Fit {
			get {
				return base.Fit;
			}
			set {
				base.Fit = value;
				for(int i = 0; i < sequence.Count; ++i) {
					// Keeps every frame's fit in step with this window.
					sequence[i].Fit = base.Fit;
				}
			}
		}
		public override List<cuiAttributePair> getWindowDataAttributes () {
			List<cuiAttributePair> atts =  base.getWindowDataAttributes();
			
			atts.Add(cuiFactory.makeFramerateAttr(Framerate));
			atts.Add(cuiFactory.makeFrameListAttr(sequence));
			return atts;
		}
		public override void setWindowDataAttributes(List<cuiAttributePair> attributes) {
			base.setWindowDataAttributes(attributes);
			
			cuiAttributePair att = null;
			for(int i = 0; i < attributes.Count; ++i) {
				att = attributes[i];
				switch(att.Key) {
                    case "FrameList":
                        List<string> parsedStr = cuiFactory.parseStringList(att.Value);
                        // New frames are appended only when the paths differ in count or order;
                        // existing frames are kept, not replaced.
                        bool sameFrames = (parsedStr.Count == FrameCount);
                        for (int count = 0; count < parsedStr.Count && sameFrames; ++count)
                            sameFrames = (parsedStr[count] == sequence[count].TexturePath);
                        if (!sameFrames)
						    appendFrameList(parsedStr);
						break;
				case "FrameRate":
					Framerate = cuiFactory.parseFloat(att.Value);
					break;
				}
			}
		}
		#endregion
		#endregion
	}
}
