/*
 * Base class for windows that show a resource. The static factory inspects a path and returns a
 * color, texture, game-object or movie window, or a plain control when none match. Setting
 * ResourcePath stores the raw text in a dtText and passes its Value to applyResourcePath, which
 * subclasses override to load the resource. With ObstructInputEvents on, pointer events inside the
 * window are marked used so later receivers that check Used ignore them. Both settings round-trip
 * through the window attributes.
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
	public class cuiGraphicControl : cuiWindow, cuiGraphicControlInterface {

		#region Variables
		protected Castle.dtText resourcePath = dtText.makeText(string.Empty, string.Empty);
		#endregion

		#region Constructor/Destructor
		protected cuiGraphicControl(cuiWindow parent, string name) 
				: base(parent, name) {
		}
		/// <summary>
		/// A string that dtFactory accepts as a color takes priority over any resource lookup.
		/// Otherwise the resource is withdrawn from caResourcePool by path.Value and dispatched on
		/// its runtime type. The movie branch needs no loaded resource, only the UNITY3D
		/// implementation and a path containing StreamingAssets.
		/// </summary>
		public static cuiGraphicControl makeGraphicControl(cuiWindow parent, string pathToResource, string name = "") {
            dtText path = dtText.makeText(string.Empty, string.Empty);
            path.RawValue = pathToResource;

            cuiGraphicControl win = null;
            if (dtFactory.tryMakeColor(pathToResource)) {
                win = cuiColorWindow.makeColorWindow(parent, pathToResource, name);
            }
            else {
                // check to see what kind of resource is at the path
                UnityEngine.Object resource = caResourcePool.withdraw<UnityEngine.Object>(path.Value, false, true);
                if (resource is Texture2D) {
                    win = cuiTexturedWindow.makeTexturedWindow(parent, path.Value, name);
                }
                else if (resource is GameObject) {
                    win = cuiGameObjectWindow.makeGameObjectWindow(parent, path.Value, name);
                }
                else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D && (path.Value).Contains("StreamingAssets")) {
                    win = cuiMovieTexturedWindow.makeMovieTexturedWindow(parent, path.Value, name);
                }
                else {
                    // The fallback is created without the path, so its ResourcePath stays empty.
                    win = new cuiGraphicControl(parent, name);
                }
            }
            return win;
		}
		#endregion

        protected virtual void applyResourcePath(string path) {
        }
        public void setResourcePath(string path) {
            ResourcePath = path;
        }
        public string ResourcePath {
            get {
                return resourcePath.Value;
            }
            // RawValue keeps what was assigned. Value is what both the getter and
            // applyResourcePath receive.
            set {
                resourcePath.RawValue = value;
                applyResourcePath(resourcePath.Value);
            }
        }

        public virtual Vector2i getNativeSize() {
            return this.Size;
        }


		#region Variables
		private bool obstructInputEvents = false;
		#endregion
		/// <summary>
		/// Only presses and releases inside the window are consumed. Moves, events outside it, and
		/// events already used pass through untouched.
		/// </summary>
		protected override void receiveMouseInput(cuiMouseEvent mouseEvent) {
			if (ObstructInputEvents == true && mouseEvent.Used == false && containsScreenPos(mouseEvent.Pos) == true) {
				if (mouseEvent.isAnyButton(cuiMouseEvent.MouseState.PRESS) || mouseEvent.isAnyButton(cuiMouseEvent.MouseState.RELEASE)) {
					mouseEvent.use();
				}
			}
		}
		/// <summary>
		/// Unlike mouse input, a touch in any state inside the window is consumed.
		/// </summary>
		protected override void receiveTouchInput(cuiTouchEvent touchEvent) {
			if (ObstructInputEvents == true && touchEvent.Used == false && containsScreenPos((Vector2i)touchEvent.Pos) == true) {
				touchEvent.use();
			}
		}

		public override Type getUnityType() {
			return typeof(cuiGraphicControl);
		}
		
		#region Serialization
		#region Overrides
		#region cuiGraphicControlInterface
		public bool ObstructInputEvents {
			get {
				return obstructInputEvents;
			}
			set {
				obstructInputEvents = value;
			}
		}
		#endregion

		/// <summary>
		/// An empty path is not written, so an unset resource leaves no attribute.
		/// </summary>
		public override List<cuiAttributePair> getWindowDataAttributes () {
			List<cuiAttributePair> atts =  base.getWindowDataAttributes();
            if (ResourcePath != string.Empty)
                atts.Add(cuiFactory.makeResourcePathAttr(ResourcePath));
			atts.Add(cuiFactory.makeAttr("ObstructInputEvents", ObstructInputEvents.ToString()));
			return atts;
		}
		public override void setWindowDataAttributes(List<cuiAttributePair> attributes) {
			base.setWindowDataAttributes(attributes);
			
			cuiAttributePair att = null;
			for(int i = 0; i < attributes.Count; ++i) {
				att = attributes[i];
				switch(att.Key) {
                    
                // Goes through the ResourcePath setter, so the resource loads while the attributes
                // are still being read.
                case "ResourcePath":
						string name = att.value;
						setResourcePath(name);
						break;
				case "ObstructInputEvents":
					ObstructInputEvents = bool.Parse(att.value);
					break;
				}
			}
		}
		#endregion
		#endregion
	}
}
