/*
 * Metric writer that records each cmEvent as one backtick-quoted row in a local file. The file is
 * named after the application id and the local time at construction. init creates the folder and
 * file and writes a header row. onNewEvent then appends rows only while that file exists. Each row
 * is prefixed with SessionLogManager.SessionID. Failures are reported as cmEvents through
 * cmManager rather than thrown.
 */
using System;
using System.IO;
using UnityEngine;

namespace Castle
{
    public class cmWriter_Local : Castle.cmWriter
    {
        string applicationID;
        string filePath;

        public cmWriter_Local(string applicationID)
        {
            // The default folder is Application.dataPath.
            this.init(Application.dataPath, applicationID);
        }
        public cmWriter_Local(string path, string applicationID)
        {
            this.init(path, applicationID);
        }

        void init(string path, string applicationID)
        {
        	// Local time, read once, so the name marks when this writer was constructed.
        	DateTime now = System.DateTime.Now;
        	
            try
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                  
          
                // Dots replace colons in the time, since colons are not allowed in Windows file
                // names. Two writers built for the same id within one second share a file, and the
                // second appends its own header.
                filePath = Path.Combine(path, applicationID+"_"+now.ToString("yyyy-MM-dd HH.mm.ss") + ".session" );            
                Debug.Log("cmWriter_Local create: " + filePath);    
                      
                //set the appID
                this.applicationID = applicationID;


                //check if file exits
                if (!File.Exists(filePath))
                    using (StreamWriter writer = File.CreateText(filePath)) //Creates the file.
                        writeColumnLabels(writer);
                else
                    using (StreamWriter writer = new StreamWriter(filePath, true))
                        writeColumnLabels(writer);

            }
            catch (Exception ex)
            {
                // If a failure occurs before filePath is set, the path formats as empty brackets,
                // and applicationID also stays unassigned.
                cmManager.AddEvent(cmEvent.makeEvent("Error.cmWriter_Local.init", cmEvent.EventClass.APP_ERROR, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, string.Empty, string.Format("Error Writing Session at [{0}]. Exception Message: [{1}] ", filePath, ex.Message), cmEvent.EventAccess.PRIVATE));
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
            try
            {
                // If init failed to create the file, events are dropped silently.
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
                cmManager.AddEvent(cmEvent.makeEvent("Error.cmWriter_Local.onNewEvent", cmEvent.EventClass.APP_ERROR, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, string.Empty, string.Format("Error Writing Session at [{0}]. Exception Message: [{1}] ", filePath, ex.Message), cmEvent.EventAccess.PRIVATE));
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
