/*
 * Runs the compression of a saved directory on a background thread. The constructor starts a
 * below-normal-priority thread that checks a flag every 500 ms. CompressSavedData stores the
 * source directory and the destination path, then raises that flag. The thread then compresses,
 * sets the status, calls OnFinishCompression and clears the flag. The two path fields and the flag
 * are the state that the caller's thread and the worker thread share.
 */
using System;
using System.Threading;
using Castle;
using UnityEngine;
/// <summary>
/// SaveRequestManager_Threaded is the one that is working multi-threaded, and one that compresses the xmls.
/// </summary>
public class SaveRequestManager_Threaded : SaveRequestManager 
{
    protected Thread thread;
    private bool compress = false;
    private DateTime startTime;
    public SaveRequestManager_Threaded(cmWebConnection_SableAPI_v2 connection,string filePath) : base(connection, filePath)
    {
        thread = new Thread(loop);
        thread.Name = "SaveCompression";
        thread.Priority = ThreadPriority.BelowNormal;
        // As a background thread it does not keep the process alive when the application exits,
        // even though the loop never ends.
        thread.IsBackground = true;
        thread.Start();
    }

    void loop(object param)
    {
        while (true)
        {
            if(compress)
            {
                ThreadCompressSavedData();
            }
            else
            {
                // While idle, the loop checks the flag about twice a second, so a request can wait
                // up to roughly half a second before compression begins.
                Thread.Sleep(500);
            }
    	}
    }

    private string directoryToCompress = string.Empty;
    private string saveLocation = string.Empty;

    protected override void CompressSavedData(string directoryToCompress, string saveLocation)
    {
        Debug.Log("CompressSavedData Thread");
        // The paths are stored before the flag is raised, because the loop reads both fields as
        // soon as it sees compress set.
        this.directoryToCompress = directoryToCompress;
        this.saveLocation = saveLocation;
        compress = true;
    }

    private void ThreadCompressSavedData()
    {
        startTime = DateTime.Now;
        CompressionHelper.CompressDirectory(directoryToCompress,saveLocation);
        Debug.Log(String.Format("Cloud Save Compression took {0} seconds.",DateTime.Now.Subtract(startTime).TotalSeconds));
        status = SaveRequestStatus.SuccessCompressingSavedData;
        OnFinishCompression(saveLocation);
        // The flag is cleared only after the finish callback has run, so the loop goes back to
        // polling afterwards.
        compress = false;
    }
}
