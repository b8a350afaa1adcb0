/*
 * Connects a pop-up widget's show and hide condition sets to its Show and Hide calls. start must
 * run before any condition fires: it stores the widget, copies the widget's initial visibility
 * onto the top window, resolves each condition set present and subscribes the handlers.
 */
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
    [XmlType("CyleTia.Widgets.PopUpController_v2")]
	public class PopUpController_v2
	{
		private PopUpWidget_v2 widget;

		public PopUpController_v2()
		{
			
		}

		public void start(PopUpWidget_v2 widget)
		{
            this.widget = widget;
            this.widget.TopWindow.Show = this.widget.isShowing;

			if(this.widget.ShowConditions != null)
			{
				this.widget.ShowConditions.resolve(this.widget.ObservableEventPathResolverDel);
				// Removing before adding keeps a repeated start call from subscribing the handler
				// twice.
				this.widget.ShowConditions.Event -= fireShow;
				this.widget.ShowConditions.Event += fireShow;
			}

			if(this.widget.HideConditions != null)
			{
				this.widget.HideConditions.resolve(this.widget.ObservableEventPathResolverDel);
					this.widget.HideConditions.Event -= fireDismiss;
					this.widget.HideConditions.Event += fireDismiss;
			}
		}

		private void fireDismiss(ConditionalEvent e)
		{
			if (!widget.TopWindow.WindowShow && widget.DismissOnlyIfVisible)
			{
				return;
			}
			
			// A one-shot hide can detach the show handler so the pop-up stays closed.
			if(widget.HidePreventsShow && widget.HideConditions.fireOnlyOnce) 
			{
				widget.ShowConditions.Event -= fireShow;
			}
			
			widget.Hide();
			widget.Done.fire(widget);
		}
		
		private void fireShow(ConditionalEvent e)
		{
				widget.Show();
		}
    }
}
