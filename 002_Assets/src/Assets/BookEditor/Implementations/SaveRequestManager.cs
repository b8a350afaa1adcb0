/*
 * Keeps a directory of XML save files in step with a cloud data store, in both directions.
 * InitiateSaveRequest asks the connection for the stored attempts. OnGetSavedAttemptsReply weighs
 * the server's attempt id and update time against the local files and sessionInfo.xml, then either
 * finishes or calls InitiateGetProgress, whose reply writes the decoded archive beside the
 * directory and unpacks it over the directory on the next frame. InitiateCloudSave does the
 * reverse: it compresses the directory and, on a later update, sends the archive base64-encoded
 * under the connection's assignment id. Each step reports itself by assigning the status property,
 * and the ignore flag set by CancelConnections mutes the download replies.
 */
using UnityEngine;
using System.Collections;
using Castle;
using Castle.Utilities;
using System;
using System.IO;
using System.Collections.Generic;

public class SaveRequestManager
{
    /// <summary>
    /// Only the download statuses from GettingAttempts to Finished get message text in the status
    /// setter; the compression and sending statuses report an empty message.
    /// </summary>
    public enum SaveRequestStatus
    {
        NotStarted,
        GettingAttempts,
        FailedGetAttempts,
        SuccessWithAttempts,
        GettingProgress,
        FailedGettingProgress,
        SuccessWithProgress,
        SuccessWritingFile,
        FailedWritingFile,
        Finished,
        CompressingSavedData,
        SuccessCompressingSavedData,
        FailedCompressingSavedData,
        SendingSave,
        FailedSendingSave,
        SuccessSendingSave,
        RetrySendingSave,
    }
    /// <summary>
    /// Receives the new status and its message text, which is empty for any status without a case
    /// in the setter.
    /// </summary>
    public delegate void StatusDelegate(SaveRequestStatus newStatus, string message);
    public event StatusDelegate OnStatusChange;

    public delegate void saveRequestDelegate();
    /// <summary>
    /// OnFinished is raised on every download outcome except a failed request, including
    /// FailedWritingFile and CancelConnections; OnFailed is raised only when the attempts or
    /// progress request itself reports no success.
    /// </summary>
    public event saveRequestDelegate OnFinished;
    public event saveRequestDelegate OnFailed;
    private cmWebConnection_SableAPI_v2 connection;

    private string filePath;
    private SaveRequestStatus _status;
    /// <summary>
    /// Setting a status builds its message, logs it and raises OnStatusChange only when the value
    /// differs from the current one, so setting the same status twice notifies once.
    /// </summary>
    protected SaveRequestStatus status
    {
        get{return _status;}
        set
        {
            switch (value)
            {
                case SaveRequestStatus.GettingAttempts:
                    statusMessage = "Checking Valrotia Education for previous attempts.";
                    break;
                case SaveRequestStatus.FailedGetAttempts:
                    statusMessage = "Previous attempt request failed. Please check your internet connection and try again.";
                    break;
                case SaveRequestStatus.SuccessWithAttempts:
                    statusMessage = "Previous attempt request successful.";
                    break;
                case SaveRequestStatus.GettingProgress:
                    statusMessage = "Requesting cloud save data from Valrotia Education.";
                    break;
                case SaveRequestStatus.FailedGettingProgress:
                    statusMessage = "Cloud save data request failed. Please check your internet connection and try again.";
                    break;
                case SaveRequestStatus.SuccessWithProgress:
                    statusMessage = "Cloud save data request successful.";
                    break;
                case SaveRequestStatus.SuccessWritingFile:
                    statusMessage = "Success syncing cloud save data to this device.";
                    break;
                case SaveRequestStatus.FailedWritingFile:
                    statusMessage = "There was a problem syncing cloud save data to this device.";
                    break;
                case SaveRequestStatus.Finished:
                    statusMessage = string.Empty;
                    break;
                default:statusMessage = string.Empty; break;
            }

            Debug.Log("<color=green>" + value + " + message: " + statusMessage + "</color>");

            // The event fires before _status is stored, so a handler that reads Status still sees
            // the previous value.
            if (value != _status && OnStatusChange != null) OnStatusChange(value,statusMessage);

            _status = value;
        }
    }

