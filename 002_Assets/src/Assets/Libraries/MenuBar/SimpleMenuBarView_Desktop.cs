/*
 * Builds a top menu bar from an XML layout and turns its button clicks into RequestQuit,
 * RequestTOC and RequestBack events, matched on each button's message text. ContextButton picks
 * which of the Back and TOC buttons is visible. With AutoHide on, the bar's first sub-window
 * slides to its start position, stays there a while, then slides above the top edge. While it is
 * off screen, a full-size invisible hint button is shown, so hovering over that area brings the
 * bar back.
 */
using System;
using Castle;
using Castle.Animations;
using static Castle.Defines;
using Castle.Generics;
using Castle.Units;
using Castle.Utilities;
using UnityEngine;

namespace CyleTia.Book
{
	public class SimpleMenuBarView_Desktop : IDisposable, MenuBarView
	{
		#region Member Fields

		private MenuBarView_ContextButton contextButton;
		protected cuiWindow menuBar;
		protected cuiButton back;
		protected cuiButton toc;
		private cuiButton hint;
		private bool autoHide;
		private Vector2i initPosition = new Vector2i(0,0);
		private cuiStylerAnimation animation = new cuiStylerAnimation();

		#endregion

		#region Public methods
		public SimpleMenuBarView_Desktop()
		{
			dtManager.loadSourceFromResource("Libraries/MenuBar/Resources/Layouts/PrefabPaths.xml");
			cuiLayoutReader_XML xmlReader = new cuiLayoutReader_XML();
			xmlReader.loadFromResource("Libraries/MenuBar/Resources/Layouts/TopBar.xml");
			
			menuBar = xmlReader.getTopWindow();
			// Only this first sub-window is animated, not menuBar, so the hint button made below
			// as a child of menuBar keeps covering the bar's area while the bar is away.
			animation.Target = menuBar.SubWindows[0];

			foreach (var bttn in menuBar.getAllSubWindowsByType<cuiButton>())
			{
				bttn.onClickDelegate+=onButton;
			}
			
			back =  menuBar.getWindowByName("Back") as cuiButton;
			toc = menuBar.getWindowByName("TOC") as cuiButton;
			// The hint button is made after the loop above, so its clicks never reach onButton;
			// only its hover is used.
			hint = cuiButton.makeButton(menuBar,string.Empty, "HintDetect");
			hint.RelativeSize = new Vector2f(1,1);
			hint.onHoverDelegate+=showHint;

			// Going through the property rather than the field hides both Back and TOC at start.
			ContextButton = MenuBarView_ContextButton.NONE;
		}
		
		public event MenuBarViewEvent RequestBack;
		public event MenuBarViewEvent RequestTOC;
		public event MenuBarViewEvent RequestQuit;
		
		public virtual void Dispose()
		{
			TopWindow.destroy();
		}
		
		public MenuBarView_ContextButton ContextButton
		{
			get
			{
				return contextButton;
			}
			set
			{
				// Both buttons are hidden first, so any value other than BACK or TOC, such as
				// NONE, leaves neither shown.
				contextButton = value;
				back.Show = false;
				toc.Show = false;
				if (contextButton == MenuBarView_ContextButton.BACK)
				{
					back.Show = true;
				}
				else if (contextButton == MenuBarView_ContextButton.TOC)
				{
					toc.Show = true;
				}
			}
		}
		
		public cuiWindow TopWindow
		{
			get { return menuBar;}
		}

		public bool AutoHide
		{
			get{return autoHide;}
			set
			{
				autoHide=value;
				// Turning AutoHide on runs jumpOntoScreen, which then sees AutoHide as true and
				// subscribes hideHint.
				if(!autoHide)
				{
					//Removes event
					animation.OnAnimationEnd -= hideHint;
				}
				else
				{
					//Event is called to reset
					jumpOntoScreen();
				}
			}
		}

		public void show()
		{
			jumpOntoScreen();
		}	

		#endregion
		
		#region Protected Methods
		
		protected void onButton(cuiButton sender)
		{		
			Debug.Log("button: "+sender.MessageText.Value);

			// Matching ignores case; any text other than quit, toc or back does nothing.
			switch(sender.MessageText.Value.ToLower())
			{
			case "quit":			
				if(RequestQuit!=null)
				{
					RequestQuit(this);
				}
				break;
				
			case "toc":
				if(RequestTOC!=null)
				{
					RequestTOC(this);
				}
				break;
				
			case "back":
				if(RequestBack!=null)
				{
					RequestBack(this);
				}
				break;

			default:

				break;
				
			}
		}
		#endregion

		#region Helper Methods

		private void jumpOffOfScreen()
		{	
			hint.Show = true;
			animation.clearAllKeys();
			animation.addRelativeKey(0f, true, animation.Target.RelativePos,animation.Target.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.CONST);
			// The key at time 1 puts the top edge at -1.1 times the height, so a 40-pixel bar ends
			// at y = -44, just past the top edge.
			animation.addKey(1f, true, new Vector2i(0,-1.1f*animation.Target.Size.y),animation.Target.Size, cuiWindowAnimation.AnimationKey.MODE.CONST);
			animation.Speed = 1f;
			animation.apply();		
		}
		
		private void jumpOntoScreen()
		{
			//Unregistering show event from hover
			hint.Show = false;
			
			animation.clearAllKeys();
			animation.addKey(0f, true, animation.Target.Pos, animation.Target.Size,cuiWindowAnimation.AnimationKey.MODE.CONST);
			// Keys 1 and 3 both hold initPosition, (0,0), so the bar slides in over one time unit
			// and then stays still for two more before the animation ends.
			animation.addKey(1f, true, initPosition, animation.Target.Size,cuiWindowAnimation.AnimationKey.MODE.CONST);
			animation.addKey(3f, true, initPosition, animation.Target.Size,cuiWindowAnimation.AnimationKey.MODE.CONST);
			animation.Speed = 1f;
			animation.apply();

			if (AutoHide)
			{
				// hideHint unsubscribes itself before sliding out, so the slide-out's own end does
				// not call it again.
				animation.OnAnimationEnd += hideHint;
			}
		}

		private void hideHint(cuiWindow sender = null)
		{
			animation.OnAnimationEnd-=hideHint;
			jumpOffOfScreen();
		}
		
		private void showHint(cuiButton sender = null)
		{
			jumpOntoScreen();
		}
		#endregion
	}
}
