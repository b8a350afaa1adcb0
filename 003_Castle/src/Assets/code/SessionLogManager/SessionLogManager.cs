/*
 * Keeps one shared manager that saves and restores program state. Each registered SessionLog
 * contributes a SessionLogData on save, and receives back the entry whose UID matches its own on
 * load. Session data goes through the XML writer and reader to session.save under defaultSavePath.
 * The "All" variants also write and read layout.save, taken from the top window of cuiMgr, and
 * text.save, taken from dtMgr. The active flag is shared by all four save and load methods. While
 * one of them runs, a call to any of the others returns without doing anything.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Castle
{
    public class SessionLogManager : Castle.SessionLog
    {
        #region static members
        /// <summary>
        /// The single instance behind every static method, created on first use by get().
        /// </summary>
        protected static SessionLogManager mgr = null;
        #endregion

        #region static methods
        /// <summary>
        /// returns the SessionLogManager
        /// </summary>
        /// <returns></returns>
        public static SessionLogManager get()
        {
            // mgr is assigned before registerSessionLog runs, so the nested get() inside register
            // finds it and does not recurse. The save path is set only when the Unity update loop
            // is running. Otherwise defaultSavePath stays empty and both save methods return at
            // once until DefaultSavePath is set.
            if (mgr == null)
            {
            	mgr = new SessionLogManager();
            	if(cuiWindowManager_Unity.InUpdateLoop)
            		mgr.DefaultSavePath = UnityEngine.Application.persistentDataPath;
            	
                // The manager registers itself, so its own sessionID is saved and restored under
                // the UID "SessionLogManager".
                mgr.registerSessionLog();
            }
            return mgr;
        }

        /// <summary>
        /// Both accessors call get() first, so mgr is never null here. The cm writers stamp every
        /// event line with this value.
        /// </summary>
        public static String SessionID
        {
            set
            {
                get();
                mgr.sessionID = value;
            }
            get
            {
                get();
                return mgr.sessionID;
            }
        }

        ///Logger Interface

        /// <summary>
        /// Register a SLD with the SLM
        /// </summary>
        /// <param name="log"></param>
        public static void register(SessionLog log)
        {
            get();
            // List allows duplicates, so registering a log twice makes collectSessionData emit two
            // entries for it. Remove drops only the first occurrence.
            mgr.logList.Add(log);
        }

        /// <summary>
        /// Deregister a SLD with the SLM
        /// </summary>
        /// <param name="log"></param>
        public static void deregister(SessionLog log)
        {
            get();
            mgr.logList.Remove(log);
        }

        /// <summary>
        /// Deregister all SLM
        /// </summary>
        public static void deregisterAll()
        {
            get();
            mgr.logList.Clear();
        }

        /// <summary>
        /// Returns one entry per registered log, in registration order, including the manager's own
        /// entry.
        /// </summary>
        public static List<SessionLogData> collectSessionData()
        {
            get();
            List<SessionLogData> sl = new List<SessionLogData>();

            foreach (SessionLog log in mgr.logList)
            {
                sl.Add(log.getSessionData());
            }
            return sl;
        }

        /// <summary>
        /// Every loaded entry is offered to every registered log whose UID matches it, and entries
        /// with no matching log are ignored. The try sits inside the inner loop, so a log whose
        /// setSessionData throws KeyNotFoundException is skipped and the loop goes on. Other
        /// exception types propagate.
        /// </summary>
        public static void distributeSessionData(List<SessionLogData> list)
        {
            get();
            foreach (SessionLogData data in list)
            {
                foreach (SessionLog log in mgr.logList)
                {
                    try
                    {
                        if (log.getSessionLogUID() == data.sessionLogUID)
                            log.setSessionData(data);
                    }
                    catch (KeyNotFoundException)
                    {

                    }
                }
            }
        }

     
        public static void SaveSession()
        {
            // get() here already creates the singleton, so the logged path is the same one used
            // below.
            UnityEngine.Debug.Log("SessionManager.SaveSession:"+get().DefaultSessionSavePath );
            
            get();
        	// An empty path means no save location, and the method returns before touching active.
        	if(mgr.defaultSavePath == string.Empty)
        		return;
        	
            if (mgr.active)
                return;

            mgr.active = true;
           
            try
            {
                // The directory is created if needed and then checked again. Any IO or XML failure
                // is reported as a cmEvent instead of being thrown.
                if (!Directory.Exists(mgr.defaultSavePath))
                {
                    Directory.CreateDirectory(mgr.defaultSavePath);
                }

                if (Directory.Exists(mgr.defaultSavePath))
                {
                   
                        SessionLogWriter_CSharpXML logWriter = new SessionLogWriter_CSharpXML();
                        logWriter.write(collectSessionData());
                        logWriter.saveToPath(mgr.DefaultSessionSavePath);
                }
            }
            catch (Exception ex)
            {
                cmManager.AddEvent(cmEvent.makeEvent("Error.SessionLogManager.defaultSaveAllSession", cmEvent.EventClass.APP_ERROR, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, string.Empty, string.Format("Error Saving Session at [{0}]. Exception Message: [{1}] ", mgr.defaultSavePath, ex.Message), cmEvent.EventAccess.PRIVATE));
            }


            // Cleared after the catch, so a failed save does not block later saves and loads.
            mgr.active = false;
        }

        /// <summary>
        /// Needs CUIMgr to be set first. If it is not, the layout step throws, the catch reports
        /// it, and only session.save has been written.
        /// </summary>
        public static void defaultSaveAllSession()
        {
            get();
        	if(mgr.defaultSavePath == string.Empty)
        		return;
        	
            if (mgr.active)
                return;

            mgr.active = true;
           
            try
            {
                if (!Directory.Exists(mgr.defaultSavePath))
                {
                    Directory.CreateDirectory(mgr.defaultSavePath);
                }

                if (Directory.Exists(mgr.defaultSavePath))
                {
                    SessionLogWriter_CSharpXML logWriter = new SessionLogWriter_CSharpXML();
                    logWriter.write(collectSessionData());
                    logWriter.saveToPath(mgr.DefaultSessionSavePath);

                    cuiLayoutWriter_XML winWriter = new cuiLayoutWriter_XML();
                    winWriter.write(mgr.cuiMgr.getTopWindow().getWindowData());
                    winWriter.saveToPath(mgr.DefaultLayoutSavePath);

                    dtWriter_CSharpXML dtWriter = new dtWriter_CSharpXML();
                    dtWriter.addText(mgr.dtMgr.getAllText());
                    dtWriter.saveToPath(mgr.DefaultDTSavePath);
                }
            }
            catch (Exception ex)
            {
                cmManager.AddEvent(cmEvent.makeEvent("Error.SessionLogManager.defaultSaveAllSession", cmEvent.EventClass.APP_ERROR, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, string.Empty, string.Format("Error Saving Session at [{0}]. Exception Message: [{1}] ", mgr.defaultSavePath, ex.Message), cmEvent.EventAccess.PRIVATE));
            }


            mgr.active = false;
        }

        /// <summary>
        /// There is no empty-path check here. With an empty path, Path.Combine yields the relative
        /// name "session.save". The reader swallows load failures, so a missing file only produces
        /// the warning below.
        /// </summary>
        public static void LoadSession()
        {
            UnityEngine.Debug.Log("SessionManager.LoadSession:"+get().DefaultSessionSavePath );
            
            get();
            if (mgr.active)
                return;

            mgr.active = true;

            SessionLogReader_CSharpXML logReader = new SessionLogReader_CSharpXML();
            logReader.loadFromPath(mgr.DefaultSessionSavePath);
            if (logReader.read())
            {
                distributeSessionData(logReader.getSessionLogData());
            }
            else
            {
                UnityEngine.Debug.LogWarning("SessionManager.LoadSession session cannot be read");
            }


            mgr.active = false;
        }

        /// <summary>
        /// Does nothing unless CUIMgr is set. Text is loaded and linked first, then the layout is
        /// merged into the top window, and session data is distributed last. An unreadable session
        /// file is skipped without a warning.
        /// </summary>
        public static void defaultLoadAllSession()
        {
            get();
            if (mgr.active)
                return;

            mgr.active = true;

            if (mgr.cuiMgr != null)
            {
               
                dtReader_CSharpXML dtReader = new dtReader_CSharpXML();
                dtReader.loadFromPath(mgr.DefaultDTSavePath);
                mgr.dtMgr.linkManager(new dtSourceManager(dtReader));
               
                cuiLayoutReader_XML winReader = new cuiLayoutReader_XML();
                SessionLogReader_CSharpXML logReader = new SessionLogReader_CSharpXML();

                winReader.loadFromPath(mgr.DefaultLayoutSavePath, null);
                logReader.loadFromPath(mgr.DefaultSessionSavePath);
                
                mgr.cuiMgr.getTopWindow().mergeWindowData(winReader.getTopWindowDataType());
                
                if (logReader.read())
                {
                    distributeSessionData(logReader.getSessionLogData());
                }
            }

            mgr.active = false;
        }

        /// <summary>
        /// True only when all three files exist. The names match the Default*SavePath properties.
        /// </summary>
        public static bool doesDefaultSaveExist()
        {
            get();
            return (File.Exists(Path.Combine(mgr.defaultSavePath, "session.save")))
                && (File.Exists(Path.Combine(mgr.defaultSavePath, "layout.save")))
                && (File.Exists(Path.Combine(mgr.defaultSavePath, "text.save")));
        }

        #endregion

        #region members
        protected cuiWindowManager cuiMgr;
        /// <summary>
        /// Re-entry guard shared by the four save and load methods.
        /// </summary>
        private bool active = false;
        /// <summary>
        /// Stays "None" until it is set through SessionID or restored from a saved session.
        /// </summary>
        private string sessionID = "None";
        protected List<SessionLog> logList = new List<SessionLog>();

        /// <summary>
        /// Empty means saving is disabled.
        /// </summary>
        protected string defaultSavePath = string.Empty;
        /// <summary>
        /// Filled from dtManager.getDTManager() when the instance is built. DTMgr can replace it.
        /// </summary>
        protected dtManager dtMgr = dtManager.getDTManager();

        #endregion

        #region accessors
        /// <summary>
        /// Write-only. Setting it after creation enables saving when the instance was created
        /// outside the update loop.
        /// </summary>
        public string DefaultSavePath
        {
            set
            {
                defaultSavePath = value;
                UnityEngine.Debug.Log("Session Default Save Path: "+value);
            }
        }

        /// <summary>
        /// For example, a path of "/data" gives "/data/session.save" on a '/' separated file
        /// system.
        /// </summary>
        public string DefaultSessionSavePath
        {
            get
            {
                return Path.Combine(defaultSavePath, "session.save");
            }
        }
        public string DefaultLayoutSavePath
        {
            get
            {
                return Path.Combine(defaultSavePath, "layout.save");
            }
        }
        public string DefaultDTSavePath
        {
            get
            {
                return Path.Combine(defaultSavePath, "text.save");
            }
        }

       
        public dtManager DTMgr
        {
            set
            {
                dtMgr = value;
            }
        }
        public cuiWindowManager CUIMgr
        {
            set
            {
                cuiMgr = value;
            }
        }

        #endregion

        #region constructor
        /// <summary>
        /// Public, but the static methods work only on mgr, so any other instance is ignored by
        /// them.
        /// </summary>
        public SessionLogManager()
        {
        }
        #endregion

        #region interface methods
        /// <summary>
        /// The static register adds this object to the singleton's list, even when called on
        /// another instance.
        /// </summary>
        public void registerSessionLog()
        {
            SessionLogManager.register(this);
        }

        /// <summary>
        /// A fixed UID, matched against the sld name attribute on load.
        /// </summary>
        public string getSessionLogUID()
        {
            return "SessionLogManager";
        }

        public SessionLogData getSessionData()
        {
            SessionLogData data = new SessionLogData(this);

            data.data["SessionID"] = sessionID;

            return data;
        }

        /// <summary>
        /// Throws KeyNotFoundException when the SessionID key is missing. distributeSessionData
        /// swallows that exception, and sessionID keeps its old value.
        /// </summary>
        public void setSessionData(SessionLogData data)
        {
            sessionID = data.data["SessionID"];
        }
        #endregion
    }
}
