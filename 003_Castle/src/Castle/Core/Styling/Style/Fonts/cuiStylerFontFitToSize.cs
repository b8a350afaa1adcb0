/*
 * Shrinks the font of a target text control until its required text height fits the source
 * window's height, and grows it back toward the original size when the text needs less than half
 * that height. When attached to a target, the styler keeps the target's font and gives the control
 * a copy of it, so all resizing happens on the copy. Detaching puts the kept font back. Size
 * changes, text edits, becoming shown and required-height updates on the target all re-run apply.
 */
using Castle;
using Castle.Generics;
using Castle.Units;
using System.Collections.Generic;
using static Castle.Defines;

namespace Castle
{
	/// <summary>
	/// Font will be decreased until the RequiredHeight becomes the same size as the source's size y value
	/// </summary>
	public class cuiStylerFontFitToSize : cuiStyler_TextControlTarget
	{
		/// <summary>
		/// Lower bound on shrinking: a computed size at or below this value is not applied, and the
		/// previous size stays in place.
		/// </summary>
		private int						fontMinimum		= 0;
		private dtFontInterface			font			= null;
		/// <summary>
		/// Font the target had when attached; it caps growth in apply and is restored on detach.
		/// </summary>
		private dtFontInterface			orginalFont		= null;

		public cuiStylerFontFitToSize() : base()
		{

		}
		/// <summary>
		/// copy constructor
		/// </summary>
		/// <param name="copy"></param>
		public cuiStylerFontFitToSize(cuiStylerFontFitToSize copy) : base(copy)
		{

		}

		public int FontMinimum
		{
			get { return fontMinimum;  }
			set { fontMinimum = value; apply(); }
		}
		
		public override void apply()
		{
			if (preventFallacy || Source == null || TargetText == null || TargetText.WindowManager == null)
				return;
		
			// Blocks re-entry while the font change below fires target events that call apply
			// again.
			preventFallacy		= true;
			
			int requiredHeight	= TargetText.getRequiredHeight();
			if (requiredHeight > Source.Size.y || (font.FontSize < orginalFont.FontSize && requiredHeight < Source.Size.y * 0.5f))
			{
				if (font.FontSize > 0)
				{
					// Scales the size by source height over required height. Required 200 with
					// source 100 gives factor 2, so size 20 becomes 10. When growing, required 40
					// with source 100 gives factor 0.4, so 10 becomes 25, then capped at the
					// original size.
					float factor= requiredHeight / (float)Source.Size.y;
					float newSize = font.FontSize / factor;
					if (newSize > orginalFont.FontSize)
						newSize	= orginalFont.FontSize;
					if (newSize > FontMinimum)
						font.FontSize	= newSize;

					// While the text still overflows, the guard is lifted before the font is
					// assigned, so the update this causes can run apply again and shrink further;
					// otherwise re-entry stays blocked during the assignment.
					if (requiredHeight > Source.Size.y)
						preventFallacy	= false;

					TargetText.Font	= font;
				}
			}
			
			preventFallacy			= false;
		}

		public override cuiStyler copy()
		{
			return new cuiStylerFontFitToSize(this);
		}

		protected override void removeTargetEvents(cuiTextControl target)
		{
			target.OnSizeEvent						-= onSizeEvent;
			target.onTextEditDelegate				-= onTextEdit;
			target.onWindowShowEvent				-= onShowEvent;
#region CUI_PRIVATEIMPL_EVENT
			target.onRequiredHeightUpdate			-= onReqHeightEvent;
#endregion
			target.Font								= orginalFont;
			base.removeTargetEvents(target);
		}

		protected override void addTargetEvents(cuiTextControl target)
		{
			target.OnSizeEvent						+= onSizeEvent;
			target.onTextEditDelegate				+= onTextEdit;
			target.onWindowShowEvent				+= onShowEvent;
#region CUI_PRIVATEIMPL_EVENT
			target.onRequiredHeightUpdate			+= onReqHeightEvent;
#endregion
			orginalFont								= target.Font;

			// Copy with the same path, colour, size, style and alignment, so shrinking never
			// touches the font object the target came with.
			font									= dtFont.makeFont(null, "Temp", target.Font.FontPath, target.Font.FontColor, target.Font.FontSize, target.Font.FontStyle, target.Font.FontVertAlign, target.Font.FontHorAlign);
			target.Font								= font;

			base.addTargetEvents(target);
		}

		//	Source

		protected override void removeSourceEvents(cuiWindow source)
		{
			base.removeSourceEvents(source);
		}

		protected override void addSourceEvents(cuiWindow source)
		{
			base.addSourceEvents(source);
		}

	//	EVENTS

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
			if (show)
				apply();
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
			List<cuiAttributePair> theList		= base.getSerialAttributes();

			theList.Add(cuiFactory.makeAttr("FontMinimum", FontMinimum));
			
			return theList;
		}

		public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
		{
			base.setSerialAttributes(attrList, relativeTo);

			foreach (cuiAttributePair pair in attrList)
			{
				switch (pair.Key)
				{
				case "FontMinimum":
						FontMinimum					= cuiFactory.parseInt(pair.Value);
					break;
				}
			}
		}
	}
}
