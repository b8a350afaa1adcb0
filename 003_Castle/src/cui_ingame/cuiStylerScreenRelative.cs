/*
 * Sizes and places a target window as fractions of the viewport resolution, with an optional pixel
 * padding added to the size. Each setter stores its value and calls apply, which runs
 * calculateRegion on the target's current region. In that call calculateSize scales the size
 * first, calculatePosition then scales the position of the resized region, and the result is
 * written back to the window. Each calculate step leaves the region as it was and reports no
 * change when its option is NONE or the window has no window manager. The preventFallacy flag from
 * the base class stops apply from re-entering itself while the window is being updated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Castle.Utilities;
using Castle.Units;
using Castle.Generics;

namespace Castle
{
	public class cuiStylerScreenRelative : cuiStyler_Base, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler
	{
		/// <summary>
		/// Picks which viewport dimension scales each axis; NONE leaves that part of the region
		/// alone and makes the matching calculate method return false.
		/// </summary>
		public enum RelativeOptions
		{
			NONE = 0,
			WIDTHHEIGHT = 1, // the window pos relative to the screen size
			WIDTH = 2, // the window pos relative to the screen width // stays rect - but might cut boarders of window
			HEIGHT = 3, // the window pos relative to the screen height // stays rect - but might cut boarders of window
			WIDTHONLY = 4, // the window pos.x relative to the screen width, pos.y stays the same // stays rect - but might cut boarders of window
			HEIGHTONLY = 5, // the window pos.y relative to the screen height, pos.x stays the same // stays rect - but might cut boarders of window
		}
		private RelativeOptions sizeOptions = RelativeOptions.NONE;
		private RelativeOptions posOptions = RelativeOptions.NONE;
		/// <summary>
		/// With WIDTH or HEIGHT both components multiply the same dimension, so a size of (0.5,
		/// 0.5) under HEIGHT on a 1920x1080 viewport gives about 540x540 and stays square.
		/// </summary>
		private Vector2f size = new Vector2f(0, 0); // relative to the screen size
		private Vector2f pos = new Vector2f(0, 0); // relative to the screen size

		/// <summary>
		/// Pixels added to the size after the relative scaling, so they do not grow or shrink with
		/// the screen.
		/// </summary>
		private Vector2i padding = new Vector2i(0, 0);

		public cuiStylerScreenRelative()
		{
		}
		public cuiStylerScreenRelative(cuiStylerScreenRelative copy) : base(copy)
		{
			this.size = copy.size;
			this.pos = copy.pos;
			this.posOptions = copy.posOptions;
			this.sizeOptions = copy.sizeOptions;
			this.padding = copy.padding;
		}
		/// <summary>
		/// Stores the option and the fraction together, applies at once even when nothing changed,
		/// and returns this so calls can be chained.
		/// </summary>
		public cuiStylerScreenRelative setSize(RelativeOptions options, Vector2f relative)
		{
			this.sizeOptions = options;
			this.size = relative;
			apply();

			return this;
		}
		public cuiStylerScreenRelative setPos(RelativeOptions options, Vector2f relative)
		{
			this.posOptions = options;
			this.pos = relative;
			apply();

			return this;
		}
		/// <summary>
		/// The property setters apply only when the value actually changes, so assigning the same
		/// value twice does not lay the window out again.
		/// </summary>
		public RelativeOptions SizeOptions
		{
			get { return sizeOptions; }
			set
			{
				if (value != sizeOptions)
				{
					sizeOptions = value;
					apply();
				}
			}
		}
		public RelativeOptions PosOptions
		{
			get { return posOptions; }
			set
			{
				if (value != posOptions)
				{
					posOptions = value;
					apply();
				}
			}
		}

		public Vector2f RelativeSize
		{
			get { return size; }
			set
			{
				if (value != size)
				{
					size = value;
					apply();
				}
			}
		}

		public Vector2f RelativePos
		{
			get { return pos; }
			set
			{
				if (value != pos)
				{
					pos = value;
					apply();
				}
			}
		}

		/// <summary>
		/// Size runs first and its result feeds the position step, so the returned region holds
		/// both changes; the result is true when either option is not NONE.
		/// </summary>
		public bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			bool hasChange = false;

			WindowRegion tempReg = new WindowRegion(region);
			newRegion = new WindowRegion(region);

			hasChange |= calculateSize(window, region, out tempReg);
			hasChange |= calculatePosition(window, tempReg, out newRegion);

			return hasChange;
		}

		public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			bool hasChange = false;

			newRegion = new WindowRegion(region);

			if (window.WindowManager == null)
			{
				return false;
			}

			Vector2i viewResolution = Target.WindowManager.getViewport().Resolution;

			// Example with WIDTHHEIGHT: pos (0.5, 0.25) on a 1920x1080 viewport gives a screen
			// position of about (960, 270); WIDTHONLY and HEIGHTONLY keep the other axis from the
			// incoming region.
			if (posOptions != RelativeOptions.NONE)
			{
				var current_coord = window.PositionCoordinates;

				if (posOptions == RelativeOptions.HEIGHT)
				{
					newRegion.ScreenPos = new Vector2i(pos.x * viewResolution.y, pos.y * viewResolution.y);
				} else if (posOptions == RelativeOptions.WIDTH)
				{
					newRegion.ScreenPos = new Vector2i(pos.x * viewResolution.x, pos.y * viewResolution.x);
				} else if (posOptions == RelativeOptions.WIDTHHEIGHT)
				{
					newRegion.ScreenPos = new Vector2i(pos.x * viewResolution.x, pos.y * viewResolution.y);
				} else if (posOptions == RelativeOptions.WIDTHONLY)
				{
					newRegion.ScreenPos = new Vector2i(pos.x * viewResolution.x, newRegion.ScreenPos.y);
				} else if (posOptions == RelativeOptions.HEIGHTONLY)
				{
					newRegion.ScreenPos = new Vector2i(newRegion.ScreenPos.x, pos.y * viewResolution.y);
				}

				// The region is switched to screen coordinates while it recalculates from the
				// window, then set back to the window's own position mode so that mode is kept.
				newRegion.PositionCoordinates = cuiWindow.Coordinates.Screen;
				newRegion.calculatePositionFromWindow(window);
				newRegion.PositionCoordinates = current_coord;

				hasChange = true;
			}

			return hasChange;
		}

		public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			bool hasChange = false;

			newRegion = new WindowRegion(region);

			if (window.WindowManager == null)
			{
				return false;
			}

			if (sizeOptions != RelativeOptions.NONE)
			{
				var current_coord = window.SizeCoordinates;

				Vector2i viewResolution = Target.WindowManager.getViewport().Resolution;

				if (sizeOptions == RelativeOptions.HEIGHT)
				{
					newRegion.Size = new Vector2i(size.x * viewResolution.y, size.y * viewResolution.y);
				}
				else if (sizeOptions == RelativeOptions.WIDTH)
				{
					newRegion.Size = new Vector2i(size.x * viewResolution.x, size.y * viewResolution.x);
				}
				else if (sizeOptions == RelativeOptions.WIDTHHEIGHT)
				{
					newRegion.Size = new Vector2i(size.x * viewResolution.x, size.y * viewResolution.y);
				}
				else if (sizeOptions == RelativeOptions.WIDTHONLY)
				{
					newRegion.Size = new Vector2i(size.x * viewResolution.x, newRegion.Size.y);
				}
				else if (sizeOptions == RelativeOptions.HEIGHTONLY)
				{
					newRegion.Size = new Vector2i(newRegion.Size.x, size.y * viewResolution.y);
				}

				// Padding is added after scaling: WIDTHHEIGHT size (0.5, 0.5) at 1920x1080 with
				// padding (10, 10) gives about 970x550.
				newRegion.Size = newRegion.Size + padding;

				// Same pattern as in calculatePosition, but the region is put in local coordinates
				// for the size recalculation and then given back the window's size mode.
				newRegion.SizeCoordinates = cuiWindow.Coordinates.Local;
				newRegion.calculateSizeFromWindow(window);
				newRegion.SizeCoordinates = current_coord;

				hasChange = true;
			}

			return hasChange;
		}

		/// <summary>
		/// Returns early while an apply is already running, so setters reached from applyToWindow
		/// do not recurse, and also while there is no target, manager or viewport yet.
		/// </summary>
		public override void apply()
		{
			if (preventFallacy || Target == null || Target.WindowManager == null || Target.WindowManager.getViewport() == null)
			{
				return;
			}

			this.preventFallacy = true;

			WindowRegion newReg;

			if (calculateRegion(Target, target.WindowRegion, out newReg))
			{
				// The window's coordinate modes are saved and restored around applyToWindow so
				// writing the region does not change them.
				var posCoord = Target.PositionCoordinates;
				var sizeCoord = Target.SizeCoordinates;

				newReg.applyToWindow(Target);

				Target.PositionCoordinates = posCoord;
				Target.SizeCoordinates = sizeCoord;
			}

			this.preventFallacy = false;
		}

		public override cuiStyler copy()
		{
			return new cuiStylerScreenRelative(this);
		}

		protected void targetEvent(Vector2i resolution)
		{
			apply();
		}

		public override List<cuiAttributePair> getSerialAttributes()
		{
			List<cuiAttributePair> sList = base.getSerialAttributes();
			sList.Add(new cuiAttributePair("PosOptions", posOptions.ToString()));
			sList.Add(new cuiAttributePair("SizeOptions", sizeOptions.ToString()));

			sList.Add(cuiFactory.makeAttr("RelativePos", pos));
			sList.Add(cuiFactory.makeAttr("RelativeSize", size));
			sList.Add(cuiFactory.makeAttr("Padding", padding));

			return sList;
		}
		/// <summary>
		/// Unlike the other property setters, this one applies even when the value is unchanged.
		/// </summary>
		public Vector2i Padding
		{
			get { return padding; }
			set
			{
				padding = value;
				apply();
			}
		}

		public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
		{
			// Base attributes are handled first, so a Target set there is in place before the
			// setters below call apply.
			base.setSerialAttributes(attrList, relativeTo);

			foreach (cuiAttributePair pair in attrList)
			{
				switch (pair.Key)
				{
					case "PosOptions":
						// Enum names are tried first; if that throws, the value is read as a plain
						// integer, and a failure there propagates to the caller.
						try
						{
							PosOptions = (RelativeOptions)Enum.Parse(typeof(RelativeOptions), pair.Value);
						} catch (Exception)
						{
							PosOptions = (RelativeOptions)int.Parse(pair.Value);
						}
						break;
					case "SizeOptions":
						try
						{
							SizeOptions = (RelativeOptions)Enum.Parse(typeof(RelativeOptions), pair.Value);
						}
						catch (Exception)
						{
							SizeOptions = (RelativeOptions)int.Parse(pair.Value);
						}
						break;
					case "RelativePos":
						RelativePos = cuiFactory.parseVector2f(pair.Value);
						break;
					case "RelativeSize":
						RelativeSize = cuiFactory.parseVector2f(pair.Value);
						break;
					case "Padding":
						Padding = cuiFactory.parseVector2i(pair.value);
						break;
				}
			}

			// Applies once more so the window is updated even when every setter above saw an
			// unchanged value and skipped its own apply.
			apply();
		}
	}
}
