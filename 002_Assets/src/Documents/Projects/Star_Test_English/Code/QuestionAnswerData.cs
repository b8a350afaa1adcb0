/*
 * Holds one question's answers as comma-joined strings, with list views that split and rejoin
 * them. The string "-1" stands for no answer. addChosenAnswer and removeChosenAnswer copy
 * chosenAnswers, edit the copy and rebuild the string through setChosenAnswer. Answered checks for
 * that "-1" marker.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Collections.Generic;

using Castle.Layouts;
using CyleTia.Widgets;
using Castle.Widgets.ButtonControl;
using Castle.Serialization;

public class QuestionAnswerData : iQuestionAnswerData
{
    public string questionRubricID = string.Empty;
    public List<string> answerMetricValues = new List<string>();
    public string correctAnswer = string.Empty;
    /// <summary>
    /// "-1" is the no-answer marker that Answered and addChosenAnswer test for.
    /// </summary>
    string _chosenAnswer = "-1";
    int _numberOfAttempts;

    public QuestionAnswerData()
    {
    }

    [XmlIgnoreAttribute]
    public IList<string> correctAnswers
    {
        get
        {
            // Only an empty string gives an empty list. "3,7" gives ["3","7"], and the "-1" marker
            // gives ["-1"].
            if (correctAnswer == string.Empty)
            {
                return new List<string>();
            }

            return new List<string>(correctAnswer.Split(new char[] { ',' }));
        }

        set
        {
            correctAnswer = string.Empty;

            for (int i = 0; i < value.Count; i++)
            {
                if (i > 0)
                    correctAnswer += ",";
                correctAnswer += value[i];
            }

            // An empty list is stored as "-1", not as an empty string, so reading correctAnswers
            // back then gives ["-1"].
            if (correctAnswer == string.Empty)
                correctAnswer = "-1";
        }
    }

    public string chosenAnswer
    {
        get
        {
            return _chosenAnswer;
        }

        set
        {
            _chosenAnswer = value;
        }
    }

    [XmlIgnoreAttribute]
    public IList<string> chosenAnswers
    {
        get
        {
            // chosenAnswer starts as "-1", so an unanswered question yields ["-1"] here, not an
            // empty list.
            if (chosenAnswer == string.Empty)
            {
                return new List<string>();
            }

            return new List<string>(chosenAnswer.Split(new char[] { ',' }));
        }
    }

    [Castle.Serialization.Attribute("EditorHide")]
    public int numberOfAttempts
    {
        get
        {
            return _numberOfAttempts;
        }

        set
        {
            _numberOfAttempts = value;
        }
    }

    protected void setChosenAnswer(List<string> value)
    {
        chosenAnswer = string.Empty;

        // Joins through the public property. For example ["2","5"] becomes "2,5", and an empty
        // list becomes "-1".
        for (int i = 0; i < value.Count; i++)
        {
            if (i > 0)
                chosenAnswer += ",";
            chosenAnswer += value[i];
        }

        if (chosenAnswer == string.Empty)
            chosenAnswer = "-1";
    }

    public void addChosenAnswer(string addAnswer)
    {
        // The first answer replaces the marker outright. After that, adding "5" to "2" gives
        // "2,5".
        if (chosenAnswer == "-1")
            chosenAnswer = (addAnswer);
        else
        {
            List<string> list = new List<string>(chosenAnswers);
            list.Add(addAnswer);

            setChosenAnswer(list);
        }
    }

    public void removeChosenAnswer(string removeAnswer)
    {
        List<string> list = new List<string>(chosenAnswers);
        // List.Remove drops only the first match. Removing the last answer leaves an empty list,
        // which setChosenAnswer turns back into "-1".
        list.Remove(removeAnswer);
        setChosenAnswer(list);
    }

    public bool Answered()
    {
        // Only the exact "-1" marker counts as unanswered.
        if (_chosenAnswer == "-1")
            return false;

        return true;
    }
}
