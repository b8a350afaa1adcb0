/*
 * Shows one page of a book inside a frame loaded from a layout. It raises onNextPageTurn or
 * onPreviousPageTurn when the next or previous button is clicked or the right or left arrow key is
 * pressed. Assigning CurrentPage swaps the page's window into the content pane and sets the page
 * color, the page number color and the shown number, falling back to the book's defaults. Hovering
 * either button slides both arrow icons in. When the next arrow's animation ends, both slide out
 * past the sides, as the constructor also does at start.
 */
using System;
using Castle;
using Castle.Animations;
using static Castle.Defines;
using Castle.Units;
using UnityEngine;

namespace CyleTia.Book {
	public class SimpleBookView : IDisposable, BookView
	{
		#region Windows
		private cuiWindow topWindow;
		private cuiWindow contentPane;
		private cuiColorWindow pageBackground;
		private cuiColorWindow pageNumberBackground;
		private cuiLabel pageNumber;
		#endregion
		
		#region Animations
		private cuiStylerAnimation arrowAnimation_Next = new cuiStylerAnimation();
		private cuiStylerAnimation arrowAnimation_Prev = new cuiStylerAnimation();
		/// <summary>
		/// Arrow icon start positions, read in the constructor; jumpArrowsOntoScreen returns the
		/// icons to these.
		/// </summary>
		private Vector2f initPosition_Next;
		private Vector2f initPosition_Prev;
		#endregion
		
		private Page currentPage;
		
		/// <summary>
		/// Starts true without touching pageNumberBackground, so until the property is set the
		/// number background keeps whatever the layout gives it.
		/// </summary>
		private bool transparentPageNumberBackground = true;
		
		public SimpleBookView()
		{
			cuiLayoutReader_XML xmlReader = new cuiLayoutReader_XML();
			xmlReader.loadFromResource("Layouts/SimpleBookView");
			
			topWindow = xmlReader.getTopWindow();
			
			// Set all the button events
			(topWindow.getWindowByName("NextButton") as cuiButton).onClickDelegate+=gotoNextPage;
			(topWindow.getWindowByName("PrevButton") as cuiButton).onClickDelegate+=gotoPrevPage;

			topWindow.OnKeyEvent += HandleOnKeyEvent;
			
			
			contentPane = topWindow.getWindowByName("ContentPane");
			pageBackground = topWindow.getWindowByName("PageBackgroundWindow") as cuiColorWindow;
			pageNumberBackground = topWindow.getWindowByName("PageNumberBackground") as cuiColorWindow;
			pageNumber = topWindow.getWindowByName("PageNumber") as cuiLabel;
			
			cuiButton nextButton = topWindow.getWindowByName("NextButton") as cuiButton;
			cuiButton prevButton = topWindow.getWindowByName("PrevButton") as cuiButton;
			
			nextButton.onHoverDelegate+=showHint;
			prevButton.onHoverDelegate+=showHint;
			
			arrowAnimation_Next.Target = nextButton.getWindowByName("ArrowIcon");
			arrowAnimation_Prev.Target = prevButton.getWindowByName("ArrowIcon");

			// These must be read before hideHint below moves the icons away, or the slide-in would
			// return them to the hidden spot.
			initPosition_Next = arrowAnimation_Next.Target.RelativePos;
			initPosition_Prev = arrowAnimation_Prev.Target.RelativePos;
			
			// Starts with both arrows hidden: the animation slides them from their layout
			// positions to the off-screen keys.
			hideHint();
		}


		
		public event BookViewEvent onPreviousPageTurn;
		public event BookViewEvent onNextPageTurn;
		
		public virtual void Dispose()
		{
			TopWindow.destroy();
		}
		
		private void HandleOnKeyEvent (cuiKeyEvent ev)
		{
			// An event already used elsewhere is skipped. A handled arrow press is marked used so
			// later handlers skip it too, and key states other than PRESS are ignored.
			if(!ev.Used)
			{
				if(ev.key(Keycode.RightArrow)==cuiKeyEvent.KeyState.PRESS)
				{
					gotoNextPage();
					ev.use();
					return;
				}
				else if(ev.key(Keycode.LeftArrow)==cuiKeyEvent.KeyState.PRESS)
				{
					gotoPrevPage();
					ev.use();
					return;
				}
			}
		}
		
		/// <summary>
		/// Should return the outer most top level window being managed
		/// by this view object.
		/// </summary>
		/// <value>The window.</value>
		public cuiWindow TopWindow
		{
			get { return topWindow; }
		}
		
		public Page CurrentPage
		{
			get 
			{
				return currentPage;
			}
			
			set 
			{
				if (currentPage != null)
				{
					// The old page's window is only detached, not destroyed.
					currentPage.TopWindow.Parent = null;
				}
				
				currentPage = value;
				
				// With a null page nothing is updated, so the previous colors and number stay
				// shown while the content pane is empty.
				updatePageFeatures();
				
				if (currentPage != null)
				{
					// Index 0 puts the page first among the content pane's sub-windows, ahead of
					// any windows the layout already placed there.
					contentPane.insertSubWindowAt(currentPage.TopWindow, 0);
				}
			}
		}
		
		public bool TransparentPageNumberBackground
		{
			get { return transparentPageNumberBackground; }
			set
			{
				transparentPageNumberBackground = value;
				
				// When not transparent, the number background copies the page background's
				// resource path; turning transparency back on clears it to an empty path.
				if (!transparentPageNumberBackground)
				{
					pageNumberBackground.ResourcePath = pageBackground.ResourcePath;
				}
				else
				{
					pageNumberBackground.ResourcePath = string.Empty;
				}
			}
		}
		