    public SaveRequestStatus Status{
        get{return _status;}
    }
    /// <summary>
    /// Both times are held in UTC and are assigned only when the attempts reply finds local XML
    /// files.
    /// </summary>
    public DateTime latestServerTime;
    public DateTime latestLocalTime;
    private string statusMessage = string.Empty;

    /// <summary>
    /// filePath is the directory holding the XML save files; both archives are written to its
    /// parent directory.
    /// </summary>
    public SaveRequestManager(cmWebConnection_SableAPI_v2 connection, string filePath)
    {
        this.connection = connection;
        this.filePath = filePath;
    }

    /// <summary>
    /// The reply arrives asynchronously in OnGetSavedAttemptsReply; OnRetryFailedClick calls this
    /// again after FailedGetAttempts.
    /// </summary>
    public void InitiateSaveRequest()
    {
        status = SaveRequestStatus.GettingAttempts;
        connection.requestDataStoreList(OnGetSavedAttemptsReply);
    }

    /// <summary>
    /// True during the five-second wait in RetryFailedSaveSubmission; while set,
    /// OnFinishCompression schedules no upload.
    /// </summary>
    private bool retrying = false;

    private void OnGetSavedAttemptsReply(cmPacket sender, cmSableAPI_v2.ListStoreDataPacketReply reply)
    {
        // After CancelConnections a late reply is dropped with no status change and no events.
        if (ignore) return;

        Debug.Log("Retrieve Data List Sent Packet: " + sender.SendMessage);
        Debug.Log("Retrieve Data List Reply Packet: " + sender.ReplyMessage);

        if (reply.success)
        {
            status = SaveRequestStatus.SuccessWithAttempts;
            Debug.Log(reply.message);
            // Only this exact message leads to a restore, and packages[0] is taken as the most
            // recent attempt; Convert.ToInt32 throws if its assignID is not numeric.
            if (reply.message == "Saved attempts found")
            {
                //Get the most recent saved data
                int id = Convert.ToInt32(reply.packages[0].assignID);
                Debug.Log("ID from cloud: " + id);


                //Local files?
                if(Directory.GetFiles(filePath,"*.xml").Length > 0)
                {
                    Debug.Log("Local data found.");
                    //check if local data has been changed since server time
                    latestLocalTime = GetLatestLocalFilesUniversal(filePath);
                    // Convert.ToDateTime parses with the current culture, and ToUniversalTime
                    // treats an unspecified kind as local, so both sides are compared in UTC.
                    latestServerTime = Convert.ToDateTime(reply.packages[0].updatedDate);
                    latestServerTime = latestServerTime.ToUniversalTime();

                    if(!File.Exists(filePath + Path.DirectorySeparatorChar+ "sessionInfo.xml"))
                    {
                        // Compare returns a positive value only when the server time is strictly
                        // later, so equal times keep the local data.
                        int resultLocalvsServer = DateTime.Compare(latestServerTime,latestLocalTime);
                        if(resultLocalvsServer > 0)
                        {
                            connection.assignAssignmentID(id.ToString());
                            InitiateGetProgress(id.ToString());
                        }
                        else
                        {
                            status = SaveRequestStatus.Finished;
                            if(OnFinished != null) OnFinished();
                        }
                    }
                    else
                    {
                        var session = cauSerializer.deserializeFromFile<cmSessionInfo>(
                            filePath + Path.DirectorySeparatorChar + "sessionInfo.xml",null);

                        //In offline mode
                        if(session.assignment_attempt.Contains("New"))
                        {
                            // A session attempt containing "New" has no server id to compare, so
                            // only the times decide.
                            int resultLocalvsServerOffline = DateTime.Compare(latestServerTime,latestLocalTime);
                            if(resultLocalvsServerOffline > 0)
                            {
                                connection.assignAssignmentID(id.ToString());
                                InitiateGetProgress(id.ToString());
                            }
                            else
                            {
                                status = SaveRequestStatus.Finished;
                                if(OnFinished != null) OnFinished();
                                // The displayed save date is shown in local time using the short
                                // date and time "g" format of the current culture.
                                dtManager.getDTManager().getText("Login.WelcomeSable.SaveDate").RawValue = latestLocalTime.ToLocalTime().ToString("g");
                            }
                        }
                        else //not in offline mode
                        {
                            int idLocal = 0;
                            // If parsing fails, worked is false and the code falls through to the
                            // final else, which keeps the local data.
                            bool worked = int.TryParse(session.assignment_attempt,out idLocal);
                            Debug.Log("ID from local files: " + idLocal);
                            // For example, server id 12 and local id 11 download the cloud data
                            // whatever the file times are.
                            if(worked && idLocal < id)
                            {
                                connection.assignAssignmentID(id.ToString());
                                InitiateGetProgress(id.ToString());
                            }
                            else if(worked && idLocal == id)//same session. check if local data is newer
                            {
                                Debug.Log(string.Format("server time: {0} vs. local time: {1}", latestServerTime.ToString(),latestLocalTime.ToString()));
                                int result = DateTime.Compare(latestServerTime,latestLocalTime);
                                if(result > 0)
                                {
                                    connection.assignAssignmentID(id.ToString());
                                    InitiateGetProgress(id.ToString());
                                }
                                else
                                {
                                    status = SaveRequestStatus.Finished;
                                    if(OnFinished != null) OnFinished();
                                    dtManager.getDTManager().getText("Login.WelcomeSable.SaveDate").RawValue = latestLocalTime.ToLocalTime().ToString("g");
                                }
                            }
                            else
                            {
                                // Reached when the local id is higher than the server's or is not
                                // a number; the local files are kept.
                                status = SaveRequestStatus.Finished;
                                if(OnFinished != null) OnFinished();
                                dtManager.getDTManager().getText("Login.WelcomeSable.SaveDate").RawValue = latestLocalTime.ToLocalTime().ToString("g");
                            }
                        }
                    }
                }
                else//No local files -- get from cloud
                {
                    Debug.Log("No local data found.");
                    // With no local XML files the cloud copy is fetched without comparing times.
                    InitiateGetProgress(id.ToString());
                }
            }
            else
            {
                // A successful reply with any other message means there is nothing to restore.
                status = SaveRequestStatus.Finished;
                if(OnFinished != null)OnFinished();
            }
        }
        else
        {
            // The status stays FailedGetAttempts, which is what lets OnRetryFailedClick restart
            // the request.
            status = SaveRequestStatus.FailedGetAttempts;
            if(OnFailed != null) OnFailed();
        }
    }

