/*
 * Shows and hides a popup widget in response to observable events resolved from paths on the
 * widget's unit. The constructor subscribes showPopup to the show events and dismissPopup to the
 * hide events, and records each one in firedShow or firedHide with a false flag. In OR mode any
 * one event triggers the action. In AND mode each handler marks its event and acts only once every
 * recorded flag is true. Showing and hiding can be delayed through a main-thread timer, and
 * Dispose detaches the handlers from every recorded event.
 */
using System;
using System.Collections.Generic;
using Castle.Generics;
using Castle.UI.Components;

using UnityEngine;
using Castle.UI;
using Castle.Generics.Events;
using System.Xml.Serialization;
using DG.Tweening;
using Castle;
using Castle.Utilities;
using CyleTia.Widgets;

namespace CyleTia
{
    /// <summary>
    /// The XmlType attribute gives this class that name when XmlSerializer reads or writes it.
    /// </summary>
    [XmlType("CyleTia.Widgets.PopUpController")]
	public class PopUpController : IDisposable
	{
		private PopUpWidget widget;
		private bool fire;

		/// <summary>
		/// Holds only the most recently started delay; each fireShow or fireDismiss with a positive
		/// delay replaces it.
		/// </summary>
		private SimpleMainThreadTimer timer;

		/// <summary>
		/// The keys are exactly the events this controller subscribed to, so Dispose walks them to
		/// unsubscribe; the values are the AND-mode fired flags.
		/// </summary>
		protected Dictionary<ObservableEventBase, bool> firedShow = new Dictionary<ObservableEventBase, bool>();
		protected Dictionary<ObservableEventBase, bool> firedHide = new Dictionary<ObservableEventBase, bool>();

		public PopUpController(PopUpWidget widget)
		{
			firedShow.Clear();
			firedHide.Clear();

            if (widget is PopUpWidget)
            {
                this.widget = widget;
                // Starts the window's visibility from the widget's own showing state before any
                // event arrives.
                this.widget.TopWindow.Show = this.widget.isShowing;

                // A single ObservedEventPath takes precedence; ShowEventPaths is read only when it
                // is empty.
                if (this.widget.ObservedEventPath != String.Empty)
                {
                	if(this.widget.Unit == null)
				    {
                        Debug.Log("this.widget.Unit == null");
                    }

                    ObservableEventBase eve = PathUtility.getEvent(this.widget.ObservedEventPath, this.widget.Unit);

                    if (eve != null)
                    {
                        eve.onFire += showPopup;
                        firedShow[eve] = false;
                    }
                    else
                    {
                        Debug.LogError(this.widget.Name + " " + this.widget.UID + " widget cannot find popup event: " + this.widget.GetType().ToString() + "-" + this.widget.ObservedEventPath + "\nFIIIIX MEEEE!!!!!!");
                        // An unresolved event calls showPopup directly. In OR mode this shows at
                        // once; in AND mode null marks nothing, so it shows only if no recorded
                        // flag is false, for example while firedShow is still empty.
                        showPopup(null);
                    }
                }
                else if (this.widget.ShowEventPaths != null && this.widget.ShowEventPaths.Count > 0)
                {
                	if(this.widget.Unit == null)
				    {
                         Debug.Log("this.widget.Unit == null");
                    }
                    for (int j = 0; j < this.widget.ShowEventPaths.Count; j++)
                    {
                        // Without a unit no path is resolved, so each entry is logged and falls
                        // back to showPopup(null).
                        ObservableEventBase eve = widget.Unit != null ? widget.ShowEventPaths[j].resolve(widget.Unit.ObservableEventPathResolverDel) : null;
                        if (eve != null)
                        {
                            eve.onFire += showPopup;
                            firedShow[eve] = false;
                        }
                        else
                        {
                            Debug.LogError(this.widget.Name + " " + this.widget.UID + " widget cannot find popup event: " + this.widget.ShowEventPaths[j].ObservedEventPath + "\nFIIIIX MEEEE!!!!!!");
                            showPopup(null);
                        }
                    }
                }
                else
                    showPopup(null);

                // Dismiss and hide events go into the same firedHide table, so in AND mode all of
                // them must fire before a dismiss; unresolved ones are only logged and never force
                // a hide.
                if (this.widget.DismissEventPath != null && this.widget.DismissEventPath.ObservedEventPath != String.Empty)
                {
                    ObservableEventBase eve = widget.Unit != null ? widget.DismissEventPath.resolve(widget.Unit.ObservableEventPathResolverDel) : null;

                    if (eve != null)
                    {
                        eve.onFire += dismissPopup;
                        firedHide[eve] = false;
                    }
                    else
                    {
                        Debug.LogError(this.widget.UID + " widget cannot find dismiss event: " + this.widget.DismissEventPath.ObservedEventPath);
                    }
                }

                if (this.widget.HideEventPaths != null && this.widget.HideEventPaths.Count > 0)
                {


                    for (int j = 0; j < this.widget.HideEventPaths.Count; j++)
                    {
                        ObservableEventBase eve = widget.Unit != null ? widget.HideEventPaths[j].resolve(widget.Unit.ObservableEventPathResolverDel) : null;
                        if (eve != null)
                        {
                            eve.onFire += dismissPopup;
                            firedHide[eve] = false;
                        }
                        else
                        {
                            Debug.LogError(this.widget.UID + " widget cannot find dismiss event: " + this.widget.HideEventPaths[j].ObservedEventPath);
                        }
                    }
                }
            }
		}

