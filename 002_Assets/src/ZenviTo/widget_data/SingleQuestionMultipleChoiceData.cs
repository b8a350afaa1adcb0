/*
 * Exposes one question, one correct answer text and one chosen answer index as single values over
 * inherited lists, reading and writing element 0 and first padding an empty list with an empty
 * string or -1.
 */
using Castle;
using Castle.FSMs;
using CyleTia;

namespace CyleTia
{
	public class SingleQuestionMultipleChoiceData : MultipleChoiceData
	{
		public string Question
		{
			get
			{
				if (questionRubricIDs.Count == 0)
					questionRubricIDs.Add(string.Empty);

				return questionRubricIDs[0];
			}
			set
			{
				if (questionRubricIDs.Count == 0)
					questionRubricIDs.Add(string.Empty);

				questionRubricIDs[0] = value;
			}
		}
		
		public string SingleCorrectAnswer
		{
			get
			{
				if (answerMetricValues.Count == 0)
					answerMetricValues.Add(string.Empty);

				if (correctAnswers.Count == 0)
				{
					correctAnswers.Clear();
					correctAnswers.Add(-1);
				}
				
				if (correctAnswers[0] == -1)
					return string.Empty;
				
				return answerMetricValues[correctAnswers[0]];
			}
			set
			{
				// Any count but one resets to a single -1; if no answer then matches, the getter
				// returns empty.
				if (correctAnswers.Count != 1 )
				{
					correctAnswers.Clear();
					correctAnswers.Add(-1);
				}
				
				// The last match wins: answers a, b, a with value a give index 2.
				for(int i=0; i<answerMetricValues.Count; ++i)
				{
					if (value == answerMetricValues[i])
					{
						correctAnswers[0] = i;
					}
				}
			}
		}
		
		
		
		public int ChosenAnswer
		{
			get
			{
				if (chosenAnswers.Count == 0)
				{
					chosenAnswers.Clear();
					chosenAnswers.Add(-1);
				}
				
				return chosenAnswers[0];
			}
			set
			{
				if (chosenAnswers.Count != 1 )
				{
					chosenAnswers.Clear();
					chosenAnswers.Add(-1);
				}
				
				chosenAnswers[0] = value;
			}
		}
	}
}
