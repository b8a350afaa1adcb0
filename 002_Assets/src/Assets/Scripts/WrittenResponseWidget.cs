using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;


using Castle;
using Castle.Generics;
using Castle.Layouts;



namespace CyleTia
{
	/// <summary>
	/// Written response widget.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("CyleTia.WrittenResponseWidget")]
	public class WrittenResponseWidget :Widget,iAdditiveLayout, iWrittenResponseWidget
	{

		[XmlIgnore]
		public readonly ObservableEvent<Widget> Done = new ObservableEvent<Widget>();
		
		private AssessmentData _data = new AssessmentData();

		/// <summary>
		/// Gets or sets the data.
		/// </summary>
		/// <value>The data.</value>
		public AssessmentData data{
			get{ return _data;}
			set{ _data = value;}
		}

		[System.Xml.Serialization.XmlType("CyleTia.WrittenResponseWidget.Mode")]
		public enum Mode
		{
			NoSubmit    = 0,
			SingleSubmit = 1,
			SubmitAndRevise = 2		
		}
		public string Style = "BookEditor/Resources/Layouts/Widgets/WrittenResponse/CaseStyle.xml";
		
		
		public int NumberAllowableRevisions = 1;
		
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
		public string submitButtonPath = string.Empty;

		// Mechanism for showing the button but keeping it from working if need be.
		bool showSubmitButton =false;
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
		public event WrittenResponseWidgetEvent OnSubmit;
		public event WrittenResponseWidgetQuestionEvent OnAnswerCheck;
		public event WrittenResponseWidgetEvent OnText;
		protected event WrittenResponseWidgetQuestionEvent OnAnswered;
		
		public WrittenResponseWidget()
		{
		}

		
		/// <summary>
		/// Gets the top window.
		/// </summary>
		/// <value>The top window.</value>
		[XmlIgnore]
		public cuiWindow TopWindow{get{return layout.TopWindow;}}

		[XmlIgnore]
		public bool IsLoaded { get { return layout.IsLoaded; }}

		[Castle.Serialization.Attribute("EditorHide","")]
		public string LayoutPath
		{
			get{return layout.LayoutPath;}
			set{layout.LayoutPath = value;}
		}
		
		[Castle.Serialization.Attribute("EditorHide","")]
		public string MainTextPath
		{
			get{return layout.MainTextPath;}
			set{layout.MainTextPath = value;}
		}
		
		[Castle.Serialization.Attribute("EditorHide","")]
		public string EtcTextPath
		{
			get{return layout.EtcTextPath;}
			set{layout.EtcTextPath = value;}
		}
		
		[XmlIgnore]
		public dtSourceManager MainTextManager
		{
			get{return layout.MainTextManager;}
		}
		
		[XmlIgnore]
		public dtSourceManager EtcTextManager
		{
			get{return layout.EtcTextManager;}
		}
		
		LayoutModelBase layout = new LayoutModelBase();
		
		public override void Dispose()
		{
			layout.Dispose();
		}
		
		[XmlIgnore]
		public IList<cuiWindow> TopWindows
		{
			get{ return new List<cuiWindow>(){
					TopWindow
				};
			}
		}		
		
		
		[XmlIgnore]
		public IList<LayoutModel> Views 
		{
			get
			{
				List<LayoutModel> lvs = new List<LayoutModel>(){this};
				return lvs;
			}
		}
		
		
		/// <summary>
		/// Loads the text source.
		/// </summary>
		public virtual void loadTextSource()
		{ layout.loadTextSource();}
		
		/// <summary>
		/// Unloads the text source.
		/// </summary>
		public virtual void unloadTextSource()
		{ layout.unloadTextSource();}
		
		
		/// <summary>
		/// Destroys the top window.
		/// </summary>
		public void destroyTopWindow()
		{
			layout.destroyTopWindow();
		}
		/// <summary>
		/// Destroys the top windows.
		/// </summary>
		public void destroyTopWindows()
		{
			destroyTopWindow();
		}
	
			/// <summary>
		/// Show the submit button, but dont allow it to work if set to false.
		/// </summary>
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

			/// <summary>
			/// Applies the show submit.
			/// </summary>
			void applyShowSubmit()
			{
			if (submitButton != null) {
				submitButton.Show = showSubmitButton;
		}
				
			
	}
	
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="CyleTia.WrittenResponseWidget"/> lock answer.
		/// Toggle the delegate event so that we properly unregister and register the handle on text.
		/// </summary>
		/// <value><c>true</c> if lock answer; otherwise, <c>false</c>.</value>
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
			/// Applies the lock answer.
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
			/// <summary>
			/// Gets or sets a value indicating whether this <see cref="CyleTia.WrittenResponseWidget"/> is done.
			/// </summary>
			/// <value><c>true</c> if is done; otherwise, <c>false</c>.</value>
			[Castle.Serialization.Attribute("EditorHide","")]
			public bool isDone
		{
			get { return _isDone; }
				set {
					_isDone=value;
				}
			}
			
