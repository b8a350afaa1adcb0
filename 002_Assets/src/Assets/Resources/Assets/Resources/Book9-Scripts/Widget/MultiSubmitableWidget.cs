/*
 * Gathers several answer widgets, found through serialized object paths, under one submit
 * controller and one submit button. On start the paths are resolved in order into the widgets list
 * and checked against the mode. Any earlier controller is then disposed before a new one is built
 * from this widget, and the stored button visibility is pushed to its window. Dispose releases the
 * controller, so start and Dispose can repeat without two controllers staying alive.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Castle;
using Castle.Generics;
using Castle.Serialization;
using Castle.Layouts;
using CyleTia;

namespace CyleTia.Widgets
{
	[XmlType("CyleTia.Widgets.MultiSubmitableWidget")]
	public class MultiSubmitableWidget : Widget
	{
		//************************************ PATH/ID RESOLUTION AND WIDGET ASSIGNMENT ************************************
		/// <summary>
		/// The submitable widget paths.
		/// </summary>
		[XmlArray("widgetPaths")]
		[XmlArrayItem("Path")]
		public List<ObjectPath> widgetPaths = new List<ObjectPath>();
		/// <summary>
		/// The submitable widgets.
		/// </summary>
		[XmlIgnore]
		public List<ISubmitableWidget> widgets = new List<ISubmitableWidget>();
		
		/// <summary>
		/// Modes.
		/// </summary>
		[System.Xml.Serialization.XmlType("CyleTia.Widgets.MultiSubmitableWidget.Mode")]
		public enum Mode
		{
			AggregateAnswers,
			SendIndividualAnswers,
			/// <summary>
			/// Test has the same underlying value as AggregateAnswers, so the two names compare and
			/// serialize as one value.
			/// </summary>
			Test = AggregateAnswers
		};
		public Mode mode;
		
		/// <summary>
		/// The submit button object path.
		/// </summary>
		public WindowPath SubmitButtonPath = new WindowPath();
		/// <summary>
		/// The show submit event.
		/// </summary>
		public ConditionalEvent ShowSubmitEvent = new ConditionalEvent(false);
		
		/// <summary>
		/// The rubric identifier.
		/// </summary>
		public string rubricID = string.Empty;
		
		private MultiSubmitableController controller;
		private ObjectPathResolverDel del;
		
		public override void start ()
		{
			base.start ();
			widgets.Clear();
			for (int i = 0; i < widgetPaths.Count; i++)
			{
				try
				{
					// The as-cast adds null when the resolved object does not implement
					// ISubmitableWidget, and that null stays in the list.
					widgets.Add(widgetPaths[i].resolve(Unit.ObjectPathResolverDel) as ISubmitableWidget);
					// Only exact types match, not subclasses, and the offending widget is already
					// in the list when the exception is thrown. A null entry makes GetType throw
					// here, which ends in the second message.
					if(widgets.Exists(w =>  w.GetType() == typeof(iDragNDropWidget) || w.GetType() == typeof(iWrittenResponseWidget)) && mode == Mode.AggregateAnswers)
						throw new ModeException();						
				}
				catch (Exception e)
				{
					if((e.GetType() == typeof(ModeException)))
						Debug.LogError("DragNDropWidgets and WrittenResponseWidgets are presently only capable of sending its own data. Change your mode to SendIndividualAnswers");
					else
						Debug.LogError("Whao haus! MultiSubmitableWidget only works with QuestionAnswerWidget_v2s, WrittenResponseWidget_v2s, and DragNDropWidgets_v2. Reassign yer widget.");
				}
			}
			// Disposing the old controller first keeps a repeated start from leaving it attached.
			if(controller != null)
			{
				controller.Dispose();
				controller = null;
			}
			controller = new MultiSubmitableController(this);
			
			applyShowSubmitButton();
		}
		public override void Dispose ()
		{
			base.Dispose ();
			
			if(controller != null)
			{
				controller.Dispose();
				controller = null;
			}			
		}
		
		//****************************************************** SUBMIT BUTTON *****************************************************
		//Variable Members
		bool _ShowSubmitButton;

		/// <summary>
		/// Show or hide the Submit Button
		/// </summary>
		[Castle.Serialization.Attribute("EditorHide", "")]
		public bool ShowSubmitButton
		{
			get { return _ShowSubmitButton; }
			set
			{
				_ShowSubmitButton = value;
				applyShowSubmitButton();
			}
		}
		/// <summary>
		/// Syncs the private save variable ShowSubmitButton with the Submit Button Show property
		/// </summary>
		void applyShowSubmitButton()
		{
			// Does nothing unless the path has resolved to a window, so the flag can be set early
			// and applied by a later start.
			if(SubmitButtonPath != null)
			{
				if(SubmitButtonPath.IsResolved)
				{
					if(SubmitButtonPath.Window != null)
					{
						SubmitButtonPath.Window.Show = _ShowSubmitButton;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Thrown only so that start's catch can tell a mode conflict from other failures.
	/// </summary>
	class ModeException : Exception
	{
		public ModeException ()
		{}
	}
}
