/*
 * Records a student's response with its identifier and the local time it was made.
 */
using UnityEngine;
using System;

public class Metric
{

    public string Uid;
    public string StudentResponse;
    public DateTime Timestamp;

    public Metric(string uid, string studentResponse)
    {
        Uid = uid;
        StudentResponse = studentResponse;
        Timestamp = System.DateTime.Now;
    }

}