			/// <summary>
			/// Sets the done.
			/// </summary>
			public void setDone()
			{
				isDone=true;
				Done.fire(this);	
				base.Done.fire(this);
			}

			WrittenResponseController controller;
			/// <summary>
			/// Start this instance.
			/// </summary>
			public override void start ()
			{
				if(controller != null)
				{
					controller.Dispose();
					controller = null;
				}
				controller = new WrittenResponseController(this);
				
				

			if (textArea != null) {
				textArea.onValueChange -= new SenderDelegate<string> (HandleOnText);
				}
	
			textArea = TopWindow.getWindowByName ("TextField") as cuiTextArea;

				// Take out and readd the delegate to prevent any double delegate assignment.
				textArea.onValueChange -= new SenderDelegate<string> (HandleOnText);
				textArea.onValueChange += new SenderDelegate<string> (HandleOnText);


				(textArea as cuiTextControlDynamic).Text.RawValue = data.MetricValue;


			// Do we have a custom named submit button?
			if (submitButtonPath == string.Empty) {

				submitButton = TopWindow.getWindowByName ("SubmitButton") as cuiButton;

			} else {

				// First, get a list of all the submit buttons on the page
				List<cuiButton> allSubButtons = TopWindow.Parent.getAllSubWindowsByBaseType<cuiButton> ();

				List<cuiButton> matchingButtons = new List<cuiButton> ();

				// the submit button path given in the windowpath format, might have a child count at the end specified by # so we split it up
				string[] splitPath = submitButtonPath.Split (new char[] { '#' });


				// find the sub button that matches the path required
				matchingButtons = allSubButtons.FindAll (
				delegate (cuiButton button) {	
						return button.getPathToParent (TopWindow.Parent) == splitPath [0].Replace ('/', ':');
					}
				);

				// if there are any matches, set our button, checking for an index
				if (matchingButtons.Count > 0) {
					submitButton = matchingButtons [(splitPath.Length > 1) ? Convert.ToInt32(splitPath [1]) : 0]; 
					
				}
			}

			Debug.Log(submitButton);
				if (submitButton != null) {
					Debug.Log("Found SubmitButton show: "+ ShowSubmitButton);
				submitButton.onReleaseDelegate -= HandleonReleaseDelegate;
				submitButton.onReleaseDelegate += HandleonReleaseDelegate;
				submitButton.Show = ShowSubmitButton;
			}
			applyLockAnswer();
			applyShowSubmit();
		
				
		
			
				base.start ();

	}

	

		/// <summary>
		/// Handleons the release delegate.
		/// </summary>
		/// <param name="sender">Sender.</param>
		public void HandleonReleaseDelegate (cuiButton sender)
		{
			data.MetricValue = textArea.Value;
				
			if (OnSubmit != null) {
				OnSubmit (this);
		}
				
				
				
}

	

		/// <summary>
		/// Handles the on text.
		/// </summary>
		/// <param name="str">String.</param>
		public void HandleOnText (string str)
		{
			data.MetricValue = textArea.Value;
			if (OnText != null) {
				OnText (this);
				}
		}


		public bool CleanGenerate (out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{

			cuiLayoutReader_XML reader = new cuiLayoutReader_XML ();
			reader.loadFromPath (Style, null);
			wdt = reader.getTopWindowDataType ();
			
			mainText = new List<dtTextInterface> ();
			etcText = new List<dtTextInterface> ();
			
			
			return true;

		}
			
		public bool Generate (out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML ();
			reader.loadFromPath (Style, null);
			wdt = reader.getTopWindowDataType ();

			mainText = new List<dtTextInterface> ();
			etcText = new List<dtTextInterface> ();


			return true;



	}
		
		iLayoutContainer layoutContainer;
		[XmlIgnore]
		public iLayoutContainer LayoutContainer
		{
			get {return layoutContainer;}
			set {layoutContainer = value;}
		}

		[XmlIgnore]
		public int LayoutContainerXMLParent 
		{
			get { return 4; }
		}

		[XmlIgnore]
		public Type LayoutContainerType 
		{
			get { return typeof(ContainerModel); }
		}
	}
	
}
