/*
 * Keeps a target window's position and size proportional to a source window: relative factors are
 * multiplied by the source's width and/or height, then offset and padding are added. It listens to
 * the source's size and screen-position events and caches the last value seen, so notifications
 * without a change are skipped. It then calls apply, which computes the region through
 * calculateRegion and writes size and position to the target. The inherited preventFallacy flag
 * stops apply from re-entering while it moves the target. Attribute lists round-trip the options,
 * the factors and whichever offset and padding mode is active.
 */
using System;
using Castle.Generics;
using Castle.Units;
using static Castle.Defines;
using System.Collections.Generic;

namespace Castle
{
	/// <summary>
	/// source: window where the styler belongs to
	/// target: is the target to be repositioned
	/// </summary>
	public class cuiStylerRelativeTo : cuiStyler_Sourced, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler
	{
		/// <summary>
		/// Last source size and screen position that triggered apply; an event carrying the same
		/// value is ignored.
		/// </summary>
		private Vector2i			sizeSourceCache;
		private Vector2i			screenPosSourceCache;
		/// <summary>
		/// Chooses between the absolute offset and relativeOffset; the Offset and RelativeOffset
		/// setters each switch it to their own mode.
		/// </summary>
		private bool				useRelativeOffset		= false;
		private Vector2i			offset = new Vector2i(0, 0);
		private Vector2f			relativeOffset = new Vector2f(0, 0);
		private Vector2i			padding = new Vector2i(0, 0);
		private Vector2f			screenRelativePadding = new Vector2f(0, 0);
		/// <summary>
		/// Chooses between absolute padding and padding as a fraction of the viewport's screen
		/// size; each padding setter switches it to its own mode.
		/// </summary>
		private bool				useScreenRelativePadding= false;
		private RelativeOptions		sizeOptions				= RelativeOptions.NONE;
		private RelativeOptions		posOptions				= RelativeOptions.NONE;
		private Vector2f			size = new Vector2f(0, 0);	// Vector2f is a class here: unset is (0,0), as Unity's struct was
		private Vector2f			pos = new Vector2f(0, 0);

		/// <summary>
		/// How a factor pair maps onto the source: WIDTH scales both axes by the source width and
		/// HEIGHT both by its height. WIDTHHEIGHT scales x by width and y by height. WIDTHONLY and
		/// HEIGHTONLY change one axis and keep the other from the current region. NONE leaves the
		/// value unchanged.
		/// </summary>
		public enum RelativeOptions
		{
			NONE        = 0,
			WIDTHHEIGHT = 1,
			WIDTH		= 2,
			HEIGHT		= 3,
			WIDTHONLY	= 4,
			HEIGHTONLY	= 5,
		}