		public void Dispose() 
		{ 
			foreach (KeyValuePair<ObservableEventBase, bool> curEvent in firedShow)
				curEvent.Key.onFire -= showPopup;

			foreach (KeyValuePair<ObservableEventBase, bool> curEvent in firedHide)
				curEvent.Key.onFire -= dismissPopup;

		  }
		
		private void dismissPopup(ObservableEventBase eve)
		{
			if (widget.HideEventFireType == PopUpWidget.EventFireType.OR)
				fireDismiss();
			else if (widget.HideEventFireType == PopUpWidget.EventFireType.AND)
			{
				if (eve != null && firedHide.ContainsKey(eve))
					firedHide[eve] = true;

				// Starts true and turns false at the first unfired flag. Example: flags {A: true,
				// B: false} keep the popup up; once B fires they become {true, true} and
				// fireDismiss runs. The flags are not cleared afterwards, so each later fire
				// dismisses again.
				fire = true;

				List<bool> fireValues = new List<bool>(firedHide.Values);

				for (int i = 0; i < fireValues.Count; i++)
				{
					//iterate over fired values
					if (!fireValues[i])
					{
						fire = false;
						break;
					}
				}

				if (fire)
					fireDismiss();
			}
		}

		private void fireDismiss()
		{
			// When DismissOnlyIfVisible is set, a dismiss while the window is already hidden is
			// ignored and Done is not fired.
			if (!widget.TopWindow.WindowShow && widget.DismissOnlyIfVisible)
			{
				return;
			}

			if (widget.Hide_BlockForSec > 0f)
			{
				// Hide and Done run together after the delay; only zero or positive delays act,
				// and a negative value takes neither branch.
				timer = new SimpleMainThreadTimer(widget.Hide_BlockForSec, delegate() { widget.Hide(); widget.Done.fire(widget); });
				timer.start();
			}
			else if (widget.Hide_BlockForSec == 0f)
            {
				widget.Hide();
                widget.Done.fire(widget);
            }
		}

		private void showPopup(ObservableEventBase eve)
		{
			if (widget.ShowEventFireType == PopUpWidget.EventFireType.OR)
				fireShow();
			else if (widget.ShowEventFireType == PopUpWidget.EventFireType.AND)
			{
				// Applies the same AND rule as dismissPopup to the show flags.
				if (eve != null && firedShow.ContainsKey(eve))
					firedShow[eve] = true;

				fire = true;

				List<bool> fireValues = new List<bool>(firedShow.Values);

				for (int i = 0; i < firedShow.Count; i++)
				{
					//iterate over fired values
					if (!fireValues[i])
					{
						fire = false;
						break;
					}
				}

				if (fire)
					fireShow();
			}
		}

		private void fireShow()
		{
			// A positive Timer_BlockForSec defers widget.Show by that many seconds, zero shows
			// immediately, and a negative value shows nothing.
			if (widget.Timer_BlockForSec > 0f)
			{
				timer = new SimpleMainThreadTimer(widget.Timer_BlockForSec, widget.Show);
				timer.start();
			}
			else if (widget.Timer_BlockForSec == 0f)
				widget.Show();
		}
    }
}
