/*
 * A written-response widget that binds a text area and an optional submit button inside its
 * layout, keeps data.MetricValue equal to the typed text and raises OnText and OnSubmit. start
 * first runs base.start, then seeds the text from module data resolved through
 * ModuleDataObjectPath and replaces any earlier WrittenResponseController. It then finds the text
 * area and submit button by their configured paths, falling back to fixed window names. LockAnswer
 * and ShowSubmitButton act at once if the controls exist and are reapplied at the end of start, so
 * values set before start still take effect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Castle;
using Castle.Generics;
using Castle.Layouts;
using Castle.Serialization;

namespace CyleTia.Widgets
{
	[XmlTypeAttribute("CyleTia.Widgets.WrittenResponseWidget_v2")]
	public class WrittenResponseWidget_v2 : PopUpWidget_v2, ISubmitableWidget, iWrittenResponseWidget
	{

		// ISubmitableWidget
		[XmlIgnore]
		public readonly ObservableEvent<Widget> Done = new ObservableEvent<Widget>();
		
		/// <summary>
		/// Holds the answer in MetricValue; HandleOnText and HandleonReleaseDelegate overwrite it
		/// with the text area's current value.
		/// </summary>
		private AssessmentData _data = new AssessmentData();
		[XmlIgnore]
		public WrittenResponseModuleData moduleData;
		
		/// <summary>
		/// Gets or sets the data.
		/// </summary>
		/// <value>The data.</value>
		public AssessmentData data{
			get{ return _data;}
			set{ _data = value;}
		}
		
		public string Style = "BookEditor/Resources/Layouts/Widgets/WrittenResponse/CaseStyle.xml";
		
		
		public int NumberAllowableRevisions = 1;
		
		/// <summary>
		/// Uses the Mode enum nested in WrittenResponseWidget.
		/// </summary>
		WrittenResponseWidget.Mode _mode = WrittenResponseWidget.Mode.NoSubmit;
		
		/// <summary>
		/// Gets or sets the mode.
		/// </summary>
		/// <value>The mode.</value>
		public WrittenResponseWidget.Mode mode
		{
			get{ return _mode; }set{_mode=value;}
		}
		
		//Window path to our submit button
		public WindowPath submitButtonPath = new WindowPath();
		
		// Mechanism for showing the button but keeping it from working if need be.
		bool showSubmitButton =false;
		/// <summary>
		/// Stays null until start finds a button, and applyShowSubmit does nothing while it is
		/// null.
		/// </summary>
		cuiButton submitButton;
		
		cuiTextArea _textArea;
		/// <summary>
		/// Gets or sets the text area.
		/// </summary>
		/// <value>The text area.</value>
		[XmlIgnore]
		public cuiTextArea textArea {
			get{ return _textArea;}
			set{ _textArea = value;}
		}
		
		bool lockAnswer = false;
		#region Delegation
		
		
		
		
		
		
		#endregion
		
		public ObjectPath ModuleDataObjectPath = new ObjectPath();
		
		public WindowPath mobileContextWindowPath = new WindowPath();
		public WindowPath textAreaPath = new WindowPath();
	
		
		[XmlIgnore]
		public ObservableEvent<WrittenResponseWidget_v2> OnAnswered = new ObservableEvent<WrittenResponseWidget_v2>();
	
		public event WrittenResponseWidgetEvent OnSubmit;
		public event WrittenResponseWidgetQuestionEvent OnAnswerCheck;
		public event WrittenResponseWidgetEvent OnText;
		
		public WrittenResponseWidget_v2()
		{
		}
		

		
		[Castle.Serialization.Attribute("EditorHide","")]
		public bool ShowSubmitButton {
			get {
				return showSubmitButton;
			}
			set {
				showSubmitButton = value;
				applyShowSubmit();
			}
			
		}
		
		void applyShowSubmit()
		{
			if (submitButton != null) {
				submitButton.Show = showSubmitButton;
			}
			
			
		}
	
		[Castle.Serialization.Attribute("EditorHide","")]
		public bool LockAnswer
		{
			get {
				return lockAnswer;
			} 
			set {
				lockAnswer=value;
				applyLockAnswer();
			}
		}
		
		
		/// <summary>
		/// When locked, HandleOnText is detached so typing no longer updates data. When unlocked,
		/// it is removed and then added, which leaves it attached once however often this runs. A
		/// new delegate instance removes the old one because C# delegates compare equal by target
		/// and method. The cast assumes the text area is a cuiTextControlDynamic.
		/// </summary>
		void applyLockAnswer()
		{
			if (textArea == null) {
				return;
			}
			
			if (lockAnswer) {
				textArea.onValueChange -= new SenderDelegate<string> (HandleOnText);	
			} else {
				
				
				textArea.onValueChange -= new SenderDelegate<string> (HandleOnText);
				textArea.onValueChange += new SenderDelegate<string> (HandleOnText);
			}
			
			(textArea as cuiTextControlDynamic).ReadOnly = lockAnswer;
		}
		
		bool _isDone = false;

		[Castle.Serialization.Attribute("EditorHide","")]
		public bool isDone
		{
			get { return _isDone; }
			set {
				_isDone=value;
			}
		}
		
		/// <summary>
		/// Fires both the Done declared here and the base class Done, so subscribers of either one
		/// are notified.
		/// </summary>
		public void setDone()
		{
			isDone=true;
			Done.fire(this);	
			base.Done.fire(this);
		}
		
		WrittenResponseController controller;

		public override void start ()
		{

			base.start();
			// If the path does not resolve to a WrittenResponseModuleData, data keeps its existing
			// MetricValue.
			moduleData = ModuleDataObjectPath.resolve(Unit.ObjectPathResolverDel) as WrittenResponseModuleData;
			if(moduleData != null)
				data.MetricValue = moduleData.CurrentText;
			
			// Disposing the old controller first means a repeated start leaves only one controller
			// in use.
			if(controller != null)
			{
				controller.Dispose();
				controller = null;
			}
			controller = new WrittenResponseController(this);
			cuiTextArea tempTextArea = null;
			// A non-empty textAreaPath wins; an empty path, or a result that is not a cuiTextArea,
			// falls back to the window named "TextField".
			if (textAreaPath != string.Empty)
				tempTextArea = textAreaPath.resolve(Unit.WindowPathResolverDel) as cuiTextArea;
			
			if (tempTextArea == null)
				tempTextArea = TopWindow.getWindowByName ("TextField") as cuiTextArea;
			
			try
			{
			
				// The handler is rebound and the text overwritten from data only when the area
				// changed, so a repeated start with the same area keeps its text. If both lookups
				// failed, textArea becomes null and the next line throws, which the catch turns
				// into a logged error instead of aborting start.
				if (textArea != tempTextArea)
				{
					textArea = tempTextArea;

						textArea.onValueChange -= new SenderDelegate<string> (HandleOnText);

						textArea.onValueChange += new SenderDelegate<string> (HandleOnText);

						Debug.Log("textArea.Text.RawValue= data.MetricValue : " +textArea.Text.RawValue +" = " + data.MetricValue);

						(textArea as cuiTextControlDynamic).Text.RawValue = data.MetricValue;
				}
			}
			catch( NullReferenceException e)
			{
				Debug.LogError(Name + " cannot find Textfield: "+textAreaPath + " Try setting textAreaPath\n" + e.StackTrace.ToString());
			}

			if (textArea != null) 
			{
				// The context window is searched from the parent of TopWindow, and an error is
				// logged if none is set afterwards.
				if(mobileContextWindowPath != null && !string.IsNullOrEmpty(mobileContextWindowPath.str))
				{
					(textArea as cuiTextControlDynamic).ContextWindow = TopWindow.Parent.getWindowByPath(mobileContextWindowPath,false,true);
				}
				if((textArea as cuiTextControlDynamic).ContextWindow == null)
				{
					Debug.LogError(Name + " has no ContextWindow. One will need to be added before releasing on mobile platforms. Try setting mobileContextWindowPath.");
				}
			}

			// Do we have a custom named submit button?
			cuiButton tempsubmitButton = null;
			// Uses the same precedence as the text area: submitButtonPath first, then the window
			// named "SubmitButton". If neither is found, submitButton is set to null and the catch
			// logs the error.
			if (submitButtonPath != string.Empty)
				tempsubmitButton = submitButtonPath.resolve(Unit.WindowPathResolverDel) as cuiButton;
			
			if (tempsubmitButton == null)
				tempsubmitButton = TopWindow.getWindowByName ("SubmitButton") as cuiButton;
			
			try
			{
			
				if (submitButton != tempsubmitButton)
				{
					submitButton = tempsubmitButton;
					submitButton.onReleaseDelegate -= HandleonReleaseDelegate;
					submitButton.onReleaseDelegate += HandleonReleaseDelegate;
					submitButton.Show = ShowSubmitButton;
				}
			}
			catch( NullReferenceException e)
			{
				Debug.LogError(Name + " cannot find SubmitButton: "+submitButtonPath 
					+ " Try setting submitButtonPath\n" + e.StackTrace.ToString());
			}

			// Reapplied here so the lock and show settings reach newly bound controls.
			applyLockAnswer();
			applyShowSubmit();
		}
		
		public void HandleonReleaseDelegate (cuiButton sender)
		{
			// Copies the text before OnSubmit fires, so subscribers read the final answer from
			// data.
			data.MetricValue = textArea.Value;
			
			if (OnSubmit != null) {
				OnSubmit (this);
			}
			
			
			
		}
		
		public void HandleOnText (string str)
		{
			// The str argument is not used; the value is read from textArea instead.
			data.MetricValue = textArea.Value;
			if (OnText != null) {
				OnText (this);
			}
		}
		
		/// <summary>
		/// Loads the Style layout and returns its top window data with empty text lists; it always
		/// returns true.
		/// </summary>
		public bool CleanGenerate (out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
			
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML ();
			reader.loadFromPath (Style, null);
			wdt = reader.getTopWindowDataType ();
			
			mainText = new List<dtTextInterface> ();
			etcText = new List<dtTextInterface> ();
			
			
			return true;
			
		}
		
		/// <summary>
		/// Same as CleanGenerate: the Style layout's top window data with empty text lists, always
		/// returning true.
		/// </summary>
		public bool Generate (out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML ();
			reader.loadFromPath (Style, null);
			
			wdt = reader.getTopWindowDataType ();
			
			mainText = new List<dtTextInterface> ();
			etcText = new List<dtTextInterface> ();
			
			
			return true;
			
			
			
		}
	
	}
				
}