		public cuiStylerRelativeTo() : base()
		{

		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="copy"></param>
		public cuiStylerRelativeTo(cuiStylerRelativeTo copy) : base(copy)
		{
			size									= copy.size;
			pos										= copy.pos;

			posOptions								= copy.posOptions;
			sizeOptions								= copy.sizeOptions;

			offset									= copy.offset;
			relativeOffset							= copy.relativeOffset;
			useRelativeOffset						= copy.useRelativeOffset;
			padding									= copy.padding;
			screenRelativePadding					= copy.screenRelativePadding;
			useScreenRelativePadding				= copy.useScreenRelativePadding;
		}

		public cuiStylerRelativeTo setSize(RelativeOptions options, Vector2f relative)
		{
			sizeOptions								= options;
			size									= relative;
			apply();

			return this;
		}

		public cuiStylerRelativeTo setPos(RelativeOptions options, Vector2f relative)
		{
			posOptions								= options;
			pos										= relative;
			apply();

			return this;
		}

	//	setter getter
		public RelativeOptions SizeOptions
		{
			get { return sizeOptions; }
			set	{ if (value != sizeOptions) { sizeOptions = value; apply(); } }
		}

		public RelativeOptions PosOptions
		{
			get { return posOptions; }
			set { if (value != posOptions) { posOptions = value; apply(); } }
		}

		public Vector2f RelativeSize
		{
			get { return size; }
			set { if (value != size) { size = value; apply(); } }
		}

		public Vector2f RelativePos
		{
			get { return pos; }
			set { if (value != pos) { pos = value; apply(); } }
		}
	//	setter getter END

		public bool calculatePosition(cuiWindow window, Castle.Units.WindowRegion region, out Castle.Units.WindowRegion newRegion)
		{
			newRegion = new Castle.Units.WindowRegion(region);

			// Position and size are both recomputed, so the result equals that of calculateSize.
			return calculateRegion(window, region, out newRegion);
		}

		public bool calculateSize(cuiWindow window, Castle.Units.WindowRegion region, out Castle.Units.WindowRegion newRegion)
		{
			newRegion = new Castle.Units.WindowRegion(region);

			return calculateRegion(window, region, out newRegion);
		}

		public bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			bool	success				= false;
			newRegion					= new WindowRegion(region);	//	just clear the constness

			if (Source == null)
				return false;

			Vector2i	parentScreenPos	= new Vector2i(0, 0);
			// With posOptions NONE this keeps the current position, so no position change is
			// reported.
			Vector2i	newPos			= region.Pos;

			// Subtracting the parent's screen position turns the source-based screen position into
			// coordinates local to the target's parent.
			if (Target.Parent != null)
				parentScreenPos			= Target.Parent.ScreenPos;

			if (posOptions == RelativeOptions.HEIGHT)
			{
				newPos					= new Vector2i(pos.x * Source.Size.y, pos.y * Source.Size.y) - parentScreenPos + Source.ScreenPos + getAppliableOffset(region);
			}
			else if (posOptions == RelativeOptions.WIDTH)
			{
				newPos					= new Vector2i(pos.x * Source.Size.x, pos.y * Source.Size.x) - parentScreenPos + Source.ScreenPos + getAppliableOffset(region);
			}
			else if (posOptions == RelativeOptions.WIDTHHEIGHT)
			{
				// Example: pos (0.5, 0), source size (200, 100) at screen (50, 20), parent at (10,
				// 10) and zero offset give (100, 0) - (10, 10) + (50, 20) = (140, 10).
				newPos					= new Vector2i(pos.x * Source.Size.x, pos.y * Source.Size.y) - parentScreenPos + Source.ScreenPos + getAppliableOffset(region);
			}
			else if (posOptions == RelativeOptions.WIDTHONLY)
			{
				newPos					= new Vector2i(pos.x * Source.Size.x, (float)region.Pos.y) - parentScreenPos + Source.ScreenPos + getAppliableOffset(region);
			}
			else if (posOptions == RelativeOptions.HEIGHTONLY)
			{
				newPos					= new Vector2i((float)region.Pos.x, pos.y * Source.Size.y) - parentScreenPos + Source.ScreenPos + getAppliableOffset(region);
			}

			if (newPos != region.Pos)
			{
				newRegion.PositionCoordinates = cuiWindow.Coordinates.Local;
				newRegion.Pos			= newPos;
				newRegion.calculatePositionFromWindow(window);
				success					= true;
			}

			if (Source == null)
				return false;

			// Padding is removed here and added back at the comparison, so with sizeOptions NONE
			// the size stays unchanged. Otherwise padding is added on top of the relative size:
			// factors (0.5, 1) on a 200x100 source with padding (10, 0) give 110x100.
			Vector2i	newSize			= region.Size - Padding;
			if (sizeOptions == RelativeOptions.HEIGHT)
			{
				newSize					= new Vector2i(size.x * Source.Size.y, size.y * Source.Size.y);
			}
			else if (sizeOptions == RelativeOptions.WIDTH)
			{
				newSize					= new Vector2i(size.x * Source.Size.x, size.y * Source.Size.x);
			}
			else if (sizeOptions == RelativeOptions.WIDTHHEIGHT)
			{
				newSize					= new Vector2i(size.x * Source.Size.x, size.y * Source.Size.y);
			}
			else if (sizeOptions == RelativeOptions.WIDTHONLY)
			{
				newSize					= new Vector2i(size.x * Source.Size.x, (float)(Target.Size.y - Padding.y));
			}
			else if (sizeOptions == RelativeOptions.HEIGHTONLY)
			{
				newSize					= new Vector2i((float)(Target.Size.x - Padding.x), size.y * Source.Size.y);
			}
			
			if (newSize + Padding != region.Size)
			{
				newRegion.SizeCoordinates = cuiWindow.Coordinates.Local;
				newRegion.Size			= newSize + Padding;
				newRegion.calculateSizeFromWindow(window);
				success					= true;
			}

			// True when either the position or the size differs from the region passed in.
			return success;
		}

		public override void apply()
		{
			// Rejects a source equal to the target, so a window is never placed relative to
			// itself.
			if (preventFallacy || Target == null || Source == null || Source == Target || Target.WindowManager == null)
				return;
			
			preventFallacy				= true;
			WindowRegion reg;
			if (calculateRegion(Target, Target.WindowRegion, out reg))
			{
				// Only values that differ from the target's current region are written back.
				if (Target.WindowRegion.Size != reg.Size)
					Target.Size			= reg.Size;

				if (Target.WindowRegion.Pos != reg.Pos)
					Target.Pos			= reg.Pos;
			}
			
			preventFallacy				= false;
		}

		public override cuiStyler copy()
		{
			return new cuiStylerRelativeTo(this);
		}

		protected override void removeSourceEvents(cuiWindow win)
		{
			win.OnSizeEvent				-= sourceEventSize;
			win.OnScreenPosEvent		-= sourceEventScreenPos;
		}

