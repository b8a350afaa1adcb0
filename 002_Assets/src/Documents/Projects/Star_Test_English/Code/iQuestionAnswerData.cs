/// <summary>
/// The data of a question/answer widget: the answers it offers, the correct and the chosen ones.
/// </summary>
public interface iQuestionAnswerData
{
}
