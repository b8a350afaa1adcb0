/*
 * Two stylers fit a window to the text of a source text control. The first sets the window's
 * height from the text's required height, and the second sets its width from the required width.
 * Each styler holds either a pixel range or a relative range. A range of (0,0) means the window
 * fits the text exactly; any other range clamps the fitted size, and AppliableOffset is then
 * added. Events from the source control call apply(), which runs calculateSize on the Target's
 * current region and writes the result back only when calculateSize reports a change. Setting
 * Range or RelativeRange switches which range is active, and serialization stores only the active
 * one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Castle.Generics;
using Castle.Utilities;
using Castle.Units;

namespace Castle
{
    /// <summary>
    /// Height styler: it never moves the window, so calculatePosition returns an unchanged copy
    /// with false, and calculateRegion just returns the result of calculateSize.
    /// </summary>
    public class cuiStylerSimpleTextSize : cuiStyler_TextControl, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler
    {
        /// <summary>
        /// Chooses whether calculateSize reads range or relativeRange; the Range and RelativeRange
        /// setters flip it.
        /// </summary>
        private bool useRelativeRange = false;
        private Vector2i range = new Vector2i(0, 0); // if range (min=0;max=0) => fit to required size
        private Vector2f relativeRange = new Vector2f(0, 0); // if range (min=0;max=0) => fit to required size

        public cuiStylerSimpleTextSize()
        {
        }
        public cuiStylerSimpleTextSize(cuiStylerSimpleTextSize copy) : base(copy)
        {

        }
        public Vector2i Range
        {
            get { return range; }
            set
            {
                // Assigning switches to pixel mode and resizes at once through apply(), so a
                // Target that is already attached updates immediately.
                range = value;
                useRelativeRange = false;
                apply();
            }
        }
        public Vector2f RelativeRange
        {
            get { return relativeRange; }
            set
            {
                relativeRange = value;
                useRelativeRange = true;
                apply();
            }
        }
		public bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			newRegion = new WindowRegion(region);

			// do not check position as text will always show left-top

			return calculateSize(window, region, out newRegion);
		}
		
		public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			newRegion = new WindowRegion(region);

			// do not check position as text will always show left-top
			return false;
		}
		
        public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
        {
			// Captured before any recalculation, so every changed region returned keeps the
			// Target's size coordinate mode.
			var sizeCoord = Target.SizeCoordinates;
			
			newRegion = new WindowRegion(region);
			
			// With no source text there is nothing to measure, so the unchanged copy is returned
			// with false.
			if (SourceText == null)
			{
				return false;
			}
			
            // Fit mode: a (0,0) active range means no clamping. The height becomes the required
            // height plus AppliableOffset, and the width is kept from the given region. It returns
            // false when this size already matches.
            if ((!useRelativeRange && range.min == 0 && range.max == 0) || (useRelativeRange && relativeRange.min == 0 && relativeRange.max == 0))
            {
                newRegion.Size = new Vector2i(region.Size.x, SourceText.getRequiredHeight()) + AppliableOffset;

                if (newRegion.Size != region.Size)
                {
					newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.Local);
					newRegion.SizeCoordinates = sizeCoord;
					return true;
                }

                return false;
            }

            if (!this.useRelativeRange)
            {
                int requiredHeight = SourceText.getRequiredHeight();

                // Clamps the required height into [min,max]. For example, with range (50,200), 30
                // becomes 50, 250 becomes 200 and 120 stays. The offset is added after clamping,
                // so with AppliableOffset (0,10) the 30 case yields a height of 60.
                if (range.min <= requiredHeight && requiredHeight <= range.max)
                {
                    // do nothing
                }
                else if (range.min > requiredHeight)
                {
                    requiredHeight = range.min;
                }
                else if (range.max < requiredHeight)
                {
                    requiredHeight = range.max;
                }

                // In this mode the width is taken from Target, not from the region argument.
                newRegion.Size = new Vector2i(Target.Size.x, requiredHeight) + AppliableOffset;

                if (newRegion.Size != region.Size)
				{
					newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.Local);
					newRegion.SizeCoordinates = sizeCoord;
					return true;
				}
			} else
			{
				/* if one converts a normal Pixel Height to a relative height it won't equal the original Pixel Height, due to rounding the either the pixel or the float value,
				 * so we have to do it the other way around: convert the range pixel range to a relative and count the new pixel height from the relative height.
				 */
				newRegion.Size = new Vector2i(region.Size.x, SourceText.getRequiredHeight()) + AppliableOffset;
				// Converts the unclamped pixel size into RelativeSize, so the clamp below compares
				// relative values.
				newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.Local);
				

                // Only a clamped value is converted back to pixels, through LocalRelative. For
                // example, relative range (0.1,0.5) turns an unclamped relative height of 0.7 into
                // 0.5.
                if (relativeRange.min > newRegion.RelativeSize.y)
                {
                    newRegion.RelativeSize = new Vector2f(region.RelativeSize.x, relativeRange.min);
                    newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.LocalRelative);
                }
                else if (relativeRange.max < newRegion.RelativeSize.y)
                {
                    newRegion.RelativeSize = new Vector2f(region.RelativeSize.x, relativeRange.max);
                    newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.LocalRelative);
                }
				
                // A change is judged on RelativeSize only, not on the pixel Size.
                if (newRegion.RelativeSize != region.RelativeSize)
                {
					newRegion.SizeCoordinates = sizeCoord;
					return true;
				}
            }

            return false;
        }

        public override void apply()
        {
            // Any apply() reached while this one runs, such as from an event raised during
            // applying, returns at once because preventFallacy is set. A Target without a
            // WindowManager is skipped.
            if (preventFallacy || Target == null || SourceText == null || Target.WindowManager == null)
            {
                return;
            }

            this.preventFallacy = true;

            WindowRegion newReg;

            // Uses the Target's own current region as input, and touches the window only when
            // calculateSize reports a change.
            if (calculateSize(Target, Target.WindowRegion, out newReg))
            {
                newReg.applyToWindow(Target);
            }

            this.preventFallacy = false;
        }

        public override cuiStyler copy()
        {
            return new cuiStylerSimpleTextSize(this);
        }

        protected override void removeSourceEvents(cuiTextControl source)
        {
			// Removes the same four handlers that addSourceEvents adds, then lets the base detach
			// its own.
			source.OnSizeEvent -= new Defines.BasicWindowDelegate(onSizeEvent);
            source.onTextEditDelegate -= new SenderDelegateResult<cuiTextControl, string>(onTextEdit);
            source.onWindowShowEvent -= new SenderDelegateResult<cuiWindow, bool>(onShowEvent);
            source.onRequiredHeightUpdate -= new Defines.BasicWindowDelegate(onReqHeightEvent);

            base.removeSourceEvents(source);
        }
        protected override void addSourceEvents(cuiTextControl source)
        {
			// Text edits, size changes, showing and required-height updates on the source all
			// re-run apply().
			source.OnSizeEvent += new Defines.BasicWindowDelegate(onSizeEvent);
            source.onTextEditDelegate += new SenderDelegateResult<cuiTextControl, string>(onTextEdit);
            source.onWindowShowEvent += new SenderDelegateResult<cuiWindow, bool>(onShowEvent);
            source.onRequiredHeightUpdate += new Defines.BasicWindowDelegate(onReqHeightEvent);

            base.addSourceEvents(source);
        }

        protected void onSizeEvent(cuiWindow sender)
        {
            apply();
        }
        protected void onReqHeightEvent(cuiWindow sender)
        {
            apply();
        }
        protected void onShowEvent(cuiWindow sender, bool show)
        {
            // Only showing re-applies; hiding leaves the size as it is.
            if (show)
            {
                apply();
            }
        }
        protected void onSetText(dtTextInterface text)
        {
            apply();
        }
        protected void onSetText(string val)
        {
            apply();
        }
        protected void onSetFont(dtFontInterface font)
        {
            apply();
        }
		protected void onTextEdit(cuiTextControl sender, string newValue)
		{
			apply();
		}

		public override List<cuiAttributePair> getSerialAttributes()
		{
			List<cuiAttributePair> sList = base.getSerialAttributes();

			// Only the active range is written, so a reload restores both the value and the mode.
			if (!useRelativeRange)
			{
				sList.Add(cuiFactory.makeAttr("Range", Range));
			} else
			{
				sList.Add(cuiFactory.makeAttr("RelativeRange", RelativeRange));
			}

			return sList;
		}
		public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
		{
			base.setSerialAttributes(attrList, relativeTo);

			// Each key goes through its property setter, which switches the mode and calls
			// apply(). If both keys are present, the later one in the list decides the mode.
			foreach (cuiAttributePair pair in attrList)
			{
				switch (pair.Key)
				{
					case "Range":
						Range = cuiFactory.parseVector2i(pair.Value);
						break;
					case "RelativeRange":
						RelativeRange = cuiFactory.parseVector2f(pair.Value);
						break;
				}
			}
		}
    }

    /// <summary>
    /// Width counterpart of the height styler. It also needs the window to have a Parent and a
    /// WindowManager, and in relative fit mode it divides by the parent's pixel width.
    /// </summary>
    public class cuiStylerTextWidthSize : cuiStyler_TextControl, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler
    {
        /// <summary>
        /// Chooses whether calculateSize reads range or relativeRange; the setters below flip it.
        /// </summary>
        private bool useRelativeRange = false;
        private Vector2i range = new Vector2i(0, 0); // if range (min=0;max=0) => fit to required width
        private Vector2f relativeRange = new Vector2f(0, 0); // if range (min=0;max=0) => fit to required width

        public cuiStylerTextWidthSize()
        {
        }
        public cuiStylerTextWidthSize(cuiStylerTextWidthSize copy) : base(copy)
        {

        }
        public Vector2i Range
        {
            get { return range; }
            set
            {
                // Assigning switches to pixel mode and triggers apply() immediately.
                range = value;
                useRelativeRange = false;
                apply();
            }
        }
        public Vector2f RelativeRange
        {
            get { return relativeRange; }
            set
            {
                // Assigning switches to relative mode and triggers apply() immediately.
                relativeRange = value;
                useRelativeRange = true;
                apply();
            }
        }
		public bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			newRegion = new WindowRegion(region);

			return calculateSize(window, region, out newRegion);
		}
		
		/// <summary>
		/// Reports no change and returns an unchanged copy of the region.
		/// </summary>
		public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			newRegion = new WindowRegion(region);
			
			// do not check position as text will always show left-top
			return false;
		}
		
        public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
        {
			newRegion = new WindowRegion(region);
			
			// Without text, a parent or a window manager there is nothing to measure against, so
			// false is returned.
			if (SourceText == null || window.Parent == null || window.WindowManager == null)
			{
				return false;
			}

			// Pixel fit mode: the width is the required width plus AppliableOffset, and the height
			// is kept from the region.
			if (!useRelativeRange && range.min == 0 && range.max == 0)
			{
                newRegion.Size = new Vector2i(SourceText.getRequiredWidth(), region.Size.y) + AppliableOffset;
				
                if (newRegion.Size != region.Size)
                {
					newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.Local);
					return true;
                }

				return false;
			} else if ((useRelativeRange && relativeRange.min == 0 && relativeRange.max == 0))
			{
				// Relative fit mode: the pixel width, including AppliableOffset.x, is divided by
				// the parent's pixel width, and then RelativeOffset is added. For example, a
				// required width of 90 with an offset of 10 and a parent width of 400 gives
				// 100/400 = 0.25. A parent width of 0 would divide by zero, so that case returns
				// false.
				if (window.Parent.Size.x != 0)
				{
					int Width = SourceText.getRequiredWidth() + AppliableOffset.x;

					newRegion.RelativeSize = new Vector2f((float)Width / (float)window.Parent.Size.x, region.RelativeSize.y) + RelativeOffset;

					if (newRegion.RelativeSize != region.RelativeSize)
					{
						newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.LocalRelative);
					}

					if (window.Name == "UserRole")
					{
						Debug.Log("UserRole: size: " + newRegion.Size + " old: " + region.Size + " old.relateSize: " + region.RelativeSize);
					}

					// Returns true even when the relative size did not change, so apply() writes
					// the region back on every call in this mode.
					return true;
				}
				else
				{
					return false;
				}
			}

			if (!this.useRelativeRange)
            {
                int requiredWidth = SourceText.getRequiredWidth();

                // Clamps the required width into [min,max] before the offset is added. For
                // example, range (80,300) turns 40 into 80 and 500 into 300.
                if (range.min <= requiredWidth && requiredWidth <= range.max)
                {
                    // do nothing
                }
                else if (range.min > requiredWidth)
                {
                    requiredWidth = range.min;
                }
                else if (range.max < requiredWidth)
                {
                    requiredWidth = range.max;
                }

                newRegion.Size = new Vector2i(requiredWidth, region.Size.y) + AppliableOffset;

                if (newRegion.Size != region.Size)
				{
					newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.Local);
					return true;
				}
			} else
			{
				// Starts from the unclamped pixel width. When it differs from the region, the
				// relative size is derived from it and the region switches to LocalRelative
				// coordinates; otherwise RelativeSize stays as copied from the region.
				newRegion.Size = new Vector2i(SourceText.getRequiredWidth(), region.Size.y) + AppliableOffset;

				if (newRegion.Size != region.Size)
				{
					newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.Local);
					newRegion.SizeCoordinates = cuiWindow.Coordinates.LocalRelative;
				}
				
                // Clamps the relative width into the range. Pixels are recomputed from the
                // relative value only when RelativeSize ends up differing from the region's.
                if (relativeRange.min > newRegion.RelativeSize.x)
                {
					newRegion.RelativeSize = new Vector2f(relativeRange.min, region.RelativeSize.y);
                }
                else if (relativeRange.max < newRegion.RelativeSize.x)
                {
					newRegion.RelativeSize = new Vector2f(relativeRange.max, region.RelativeSize.y);
				}
				
                if (newRegion.RelativeSize != region.RelativeSize)
                {
					newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.LocalRelative);
					return true;
                }
            }

            return false;
        }

        public override void apply()
        {
            // Same re-entry guard as the height styler: nested calls return while preventFallacy
            // is set.
            if (preventFallacy || Target == null || SourceText == null || Target.WindowManager == null)
            {
                return;
            }

            this.preventFallacy = true;

            WindowRegion newReg;

            // Writes back only when calculateSize reports a change.
            if (calculateSize(Target, Target.WindowRegion, out newReg))
            {
                newReg.applyToWindow(Target);
            }

            this.preventFallacy = false;
        }

        public override cuiStyler copy()
        {
            return new cuiStylerTextWidthSize(this);
        }

        protected override void removeSourceEvents(cuiTextControl source)
        {
            source.OnSizeEvent -= new Defines.BasicWindowDelegate(onSizeEvent);
            source.onTextEditDelegate -= new SenderDelegateResult<cuiTextControl, string>(onTextEdit);
            source.onWindowShowEvent -= new SenderDelegateResult<cuiWindow, bool>(onShowEvent);
            // Mirrors addSourceEvents handler for handler before detaching the base's handlers.
            source.onRequiredHeightUpdate -= new Defines.BasicWindowDelegate(onReqHeithEvent);

            base.removeSourceEvents(source);
        }
        protected override void addSourceEvents(cuiTextControl source)
        {
            source.OnSizeEvent += new Defines.BasicWindowDelegate(onSizeEvent);
            source.onTextEditDelegate += new SenderDelegateResult<cuiTextControl, string>(onTextEdit);
            source.onWindowShowEvent += new SenderDelegateResult<cuiWindow, bool>(onShowEvent);
            source.onRequiredHeightUpdate += new Defines.BasicWindowDelegate(onReqHeithEvent);

            base.addSourceEvents(source);
        }
        /// <summary>
        /// Empty overrides that don't call the base, so this styler subscribes to no Target events
        /// and reacts only to source events.
        /// </summary>
        protected override void removeTargetEvents(cuiWindow win)
        {
        }
        protected override void addTargetEvents(cuiWindow win)
        {
        }

        protected void onSizeEvent(cuiWindow sender)
        {
            apply();
        }
        /// <summary>
        /// Fires on the source's required-height update, which also re-fits the width.
        /// </summary>
        protected void onReqHeithEvent(cuiWindow sender)
        {
            apply();
        }
        protected void onShowEvent(cuiWindow sender, bool show)
        {
            // Only showing re-applies; hiding leaves the width untouched.
            if (show)
            {
                apply();
            }
        }
        protected void onSetText(dtTextInterface text)
        {
            apply();
        }
        protected void onSetText(string val)
        {
            apply();
        }
        protected void onSetFont(dtFontInterface font)
        {
            apply();
        }
		protected void onTextEdit(cuiTextControl sender, string newValue)
		{
			apply();
		}

		public override List<cuiAttributePair> getSerialAttributes()
		{
			List<cuiAttributePair> sList = base.getSerialAttributes();

			// Writes only the active range, so loading it back also restores the mode.
			if (!useRelativeRange)
			{
				sList.Add(cuiFactory.makeAttr("Range", Range));
			} else
			{
				sList.Add(cuiFactory.makeAttr("RelativeRange", RelativeRange));
			}

			return sList;
		}
		public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
		{
			base.setSerialAttributes(attrList, relativeTo);

			// Each setter switches mode and calls apply(), so the last range key in the list wins.
			foreach (cuiAttributePair pair in attrList)
			{
				switch (pair.Key)
				{
					case "Range":
						Range = cuiFactory.parseVector2i(pair.Value);
						break;
					case "RelativeRange":
						RelativeRange = cuiFactory.parseVector2f(pair.Value);
						break;
				}
			}
		}
    }
}