    /// <summary>
    /// Starts from DateTime.MinValue and keeps the latest LastWriteTime among the *.xml files, then
    /// converts it from local time to UTC; for example, files written at 10:00 and 10:05 local time
    /// give 10:05 in UTC.
    /// </summary>
    private DateTime GetLatestLocalFilesUniversal(string dirPath)
    {
        DirectoryInfo di = new DirectoryInfo(dirPath);
        FileInfo[] allFiles = di.GetFiles("*.xml");

        DateTime saveDateTime = new DateTime();

        for(int i = 0; i < allFiles.Length; i++)
        {
            Debug.Log(string.Format("name: {2} file time: {0} vs. new time: {1}", saveDateTime.ToString(),allFiles[i].LastWriteTime.ToString(), allFiles[i].Name));

            int result = DateTime.Compare(saveDateTime,allFiles[i].LastWriteTime);
            if(result < 0)
            {
                saveDateTime = allFiles[i].LastWriteTime;
            }
        }
        saveDateTime = saveDateTime.ToUniversalTime();
        return saveDateTime;
    }

    /// <summary>
    /// The id is set on the connection here too, so a later cloud save uploads under the attempt
    /// that was downloaded.
    /// </summary>
    private void InitiateGetProgress(string assignID)
    {
        status = SaveRequestStatus.GettingProgress;
        connection.assignAssignmentID(assignID);
        connection.loadFromDataStore(assignID, OnGetProgressReply);
    }

