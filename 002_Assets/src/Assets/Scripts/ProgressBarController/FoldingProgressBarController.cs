/*
 * Builds and animates a folding menu of sections for a progress bar. Each section owns two windows
 * in menu.SubWindows: index 2i holds the section's radio-button group of entry buttons, made
 * hidden by createSectionEntries, and index 2i+1 is the window stacked directly above it.
 * UnfoldMenu lays the pairs out top to bottom so that only the chosen section's group takes up
 * height. ResetSectionPositions walks the same layout with reversed keyframes. Both set the base
 * fields currentSelection and expanded, then call calculateScrollSize. All movement is done by one
 * cuiStylerAnimation per window that changes position but keeps size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Castle;
using Castle.Units;
using Castle.Generics;

using ProgressBar;

namespace ProgressBar
{
	public class FoldingProgressBarController : ProgressBarController
	{
		public FoldingProgressBarController(List<Section> sections):base(sections)
		{
		}
		
		override public void Dispose()
		{
			base.Dispose();
		}
		
		protected override void createSectionEntries (Section section, cuiWindow groupParent, float sectionY)
		{
			// The group's height grows by 0.084 of its parent per entry, so three entries give
			// 0.252. It starts hidden and routes every button event to onPageClick.
			cuiRadioButtonGroup radioButtonGroup = cuiRadioButtonGroup.makeRadioButtonGroup(groupParent, string.Empty, section.Name+"SectionRadioGroup");
			radioButtonGroup.RelativeSize = new Vector2f(1.0f, 0.084f * section.Entries.Count);
			radioButtonGroup.RelativePos = new Vector2f(0.0f, sectionY);
			radioButtonGroup.Show = false;
			radioButtonGroup.onButtonEvent += onPageClick;
			
			float currentHeight = 0.0f;
			
			// One reader is reused for every entry, and each loadFromResource replaces the top
			// window read from it.
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			//create
			for(int i=0; i<section.Entries.Count; ++i)
			{
				reader.loadFromResource( source.getTextValue(section.Entries[i].ButtonRef), null);
				cuiRadioButton button = reader.getTopWindow() as cuiRadioButton;
				// If the entry's ButtonRef layout does not yield a cuiRadioButton, a fixed default
				// layout is loaded instead.
				if (button == null)
				{
					reader.loadFromResource(source.getTextValue("NewProgressBar.ProgressBarPage.MediumGrey"), null);
					button = reader.getTopWindow() as cuiRadioButton;
				}
				
				button.Parent = radioButtonGroup;
				// Each button takes 1/Count of the group's height. With a group height of 0.252 of
				// the parent, that makes each button 0.084 of the parent. All buttons start at
				// (0,0), and UnfoldMenu later spreads them to (0, height*j).
				button.RelativeSize = new Vector2f(1.0f,1.0f/section.Entries.Count);
				button.RelativePos = new Vector2f(0.0f,0.0f);
				button.Show = true;
				// The entry's UID goes into MessageText, and its Name goes into the button's
				// "PageTitle" label.
				button.MessageText.RawValue = section.Entries[i].UID;
				cuiLabel label2 = button.getSubWindowByName("PageTitle") as cuiLabel;
				label2.Text.RawValue = section.Entries[i].Name;
				radioButtonGroup.addSubWindow(button);
				currentHeight += button.RelativeSize.y;
			}
		}
		
		protected override void UnfoldMenu(int senderIndex, cuiRadioButton sender, int startKey=0)
		{
			Vector2f newSectionPosition = new Vector2f(0.0f,0.0f);
			Vector2f newRadioPosition = new Vector2f(0.0f,0.0f);
			
			// Pairs are visited in order, and each position is accumulated from the pairs above
			// it. The `+=` inside the argument list advances the running position before the 2i
			// window receives it.
			for (int i = 0; i < menu.SubWindows.Count / 2; i++)
			{
				// Sections above the chosen one take only the height of their 2i+1 window. Their
				// group is parked at the same spot and hidden at the final key, so the next pair
				// starts where that group sits.
				if (i < senderIndex)
				{
					AnimateRadios(menu.SubWindows[i*2+1], menu.SubWindows[i*2+1].RelativePos, newSectionPosition, startKey, true);
					AnimateRadios(menu.SubWindows[i*2], menu.SubWindows[i*2].RelativePos, newSectionPosition += new Vector2f(0.0f,menu.SubWindows[i*2+1].RelativeSize.y ), startKey, false);
				}
				
				else if (i == senderIndex)
				{
					//change position of section
					AnimateRadios(menu.SubWindows[i*2+1], menu.SubWindows[i*2+1].RelativePos, newSectionPosition, startKey, true);
					// The chosen section's group stays visible and is placed directly under its
					// 2i+1 window.
					AnimateRadios(menu.SubWindows[i*2], menu.SubWindows[i*2].RelativePos, newSectionPosition += new Vector2f(0.0f,menu.SubWindows[i*2+1].RelativeSize.y ), startKey, true);
					//change position of first sub entry
					for (int j = 0; j < menu.SubWindows[i*2].SubWindows.Count; j++)
					{
						AnimateRadios(menu.SubWindows[i*2].SubWindows[j], menu.SubWindows[i*2].SubWindows[j].RelativePos, 
						              new Vector2f(0.0f,(menu.SubWindows[i*2].SubWindows[j].RelativeSize.y ) * j), startKey, true);
						
						// After the loop this equals the group's top plus its full height. For
						// example, a group of height 0.252 with three entries of 1/3 gives
						// 0.252*(1/3)*3 = 0.252. If the group has no entries, newRadioPosition
						// stays at (0,0), and later sections restack from the top.
						newRadioPosition = newSectionPosition + new Vector2f(0.0f, menu.SubWindows[i*2].RelativeSize.y * menu.SubWindows[i*2].SubWindows[j].RelativeSize.y * (j+1));
					}
				}
				
				else
				{
					// Sections below the chosen one also stack by their 2i+1 height. Their group
					// shares the spot and is hidden.
					AnimateRadios(menu.SubWindows[i*2+1], menu.SubWindows[i*2+1].RelativePos, newRadioPosition, startKey, true);
					AnimateRadios(menu.SubWindows[i*2], menu.SubWindows[i*2].RelativePos, newRadioPosition, startKey, false);
					newRadioPosition += new Vector2f(0.0f,menu.SubWindows[i*2+1].RelativeSize.y );
				}	
				
				// The 2i+1 window's Show flag is set immediately, ahead of the animation. Only the
				// chosen section's window stays shown.
				if (i != senderIndex)
				{
					menu.SubWindows[i*2+1].Show = false;
				}
				else
				{
					menu.SubWindows[i*2+1].Show = true;
				}
			}
			
			// This state is recorded before calculateScrollSize, so the base class sees the
			// unfolded selection.
			currentSelection = senderIndex;
			expanded = true;
			calculateScrollSize();
		}
		
		protected override void ResetSectionPositions(int senderIndex)
		{
			Vector2f newSectionPosition = new Vector2f(0.0f,0.0f);
			Vector2f newRadioPosition = new Vector2f(0.0f,0.0f);
			
			for (int i = 0; i < menu.SubWindows.Count / 2; i++)
			{
				
				// The layout follows the stored currentSelection, so it matches the one UnfoldMenu
				// built for that section.
				if (i < currentSelection)
				{
					AnimateRadiosBack(menu.SubWindows[i*2+1], menu.SubWindows[i*2+1].RelativePos, newSectionPosition, true);
					AnimateRadiosBack(menu.SubWindows[i*2], menu.SubWindows[i*2].RelativePos, newSectionPosition += new Vector2f(0.0f,menu.SubWindows[i*2+1].RelativeSize.y), false);
				}
				
				else if (i == currentSelection)
				{
					//change position of section
					AnimateRadiosBack(menu.SubWindows[i*2+1], menu.SubWindows[i*2+1].RelativePos, newSectionPosition, true);
					AnimateRadiosBack(menu.SubWindows[i*2], menu.SubWindows[i*2].RelativePos, newSectionPosition += new Vector2f(0.0f,menu.SubWindows[i*2+1].RelativeSize.y), true);
					//change position of first sub entry
					for (int j = 0; j < menu.SubWindows[i*2].SubWindows.Count; j++)
					{
						AnimateRadiosBack(menu.SubWindows[i*2].SubWindows[j], menu.SubWindows[i*2].SubWindows[j].RelativePos, 
						                  new Vector2f(0.0f,(menu.SubWindows[i*2].SubWindows[j].RelativeSize.y)  * j), true);
						
						newRadioPosition = newSectionPosition + new Vector2f(0.0f, menu.SubWindows[i*2].RelativeSize.y * menu.SubWindows[i*2].SubWindows[j].RelativeSize.y * (j+1));
					}
				}
				
				else
				{
					// Keyframes come from AnimateRadiosBack, which runs from the computed layout
					// position to the window's present RelativePos. The 2i+1 Show flags are left
					// untouched here.
					AnimateRadiosBack(menu.SubWindows[i*2+1], menu.SubWindows[i*2+1].RelativePos, newRadioPosition, true);
					AnimateRadiosBack(menu.SubWindows[i*2], menu.SubWindows[i*2].RelativePos, newRadioPosition, false);
					newRadioPosition += new Vector2f(0.0f,menu.SubWindows[i*2+1].RelativeSize.y);
				}	
			}
			
			// Clearing expanded before calculateScrollSize lets the scroll extent be computed for
			// the folded state.
			expanded = false;
			calculateScrollSize();
		}
		
		/// <summary>
		/// This variant uses integer positions and addKey with a fixed absolute size. It moves from
		/// start at key 0 to end at key 2.
		/// </summary>
		protected virtual void AnimateSections(cuiWindow win, Vector2i startRelPos, Vector2i endRelPos)
		{
			cuiStylerAnimation animation = new cuiStylerAnimation();
			animation.Target=win;
			animation.Speed=3.0f;    
			
			// Keys are cleared before new ones are added, so each call describes the whole motion.
			animation.clearAllKeys();
			
			animation.addKey(0.0f, true, startRelPos, new Vector2i(164, 89), cuiWindowAnimation.AnimationKey.MODE.MOD_POS | cuiWindowAnimation.AnimationKey.MODE.MOD_REL_POS);
			animation.addKey(2.0f, true, endRelPos, new Vector2i(164, 89), cuiWindowAnimation.AnimationKey.MODE.MOD_POS | cuiWindowAnimation.AnimationKey.MODE.MOD_REL_POS);
			
			animation.apply();
		}
		
		protected virtual void AnimateRadios(cuiWindow win, Vector2f startRelPos, Vector2f endRelPos)
		{
			cuiStylerAnimation animation = new cuiStylerAnimation();
			animation.Target=win;
			animation.Speed=3.0f;
			
			animation.clearAllKeys();
			
			// The window holds at start from key 0 to key 1, then travels to end by key 3. Its own
			// RelativeSize is passed each time, so only position changes.
			animation.addRelativeKey(0.0f, true, startRelPos, win.RelativeSize, 
			                         cuiWindowAnimation.AnimationKey.MODE.MOD_POS | cuiWindowAnimation.AnimationKey.MODE.MOD_REL_POS);
			animation.addRelativeKey(1.0f, true, startRelPos, win.RelativeSize, 
			                         cuiWindowAnimation.AnimationKey.MODE.MOD_POS | cuiWindowAnimation.AnimationKey.MODE.MOD_REL_POS);
			animation.addRelativeKey(3.0f, true, endRelPos, win.RelativeSize, 
			                         cuiWindowAnimation.AnimationKey.MODE.MOD_POS | cuiWindowAnimation.AnimationKey.MODE.MOD_REL_POS);
			
			animation.apply();
		}
		
		protected virtual void AnimateRadios(cuiWindow win, Vector2f startRelPos, Vector2f endRelPos, int startKey, bool show)
		{
			cuiStylerAnimation animation = new cuiStylerAnimation();
			animation.Target=win;
			animation.Speed=3.0f;
			
			animation.clearAllKeys();
			
			// The same hold-then-move pattern is shifted by startKey so that it can follow earlier
			// keys. The show flag applies only at the final key, which lets a group disappear once
			// it arrives.
			animation.addRelativeKey((float)startKey, true, startRelPos, win.RelativeSize, 
			                         cuiWindowAnimation.AnimationKey.MODE.MOD_POS | cuiWindowAnimation.AnimationKey.MODE.MOD_REL_POS);
			animation.addRelativeKey((float)startKey + 1, true, startRelPos, win.RelativeSize, 
			                         cuiWindowAnimation.AnimationKey.MODE.MOD_POS | cuiWindowAnimation.AnimationKey.MODE.MOD_REL_POS);
			animation.addRelativeKey((float)startKey + 3, show, endRelPos, win.RelativeSize, 
			                         cuiWindowAnimation.AnimationKey.MODE.MOD_POS | cuiWindowAnimation.AnimationKey.MODE.MOD_REL_POS);
			
			animation.apply();
		}
		
		protected virtual void AnimateSectionsBack(cuiWindow win, Vector2i startRelPos, Vector2i endRelPos)
		{
			cuiStylerAnimation animation = new cuiStylerAnimation();
			animation.Target=win;
			animation.Speed=3.0f;
			
			animation.clearAllKeys();
			
			// This mirrors AnimateSections: it holds at endRelPos from key 0 to key 1, then
			// returns to startRelPos by key 3.
			animation.addKey(0.0f, true, endRelPos, new Vector2i(164, 89), cuiWindowAnimation.AnimationKey.MODE.MOD_POS | cuiWindowAnimation.AnimationKey.MODE.MOD_REL_POS);
			animation.addKey(1.0f, true, endRelPos, new Vector2i(164, 89), cuiWindowAnimation.AnimationKey.MODE.MOD_POS | cuiWindowAnimation.AnimationKey.MODE.MOD_REL_POS);
			animation.addKey(3.0f, true, startRelPos, new Vector2i(164, 89), cuiWindowAnimation.AnimationKey.MODE.MOD_POS | cuiWindowAnimation.AnimationKey.MODE.MOD_REL_POS);
			
			animation.apply();
		}
		
		protected virtual void AnimateRadiosBack(cuiWindow win, Vector2f startRelPos, Vector2f endRelPos, bool show)
		{
			cuiStylerAnimation animation = new cuiStylerAnimation();
			animation.Target=win;
			animation.Speed=3.0f;
			
			animation.clearAllKeys();
			
			// The argument order is reversed from AnimateRadios, and there is no hold: the move
			// runs from endRelPos at key 0 to startRelPos at key 2, with show applied at the end.
			animation.addRelativeKey(0.0f, true, endRelPos, win.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.MOD_POS | cuiWindowAnimation.AnimationKey.MODE.MOD_REL_POS);
			animation.addRelativeKey(2.0f, show, startRelPos, win.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.MOD_POS | cuiWindowAnimation.AnimationKey.MODE.MOD_REL_POS);
			
			animation.apply();
		}
	}
}