		public string PageColor
		{
			get{ return pageBackground.ResourcePath; }
			set
			{
				pageBackground.ResourcePath = value;
				
				// Make sure the page number background is the same if it isn't transparent
				if (!TransparentPageNumberBackground)
				{
					pageNumberBackground.ResourcePath = value;
				}
			}
		}
		
		public string PageNumberColor
		{
			get{ return pageNumber.Font.FontColor; }
			set{ pageNumber.Font.FontColor = value; }
		}
		
		private void updatePageFeatures()
		{
			if (currentPage != null)
			{
				// Change the color of the page to the one assigned, or if none, use the Book's color(s)
				if (currentPage.PageColor != string.Empty)
				{
					// A page with an empty PageColor uses the book's default; if it also has no
					// Book, the previous page's color stays.
					PageColor = currentPage.PageColor;
				}
				else if (currentPage.Book != null)
				{
					PageColor = currentPage.Book.DefaultPageColor;
				}
				
				// Do the same as above for the page number color
				if (currentPage.PageNumberColor != string.Empty)
				{
					PageNumberColor = currentPage.PageNumberColor;
				}
				else if (currentPage.Book != null)
				{
					PageNumberColor = currentPage.Book.DefaultPageNumberColor;
				}
				
				// Set the label's text here
				pageNumber.Value = (currentPage.PageNumber + 1).ToString();
			}
		}
		
		/// <summary>
		/// Button event listener for next page turn.
		/// If there is a listener for this event, call it.
		/// </summary>
		/// <param name="sender">Sender.</param>
		private void gotoNextPage (cuiButton sender = null)
		{
			if (onNextPageTurn != null)
			{
				onNextPageTurn(this);
			}
		}
		
		/// <summary>
		/// Button event listener for previous page turn.
		/// If there is a listener for this event, call it.
		/// </summary>
		/// <param name="sender">Sender.</param>
		private void gotoPrevPage (cuiButton sender = null)
		{
			if (onPreviousPageTurn != null)
			{
				onPreviousPageTurn(this);
			}
		}

		private void jumpArrowsOffOfScreen()
		{			
			arrowAnimation_Next.clearAllKeys();
			arrowAnimation_Prev.clearAllKeys();
			
			arrowAnimation_Next.addRelativeKey(0, true, arrowAnimation_Next.Target.RelativePos,arrowAnimation_Next.Target.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.CONST);
			// The next arrow moves right to 1.2 times its own width and keeps its y, so a
			// 50-pixel-wide icon ends at x = 60. The previous arrow goes to -60 and takes two time
			// units instead of one.
			arrowAnimation_Next.addKey(1, true, new Vector2i(1.2f*arrowAnimation_Next.Target.Size.x,arrowAnimation_Next.Target.Pos.y),arrowAnimation_Next.Target.Size, cuiWindowAnimation.AnimationKey.MODE.CONST);
			arrowAnimation_Next.Speed = 1;
			
			arrowAnimation_Prev.addRelativeKey(0, true, arrowAnimation_Prev.Target.RelativePos,arrowAnimation_Prev.Target.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.CONST);
			arrowAnimation_Prev.addKey(2, true, new Vector2i(-1.2f*arrowAnimation_Prev.Target.Size.x, arrowAnimation_Prev.Target.Pos.y), arrowAnimation_Prev.Target.Size, cuiWindowAnimation.AnimationKey.MODE.CONST);
			arrowAnimation_Prev.Speed = 1f;
			
			arrowAnimation_Next.apply();
			arrowAnimation_Prev.apply();	
		}
		
		private void jumpArrowsOntoScreen()
		{
			
			arrowAnimation_Next.clearAllKeys();
			arrowAnimation_Prev.clearAllKeys();
			
			arrowAnimation_Next.addRelativeKey(0, true, arrowAnimation_Next.Target.RelativePos,arrowAnimation_Next.Target.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.CONST);
			// The next arrow is back at its start by 0.75 and held there until 1.5. The previous
			// arrow has no hold key, so its animation ends sooner, and only the next arrow's end
			// triggers hideHint.
			arrowAnimation_Next.addRelativeKey(0.75f, true, initPosition_Next,arrowAnimation_Next.Target.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.CONST);
			arrowAnimation_Next.addRelativeKey(1.5f, true, initPosition_Next,arrowAnimation_Next.Target.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.CONST);
			arrowAnimation_Next.Speed = 1;
			
			arrowAnimation_Prev.addRelativeKey(0, true, arrowAnimation_Prev.Target.RelativePos,arrowAnimation_Prev.Target.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.CONST);
			arrowAnimation_Prev.addRelativeKey(0.75f, true, initPosition_Prev,arrowAnimation_Prev.Target.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.CONST);
			arrowAnimation_Prev.Speed = 1;
			
			arrowAnimation_Next.apply();
			arrowAnimation_Prev.apply();
			
			// hideHint unsubscribes itself before sliding out, so the end of the slide-out does
			// not start it again.
			arrowAnimation_Next.OnAnimationEnd += hideHint; ;		
		}
		
		private void hideHint(cuiWindow sender = null)
		{
			arrowAnimation_Next.OnAnimationEnd -= hideHint;
			
			jumpArrowsOffOfScreen();
		}
		
		private void showHint(cuiButton sender = null)
		{
			// Either button's hover restarts the slide-in from the arrows' current positions,
			// since each first key is taken from the current relative position.
			jumpArrowsOntoScreen();
		}
	}
}
