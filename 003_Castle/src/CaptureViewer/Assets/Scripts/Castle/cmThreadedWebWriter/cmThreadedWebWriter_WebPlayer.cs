/*
 * Implements the writer interface as a Unity component with no thread. addEvent sends each event
 * at once through connect.sendURL and appends the connection's Database as a db parameter.
 * startThread and stopThread do nothing, and liveness is the connection's authentication result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Castle;


public class cmThreadedWebWriter_WebPlayer : MonoBehaviour, cmThreadedWebWriterInterface
{
    protected bool alive;
    protected cmWebConnectionInterface connect;
    protected string url = string.Empty;
    protected string urlParams = string.Empty;

    public static cmThreadedWebWriter_WebPlayer makeThreadedWebWriter(cmWebConnectionInterface connect, string url, string urlParams = "")
    {
        Debug.Log("cmThreadedWebWriter_WebPlayer.constructor");
        // A scene object with this name is reused, otherwise one is taken from cauGameObjectPool;
        // each call adds another component to it.
        GameObject obj = GameObject.Find("cmThreadedWebWriter_WebPlayer");
        if (GameObject.Find("cmThreadedWebWriter_WebPlayer") == null)
        {
            obj = cauGameObjectPool.Withdraw("cmThreadedWebWriter_WebPlayer");            
        }

        cmThreadedWebWriter_WebPlayer n = obj.AddComponent<cmThreadedWebWriter_WebPlayer>();
        n.url = url;
        n.urlParams = urlParams;
        n.connect = connect;
        return n;
    }

    public void startThread()
    {
    }

    public void stopThread()
    {

    }

    public bool isAlive()
    {
        return connect.AuthenticationSuccess;
    }

    public void addEvent(string ev)
    {
        string st;
        string res;
        // For example, urlParams "a=1", event "b=2" and Database "x" give "a=1&b=2&db=x".
        connect.sendURL(url, urlParams + "&" + ev +"&db="+connect.Database, out st, out res);
    }

    protected IEnumerator sendEvent(string url, string param)
    {
        string response, status;
        yield return connect.sendURL(url, param, out response, out status);
    }
}
