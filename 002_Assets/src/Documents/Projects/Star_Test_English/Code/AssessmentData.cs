using System.Xml.Serialization;

/// <summary>
/// What a graded widget or page reports to the metrics: the rubric ID the event is filed under and the
/// value the learner gave (the answer text, the chosen answers, the number of attempts...).
/// </summary>
public class AssessmentData
{
	string rubricID = string.Empty;
	string metricValue = string.Empty;

	public AssessmentData()
	{
	}

	public AssessmentData(string rubricID)
	{
		this.rubricID = rubricID;
	}

	// The same XML name as the override in QuestionAnswerData_v2: .NET's XmlSerializer refuses an override whose
	// XML attributes differ from the member it overrides.
	[XmlElement("questionRubricID")]
	public virtual string RubricID
	{
		get { return rubricID; }
		set { rubricID = value; }
	}

	public string MetricValue
	{
		get { return metricValue; }
		set { metricValue = value; }
	}
}
