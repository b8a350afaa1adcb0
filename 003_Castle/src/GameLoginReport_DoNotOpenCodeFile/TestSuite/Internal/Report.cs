/*
 * Plain data holder for one test report: its priority, name, message, help text and stack trace.
 * Every field has a public getter and setter, and the constructors assign through those
 * properties.
 */
namespace CogentTestSuite
{

    public class Report :  iReport
    {
        ReportPriority _ReportPriority;
        /// <summary>
        /// Name and Message start as empty strings, while StackTrace and HelpText start as null.
        /// The priority starts at its enum's zero value.
        /// </summary>
        string _Name = string.Empty;
        string _Message = string.Empty;
        string _StackTrace;
        /// <summary>
        /// A public parameterless constructor lets serializers such as XmlSerializer create a
        /// Report before they fill its properties.
        /// </summary>
        public Report()
        {
        }
        /// <summary>
        /// Sets no stack trace, so StackTrace stays null.
        /// </summary>
        public Report(ReportPriority ReportPriority, string Name, string Message, string HelpText)
        {
            this.ReportPriority = ReportPriority;
            this.Name = Name;
            this.Message = Message;
            this.HelpText = HelpText;
        }
        public Report(ReportPriority ReportPriority, string Name, string Message, string HelpText, string StackTrace)
        {
            this.ReportPriority = ReportPriority;
            this.Name = Name;
            this.Message = Message;
            this.StackTrace = StackTrace;
            this.HelpText = HelpText;
        }
        public ReportPriority ReportPriority
        {
            get
            {
                return _ReportPriority;
            }
            set
            {
                _ReportPriority = value;
            }
        }
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this._Name = value;
            }
        }
        public string Message
        {
            get
            {
                return this._Message;
            }
            set
            {
                this._Message = value;
            }
        }
        public string StackTrace
        {
            get
            {
                return this._StackTrace;
            }
            set
            {
                this._StackTrace = value;
            }
        }
        public string HelpText
        {
            get;
            set;
        }
    }
}
