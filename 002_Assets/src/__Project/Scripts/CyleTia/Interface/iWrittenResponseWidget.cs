/*
 * Written-response widget contract. It covers mode, answer lock, submit button visibility,
 * assessment data and text area. Events report answer check, submit and text, and setDone is a
 * separate call.
 */
using Castle;

namespace CyleTia
{
	public interface iWrittenResponseWidget : IWidget
	{
        WrittenResponseWidget.Mode mode
        {
            get;
            set;
        }
        bool LockAnswer
        {
            get;
            set;
        }
        bool ShowSubmitButton
        {
            get;
            set;
        }

        AssessmentData data
		{
            get;
            set;
        }

        cuiTextArea textArea
		{
			get;
            set;
		}

        event WrittenResponseWidgetQuestionEvent OnAnswerCheck;
        event WrittenResponseWidgetEvent OnSubmit;
        event WrittenResponseWidgetEvent OnText;

		void setDone();
	}
}
