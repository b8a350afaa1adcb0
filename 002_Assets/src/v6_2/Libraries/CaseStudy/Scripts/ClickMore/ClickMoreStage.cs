using System.Collections.Generic;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Serialization;

namespace CyleTia
{
	/// <summary>
	/// One stage of a click-more widget: a window of the page that stays closed until one of its show events
	/// fires (a "more" button is pressed). Whether it was opened is saved with the page.
	/// </summary>
	[XmlType("CyleTia.ClickMoreStage")]
	public class ClickMoreStage : iSerializable
	{
		// the window this stage shows
		public WindowPath StageWindowPath = new WindowPath();

		// any of these events opens the stage
		public List<ObservableEventPathObject> ShowButtonEventPaths = new List<ObservableEventPathObject>();

		[Castle.Serialization.Attribute("EditorHide")]
		public bool IsOpen = false;

		[XmlIgnore]
		public ObservableEvent<ClickMoreStage> OnOpen = new ObservableEvent<ClickMoreStage>();

		// the widget that holds this stage (set by the widget)
		[XmlIgnore]
		public ClickMoreWidget Widget;

		List<ObservableEventBase> showEvents = new List<ObservableEventBase>();

		public ClickMoreStage()
		{
		}

		[XmlIgnore]
		public cuiWindow TopWindow
		{
			get
			{
				if (!StageWindowPath.IsResolved && Widget != null && Widget.Unit != null)
					StageWindowPath.resolve(new WindowPathResolverDel(Widget.Unit.WindowPathResolverDel));
				return StageWindowPath.Window;
			}
		}

		public void start()
		{
			end();
			for (int i = 0; i < ShowButtonEventPaths.Count; i++)
			{
				ObservableEventBase e = ShowButtonEventPaths[i].resolve(new ObservableEventPathResolverDel(Widget.Unit.ObservableEventPathResolverDel));
				if (e == null)
				{
					UnityEngine.Debug.LogError("ClickMoreStage could not resolve show event: " + ShowButtonEventPaths[i].ObservedEventPath);
					continue;
				}
				e.onFire += handleShowEvent;
				showEvents.Add(e);
			}

			if (TopWindow != null)
				TopWindow.Show = IsOpen;
		}

		public void end()
		{
			for (int i = 0; i < showEvents.Count; i++)
				showEvents[i].onFire -= handleShowEvent;
			showEvents.Clear();
		}

		public void open()
		{
			IsOpen = true;
			if (TopWindow != null)
				TopWindow.Show = true;
			OnOpen.fire(this);
		}

		public void close()
		{
			IsOpen = false;
			if (TopWindow != null)
				TopWindow.Show = false;
		}

		void handleShowEvent(ObservableEventBase sender)
		{
			open();
		}
	}
}
