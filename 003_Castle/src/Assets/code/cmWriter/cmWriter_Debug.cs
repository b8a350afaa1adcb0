/*
 * Metric writer that appends each cmEvent as one row to a single per-application debug file. It
 * also logs the event, with its JSON metric packet, to the Unity console. init creates the folder
 * and file and writes a header row on every construction. An existing file from an earlier run
 * therefore collects one header per run. Each row is prefixed with SessionLogManager.SessionID.
 * Write failures are reported back as cmEvents through cmManager.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace Castle
{
    public class cmWriter_Debug : Castle.cmWriter
    {
        string applicationID;
        string filePath;

        public cmWriter_Debug(string applicationID)
        {
            // The default folder is Temp, one level above Application.dataPath.
            this.init(Castle.Utilities.UnityPaths.Join(new string[] { Application.dataPath, "..", "Temp" }), applicationID);
        }
        public cmWriter_Debug(string path, string applicationID)
        {
            this.init(path, applicationID);
        }

        void init(string path, string applicationID)
        {
            this.applicationID = applicationID;

            try
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                // The file name is fixed per application id, so every run appends to the same
                // file.
                filePath = Path.Combine(path, applicationID + "_DEBUG.session");

                // Both branches below write the header: the first creates the file, the second
                // appends to the existing one.
                Debug.Log("cmWriter_Debug create: " + filePath);

                //check if file exists
                if (!File.Exists(filePath))
                    using (StreamWriter writer = File.CreateText(filePath)) //Creates the file.
                        writeColumnLabels(writer);
                else
                    using (StreamWriter writer = new StreamWriter(filePath, true))
                        writeColumnLabels(writer);

            }
            catch (Exception ex)
            {
                // If the failure came before filePath was assigned, the null path formats as empty
                // brackets.
                cmManager.AddEvent(cmEvent.makeEvent("Error.cmWriter_Debug.init", cmEvent.EventClass.APP_ERROR, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, string.Empty, string.Format("Error Writing Session at [{0}]. Exception Message: [{1}] ", filePath, ex.Message), cmEvent.EventAccess.PRIVATE));
            }
        }

        /// <summary>
        /// Eight single-quoted column labels, each followed by a comma, including the last.
        /// </summary>
        static void writeColumnLabels(StreamWriter writer)
        {
            //write the column labels
            string line = "'sessionID',";
            line += "'Time',";
            line += "'Priority',";
            line += "'ID',";
            line += "'Type',";
            line += "'Description',";
            line += "'Value',";
            line += "'Class',";
            writer.WriteLine(line);
        }

        public void onNewEvent(cmEvent ev)
        {
        	// A one-element list is built only so the packet can be rendered for the console,
        	// using the fixed strings "DebugToken" and "DebugAssignmentID".
        	System.Collections.Generic.List<cmEvent> events = new List<cmEvent>();
        	events.Add(ev);
            Debug.Log ( string.Format("cmEvent - Rubric [{0}] Answer [{1}]\n JSON: \n{2}", ev.eID, ev.eValue, cmSableAPI_v2.createMetricPacket("DebugToken", "DebugAssignmentID", events) ));
            try
            {
                // If init never created the file, the row is skipped and only the console log
                // remains.
                if (File.Exists(filePath))
                    using (StreamWriter writer = new StreamWriter(filePath, true))
                    {
                        string line = "`" + SessionLogManager.SessionID + "`,";
                        line += "`" + ev.SafeTime + "`,";
                        line += "`" + ev.SafePriority + "`,";
                        line += "`" + ev.SafeID + "`,";
                        line += "`" + ev.SafeType + "`,";
                        line += "`" + ev.SafeDescription + "`,";
                        line += "`" + ev.SafeValue + "`,";
                        // The trailing "\n" plus WriteLine leaves a blank line after each row.
                        line += "`" + ev.SafeClass + "`\n";
                        writer.WriteLine(line);
                    }
            }
            catch (Exception ex)
            {
                cmManager.AddEvent(cmEvent.makeEvent("Error.cmWriter_Debug.onNewEvent", cmEvent.EventClass.APP_ERROR, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, string.Empty, string.Format("Error Writing Session at [{0}]. Exception Message: [{1}] ", filePath, ex.Message), cmEvent.EventAccess.PRIVATE));
            }
        }

        /// <summary>
        /// Nothing to release: each write opens and closes its own StreamWriter.
        /// </summary>
        public void onShutdown()
        {

        }



    }
}