		protected override void addSourceEvents(cuiWindow win)
		{
			win.OnSizeEvent				+= sourceEventSize;
			win.OnScreenPosEvent		+= sourceEventScreenPos;
		}

		protected void sourceEventSize(cuiWindow sender)
		{
			// Position factors also use the source size, so a size change matters when either
			// option is set.
			if ((sizeOptions == RelativeOptions.NONE && posOptions == RelativeOptions.NONE) || sender.Size == sizeSourceCache)
				return;

			sizeSourceCache				= sender.Size;
			apply();
		}

		protected void sourceEventScreenPos(cuiWindow sender)
		{
			// Only the position depends on the source's screen position, so the size options are
			// not checked.
			if (posOptions == RelativeOptions.NONE || sender.ScreenPos == screenPosSourceCache)
				return;

			screenPosSourceCache		= sender.ScreenPos;
			apply();
		}

		public Vector2i Offset
		{
			get { return offset; }
			set { offset = value; useRelativeOffset = false; apply(); }
		}

		public Vector2f RelativeOffset
		{
			get { return relativeOffset; }
			set { relativeOffset = value; useRelativeOffset = true; apply(); }
		}

		public Vector2i Padding
		{
			get { 
				if (!useScreenRelativePadding)
					return padding;
				else if (Target != null && Target.WindowManager != null)
					return new Vector2i(Target.WindowManager.Viewport.ScreenSize * ScreenRelativePadding);
				else
					return padding;
			}
			set { padding = value; useScreenRelativePadding = false; apply(); }
		}

		public Vector2f ScreenRelativePadding
		{
			get { return screenRelativePadding; }
			set { screenRelativePadding = value; useScreenRelativePadding = true; apply(); }
		}

		protected Vector2i getAppliableOffset(WindowRegion region)
		{
			// Relative offset scales with the target's own region size, not the source. For
			// example, (-0.5, -0.5) on an 80x40 region gives (-40, -20), which centres the target
			// on the anchor point.
			if (useRelativeOffset)
				return new Vector2i(region.Size.x * relativeOffset.x, region.Size.y * relativeOffset.y);
			else
				return offset;
		}

		public override List<cuiAttributePair> getSerialAttributes()
		{
			List<cuiAttributePair> theList		= base.getSerialAttributes();

			theList.Add(new cuiAttributePair("PosOptions", posOptions.ToString()));
			theList.Add(new cuiAttributePair("SizeOptions", sizeOptions.ToString()));
			// Only the active offset and padding modes are written, so reading the list back
			// restores the same modes through the setters.
			if (useRelativeOffset)
				theList.Add(cuiFactory.makeAttr("RelativeOffset", relativeOffset));
			else
				theList.Add(cuiFactory.makeAttr("Offset", offset));
			theList.Add(cuiFactory.makeAttr("RelativePos", pos));
			theList.Add(cuiFactory.makeAttr("RelativeSize", size));
			
			if (!useScreenRelativePadding)
				theList.Add(cuiFactory.makeAttr("Padding", padding));
			else
				theList.Add(cuiFactory.makeAttr("ScreenRelativePadding", ScreenRelativePadding));

			return theList;
		}

		public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
		{
			base.setSerialAttributes(attrList, relativeTo);

			foreach (cuiAttributePair pair in attrList)
			{
				switch (pair.Key)
				{
					case "PosOptions":
						try
						{
							// Options are read by name first and fall back to the numeric enum
							// value.
							PosOptions			= (RelativeOptions)Enum.Parse(typeof(RelativeOptions), pair.Value);
						}
						catch (Exception)
						{
							PosOptions			= (RelativeOptions) int.Parse(pair.Value);
						}
						break;
					case "SizeOptions":
						try
						{
							SizeOptions			= (RelativeOptions)Enum.Parse(typeof(RelativeOptions), pair.Value);
						}
						catch (Exception)
						{
							SizeOptions			= (RelativeOptions)(int.Parse(pair.Value));
						}
						break;
					case "RelativeOffset":
						RelativeOffset			= cuiFactory.parseVector2f(pair.Value);
						break;
					case "Offset":
						Offset					= cuiFactory.parseVector2i(pair.Value);
						break;
					case "RelativePos":
						RelativePos				= cuiFactory.parseVector2f(pair.Value);
						break;
					case "RelativeSize":
						RelativeSize			= cuiFactory.parseVector2f(pair.Value);
						break;
					case "Padding":
						Padding					= cuiFactory.parseVector2i(pair.value);						
						break;
					case "ScreenRelativePadding":
						ScreenRelativePadding	= cuiFactory.parseVector2f(pair.value);						
						break;
				}
			}

			// Each setter above already calls apply; this final call also covers lists that
			// contain none of these keys.
			apply();
		}
	}
}
