/*
 * Shows and hides a layout widget's top window as a popup, optionally through an animator built by
 * reflection from a stored type name. The start method must run first: it creates the animator and
 * targets it at TopWindow, then starts the popup controller. Show and Hide keep the isShowing and
 * shown flags and fire the show and hide events. With ShowOnce set, the first Hide blocks every
 * later Show.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;
using Castle;
using Castle.Layouts;
using Castle.Generics;
using Castle.Units;
using Castle.CyleTia.Data.Comparison;
using Castle.Serialization;

namespace CyleTia.Widgets
{
	[XmlTypeAttribute("CyleTia.Widgets.PopUpWidget_v2")]
	public class PopUpWidget_v2 : LayoutWidget, iPopupWidget
	{
		public bool DismissOnlyIfVisible;
		public bool ShowOnce = true;

		public bool HidePreventsShow = false;

		[Castle.Serialization.Attribute("EditorHide")]
		public bool shown = false;

		[Castle.Serialization.Attribute("EditorHide")]
		public bool isShowing;

		[XmlIgnoreAttribute][Castle.Serialization.Attribute("EditorHide")]
		public ObservableEvent OnPopupShow = new ObservableEvent();
		
		[XmlIgnoreAttribute][Castle.Serialization.Attribute("EditorHide")]
		public ObservableEvent OnPopupHide = new ObservableEvent();

		WindowShowAnimationController animator;
		public string WindowShowAnimationControllerType = "Castle.InstantOpenWindowAnimator";

		public ConditionalEvent ShowConditions = new ConditionalEvent(false);
		public ConditionalEvent HideConditions = new ConditionalEvent(false);

		protected PopUpController_v2 ee = new PopUpController_v2();

		[XmlIgnoreAttribute]
		public virtual bool isDone { get { return isShowing == false && ShowOnce == true && shown == true; } }

		public PopUpWidget_v2()
		{
			DefaultLayout = "BookEditor/Resources/Layouts/Widgets/PopupWidget/PopupWidget.xml";
			DefaultMainText = "$Project_DefaultPageMainText";
			DefaultEtcText = "$Project_DefaultPageEtcText";
		}

		protected override void loadUI()
		{
		}

		// Use this for initialization
		override public void start()
		{

			base.start();
			
			try
			{
				// A stored expand-down animator name is swapped for the top-left to bottom-right
				// animator before the type lookup.
				if( WindowShowAnimationControllerType == "Castle.ExpandDownWindowAnimator" )
				{
					WindowShowAnimationControllerType = "Castle.ExpandTopLeft_BottomRightWindowAnimator";
				}

				// If the lookup, construction or cast fails, the exception is only logged and
				// animator stays null. Show and Hide then toggle TopWindow.Show directly.
				Type type = SerializationInfo.GetType( WindowShowAnimationControllerType );
				animator = (WindowShowAnimationController)Activator.CreateInstance( type );
				animator.Target = this.TopWindow;
			}
			catch( Exception e )
			{
				Debug.LogException( e );
			}
			
			// The controller starts after the animator setup, even if that setup failed.
			ee.start( this );
		}
		
		public override void end()
		{
			base.end();
			
			if( animator != null )
			{
				animator.end();
			}
		}

		public void Show()
		{
			// Since only Hide sets shown, a ShowOnce popup can be shown again and again until it
			// is first hidden.
			if( ShowOnce == true && shown == true )
			{
				return;
			}
   
			// The event fires and isShowing is set even when the window is already visible. Only
			// the animation or the visibility change is skipped.
			OnPopupShow.fire();
			isShowing = true;
			
			if( TopWindow.Show == false )
			{
				if( animator != null )
				{
					animator.AnimateShow();
				}
				else
				{
					TopWindow.Show = true;
				}
			}
		}
		
		public void Hide()
		{
			
			// Returns early only when both the flag and the window say hidden. Otherwise shown is
			// set, so a ShowOnce popup will refuse later Show calls.
			if( !isShowing && !TopWindow.Show )
			{
				return;
			}
			
			isShowing = false;
			shown = true;

			if( animator != null )
			{
				animator.AnimateHide();
			}
			else
			{
				TopWindow.Show = false;
			}

			OnPopupHide.fire();
		}
	}
}
