using System.Xml.Serialization;

namespace CyleTia {
	// The answers a QuestionAnswerWidget_v2 keeps (its ModuleDataObjectPath, "data://UID"): the module data classes the case XML names.
	[XmlType("CyleTia.QuestionAnswerResponse")]
	public class QuestionAnswerResponse : QuestionAnswerModuleData
	{
		public QuestionAnswerResponse() {
		}

		public QuestionAnswerResponse(string name) : base(name) {
		}
	}
}
