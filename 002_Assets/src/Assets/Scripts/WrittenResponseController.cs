using System;
using Castle;

namespace CyleTia
{
	/// <summary>
	/// Grades the submits of a written response widget by its mode:
	/// NoSubmit keeps the text as it is typed (no Submit button; done once something is written);
	/// SingleSubmit takes one answer, then locks the text;
	/// SubmitAndRevise takes the answer and NumberAllowableRevisions revisions of it, then locks the text.
	/// Submit shows only while the text holds something. Each submit is saved as a revision of the widget's
	/// module data (v2) and sent to the metrics under the widget's rubric ID.
	/// </summary>
	public class WrittenResponseController : IDisposable
	{
		iWrittenResponseWidget widget;
		int numberAllowableRevisions;
		WrittenResponseModuleData moduleData;
		int submits = 0;
		bool done = false;

		public WrittenResponseController(WrittenResponseWidget widget)
			: this(widget, widget.NumberAllowableRevisions, null)
		{
		}

		public WrittenResponseController(Widgets.WrittenResponseWidget_v2 widget)
			: this(widget, widget.NumberAllowableRevisions, widget.moduleData)
		{
		}

		WrittenResponseController(iWrittenResponseWidget widget, int numberAllowableRevisions, WrittenResponseModuleData moduleData)
		{
			this.widget = widget;
			this.numberAllowableRevisions = numberAllowableRevisions;
			this.moduleData = moduleData;

			// answers given in an earlier session count
			if (moduleData != null)
				submits = moduleData.Revisions.Count;

			widget.OnText += HandleOnText;
			widget.OnSubmit += HandleOnSubmit;

			if (widget.mode == WrittenResponseWidget.Mode.NoSubmit)
			{
				widget.ShowSubmitButton = false;
			}
			else
			{
				if (submits > 0 && !CanSubmitAgain)
					widget.LockAnswer = true;
				widget.ShowSubmitButton = !widget.LockAnswer && HasText;
			}
		}

		public void Dispose()
		{
			widget.OnText -= HandleOnText;
			widget.OnSubmit -= HandleOnSubmit;
		}

		bool HasText
		{
			get { return widget.data.MetricValue != null && widget.data.MetricValue.Trim() != string.Empty; }
		}

		// SingleSubmit: one answer; SubmitAndRevise: the answer and its revisions
		bool CanSubmitAgain
		{
			get
			{
				if (widget.mode == WrittenResponseWidget.Mode.SubmitAndRevise)
					return submits <= numberAllowableRevisions;
				if (widget.mode == WrittenResponseWidget.Mode.SingleSubmit)
					return submits == 0;
				return true;
			}
		}

		void HandleOnText(iWrittenResponseWidget sender)
		{
			if (widget.mode == WrittenResponseWidget.Mode.NoSubmit)
			{
				if (HasText && !done)
				{
					done = true;
					widget.setDone();
				}
				return;
			}

			if (!widget.LockAnswer)
				widget.ShowSubmitButton = HasText;
		}

		void HandleOnSubmit(iWrittenResponseWidget sender)
		{
			// nothing written: nothing to take
			if (!HasText || !CanSubmitAgain)
				return;

			submits++;

			if (moduleData != null)
				moduleData.Revisions.Add(widget.data.MetricValue);

			cmManager.get().addEvent(widget.data.RubricID, cmEvent.EventClass.ACTIVITY, cmEvent.EventPriority.DEFAULT, cmEvent.EventInstance.Descriptive, submits.ToString(), widget.data.MetricValue);

			// Submit shows again once the text is changed
			widget.ShowSubmitButton = false;

			if (widget.mode != WrittenResponseWidget.Mode.NoSubmit && !CanSubmitAgain)
				widget.LockAnswer = true;

			if (!done)
			{
				done = true;
				widget.setDone();
			}
		}
	}
}