    /// <summary>
    /// A successful reply first checks the id against file-name rules, then writes the decoded data
    /// to ServerRetreivedData_&lt;assignID&gt;.cecf in the parent directory, overwriting any
    /// earlier copy. Decompression is deferred to the next frame, and an empty payload or a
    /// rejected id ends with FailedWritingFile and OnFinished rather than OnFailed.
    /// </summary>
    private void OnGetProgressReply(cmPacket sender, cmSableAPI_v2.RetrieveDatePacketReply reply)
    {
        if (ignore) return;

        if (reply.success)
        {
            status = SaveRequestStatus.SuccessWithProgress;
            // SuccessWithProgress is announced before the write outcome, so listeners see both
            // steps.
            if (reply.data != string.Empty && !IsPlainFileNamePart(reply.assignID))
            {
                status = SaveRequestStatus.FailedWritingFile;
                Debug.LogError("get_progress reply has an invalid assignID: " + reply.assignID);
                if(OnFinished != null)OnFinished();
            }
            else if (reply.data != string.Empty)
            {
                // FromBase64String throws a FormatException on malformed input.
                byte[] decodedString = System.Convert.FromBase64String(reply.data);
                // The archive goes in the parent directory so that the delete loop in
                // DecompressSavedData does not remove it.
                string savedPath = filePath + Path.DirectorySeparatorChar+ ".." +Path.DirectorySeparatorChar + "ServerRetreivedData_" + reply.assignID + ".cecf";
                using (Stream sourceStream = File.Open(
                    savedPath,
                    FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    sourceStream.Write(decodedString, 0, decodedString.Length);
                }
                // OnFinished is raised only after the files have been replaced on the next frame.
                cuiWindowManager_Unity.get().OnNextFrameUpdate += delegate() {
                    DecompressSavedData(savedPath);
                    if (OnFinished != null)OnFinished();

                    return;
                };
            }
            else
            {
                status = SaveRequestStatus.FailedWritingFile;
                Debug.LogError("get_progress data reply has no data!");
                if(OnFinished != null)OnFinished();
            }
        }
        else
        {
            status = SaveRequestStatus.FailedGettingProgress;
            if(OnFailed != null) OnFailed();
        }
    }

    /// <summary>
    /// Rejects invalid file-name characters and both separators, so the id cannot move the file out
    /// of the parent directory; "12" passes and "../x" fails. A null id passes and concatenates as
    /// empty, which gives ServerRetreivedData_.cecf.
    /// </summary>
    private static bool IsPlainFileNamePart(string part)
    {
        if (part == null) return true;
        if (part.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return false;
        if (part.IndexOf(Path.DirectorySeparatorChar) >= 0 || part.IndexOf(Path.AltDirectorySeparatorChar) >= 0) return false;
        // Both literal slashes are checked whatever the platform's separators are.
        return part.IndexOf('\\') < 0 && part.IndexOf('/') < 0;
    }

    /// <summary>
    /// Directory.GetFiles lists only top-level files, so subdirectories are kept. Clearing them
    /// before extracting stops XML from an older attempt from mixing with the restored set.
    /// </summary>
    private void DecompressSavedData(string fileToDecompress)
    {
        foreach (string tempPath in Directory.GetFiles(filePath))
        {
            File.Delete(tempPath);
        }
        CompressionHelper.DecompressToDirectory(fileToDecompress,filePath);
        status = SaveRequestStatus.SuccessWritingFile;
    }

    /// <summary>
    /// The base implementation compresses synchronously and then calls OnFinishCompression
    /// directly, so an override has to keep that call for the upload to happen.
    /// </summary>
    protected virtual void CompressSavedData(string directoryToCompress, string saveLocation)
    {
        CompressionHelper.CompressDirectory(directoryToCompress,saveLocation);
        status = SaveRequestStatus.SuccessCompressingSavedData;
        OnFinishCompression(saveLocation);
    }

    /// <summary>
    /// Returns true once compression has run and false when there is no connection or the id is
    /// empty, "None" or contains "New". Status is set to CompressingSavedData before the id check,
    /// so on false it stays there.
    /// </summary>
    public bool InitiateCloudSave()
    {
        if (connection != null)
        {
            status = SaveRequestStatus.CompressingSavedData;
            Debug.LogError("InitiateCloudSave convert to session deserialize. assignID= " + connection.AssignmentID);
            if (connection.AssignmentID != null && connection.AssignmentID != string.Empty
                && !connection.AssignmentID.Contains("New") && connection.AssignmentID != "None")
            {
                // The last path segment names the archive: filePath ".../Saves/Book1" with id 42
                // gives ".../Saves/Book1/../Book1.CompressedSave_42.cecf", beside the directory;
                // with a trailing separator the segment is empty.
                string[] backTrackArray = filePath.Split(Path.DirectorySeparatorChar);
                var savePath = filePath + Path.DirectorySeparatorChar + ".." + Path.DirectorySeparatorChar + backTrackArray[backTrackArray.Length - 1] + ".CompressedSave_" + connection.AssignmentID + ".cecf";
                Debug.Log("savepath: " + savePath);

                CompressSavedData(filePath,savePath);
                return true;
            }
            else
            {
                Debug.LogError("Cannot CloudSave. No AssignmentID yet. Canceling upload.");
            }
        }
        else
        {
            Debug.LogError("Cannot CloudSave. Connection == null");
        }
        return false;
    }

    /// <summary>
    /// The upload is deferred to the next update and skipped entirely while a retry wait is in
    /// progress.
    /// </summary>
    protected void OnFinishCompression(string savePath)
    {
        if(retrying == false)
        {
            cuiWindowManager_Unity.get().OnUpdateOnce += delegate(){
                StreamFileToConnection(savePath);
                return;
            };
        }
    }

    /// <summary>
    /// Reads the whole archive into memory and encodes it to base64, despite the variable's name;
    /// if the file is missing it only logs, leaving status at SuccessCompressingSavedData.
    /// </summary>
    private void StreamFileToConnection(string savePath)
    {
        if(File.Exists(savePath))
        {
            byte[] toSend = File.ReadAllBytes(savePath);
            var decodedData = System.Convert.ToBase64String(toSend);
            status = SaveRequestStatus.SendingSave;
            connection.saveToDataStore(connection.AssignmentID,decodedData,OnSaveProgressReply);
        }
        else
        {
            Debug.LogError(savePath + " does not exist. Cannot StreamFileToConnection.");
        }
    }

    /// <summary>
    /// The upload outcome is reported only through status; neither OnFinished nor OnFailed is
    /// raised.
    /// </summary>
    private void OnSaveProgressReply(cmPacket sender, cmSableAPI_v2.StoreDatePacketReply reply)
    {
        if (reply.success)
        {
            status = SaveRequestStatus.SuccessSendingSave;
        }
        else
        {
            Debug.Log("saveToDataStore Sent Packet: " + sender.SendMessage);
            Debug.Log("saveToDataStore Reply Packet: " + sender.ReplyMessage);
            status = SaveRequestStatus.FailedSendingSave;
        }
    }

    #region Interface Functionality
    /// <summary>
    /// Acts only for the two download failure statuses; a click in any other status does nothing.
    /// </summary>
    public void OnRetryFailedClick(cuiButton sender)
    {
        switch(status)
        {
            case SaveRequestStatus.FailedGetAttempts :
                InitiateSaveRequest();
            break;
            case SaveRequestStatus.FailedGettingProgress :
                InitiateGetProgress(connection.AssignmentID);
            break;
        }
    }
    /// <summary>
    /// Waits five seconds of scaled game time with retrying set, then reruns InitiateCloudSave and
    /// clears ignore.
    /// </summary>
    IEnumerator RetryFailedSaveSubmission(CoroutineAgentInterface sender, object param = null)
    {
        status = SaveRequestStatus.RetrySendingSave;
        retrying = true;
        yield return new WaitForSeconds(5);
        retrying = false;
        InitiateCloudSave();
        ignore = false;
    }

    private bool ignore = false;
    /// <summary>
    /// Raises OnFinished at once; ignore is cleared only at the end of RetryFailedSaveSubmission.
    /// </summary>
    public void CancelConnections(cuiButton sender)
    {
        ignore = true;
        if(OnFinished != null) OnFinished();
    }
    #endregion
}
