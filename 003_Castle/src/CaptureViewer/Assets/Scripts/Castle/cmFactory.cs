/*
 * Finds a configuration file and turns it into a web connection. tryFindConfiguration asks four
 * location helpers for candidate paths, takes the first file that exists and passes it to
 * cmConfiguration.Read. make then switches on the configuration's server type to build the
 * matching connection, and unmake maps a SABLE connection back to a configuration. The location
 * helpers choose paths from Unity's SystemInfo.operatingSystem text and, on Windows, the OS major
 * version. Where no rule applies they return an empty string, which the search never matches.
 */
using UnityEngine;
using System.IO;

namespace Castle
{
    public class cmFactory
    {
        public static bool tryFindConfiguration(string applicationName, out cmConfiguration config)
        {
            config = null;

            // The order sets priority: the build's data folder wins over the per-user persistent
            // folder, which wins over the system-wide folder, which wins over the per-application
            // system folder. The first file that exists is used.
            string configpath = searchPaths(new string[]{ 
                getAppDataLocation(), // Mac/PC - application data location
                getLocalAppDataLocation(), // Mac/PC - local users application data location
                getSystemDataLocation(), // system-wide LORRETOR folder
                getSystemAppDataLocation(applicationName) // system-wide LORRETOR folder for this application
            }); 

            // searchPaths returns string.Empty when no candidate exists, so this test means a file
            // was found.
            if (configpath != string.Empty)
            {
                Debug.Log("cmFactory.tryFindConfiguration - found at " + configpath);
                if (File.Exists(configpath))
                {
                    // Whether config ends up non-null depends on Read, so finding a file does not
                    // by itself make this method return true.
                    cmConfiguration.Read(configpath, out config);
                }
            }
            else
            {
                Debug.Log("cmFactory.tryFindConfiguration - no server.conf found in: " +
                    "\n" + getAppDataLocation() + 
                    "\n" + getLocalAppDataLocation() +
                    "\n" + getSystemDataLocation() +
                    "\n" + getSystemAppDataLocation(applicationName)
                    );
            }

            return config != null;
        }

        public static cmWebConnectionInterface make(string applicationName, string applicationKey, cmConfiguration config, string appVersion = null)
        {
            cmWebConnectionInterface conn = null;
            // A null config throws here. An unrecognised server type leaves conn null, so callers
            // must check the result.
            switch (config.Server)
            {
                case cmConfiguration.ServerType.RESEARCH:
                    conn = cmWebConnection_ResearchAPI.makeWebConnection(config.ServerURL, applicationName, "castle");
                    // RESEARCH and SABLE connections get the proxy set after construction, while
                    // the v1 and v2 connections are given the whole configuration.
                    conn.ProxyServer = config.ProxyURL;
                    break;
                case cmConfiguration.ServerType.SABLE:
                    conn = cmWebConnection_SableAPI.makeWebConnection(config.AuthenticationURL, config.AssignmentURL, config.MetricURL, config.ForgotPasswordURL, applicationName);
                    conn.ProxyServer = config.ProxyURL;
                    break;
                case cmConfiguration.ServerType.SABLEv1:
                    conn = new cmWebConnection_SableAPI_v1(config,applicationName);
                    break;
                case cmConfiguration.ServerType.SABLEv2:
                    conn = new cmWebConnection_SableAPI_v2(config, applicationName, applicationKey, appVersion);
                    break;
                default:
                    conn = null;
                    break;
            }
            return conn;
        }

        public static cmConfiguration unmake(cmWebConnectionInterface web)
        {
            cmConfiguration conf = new cmConfiguration();
            // Only SABLE connections are mapped back; any other connection yields a new
            // cmConfiguration with its default values.
            if (web is cmWebConnection_SableAPI)
            {
                cmWebConnection_SableAPI c = (cmWebConnection_SableAPI)web;
                conf.Server = cmConfiguration.ServerType.SABLE;
                conf.AuthenticationURL = c.AuthURL;
                conf.AssignmentURL = c.AssignmentURL;
                conf.MetricURL = c.MetricURL;
                conf.ProxyURL = c.ProxyServer;
            }
            return conf;
        }

        private static string searchPaths(string[] list)
        {
            foreach (string test in list)
            {
                // File.Exists returns false for an empty string, so the empty paths produced on
                // Linux or unmatched systems are skipped without error.
                if (File.Exists(test))
                {
                    return test;
                }
            }
            return string.Empty;
        }

        public static string getSystemAppDataLocation(string applicationName)
        {
            string path = string.Empty;
            // The OS is detected by substring, so any description containing "Mac" takes this
            // branch before Windows is checked.
            if (SystemInfo.operatingSystem.Contains("Mac"))
            {
                path = Path.Combine(Path.Combine("/Library/Application Support/LORRETOR", applicationName), cmConfiguration.CONF_NAME);
            }
            else if (SystemInfo.operatingSystem.Contains("Windows"))
            {
                // Major version 5 selects the Documents and Settings layout and anything above 5
                // the Program Data layout; a version below 5 leaves the path empty.
                if (System.Environment.OSVersion.Version.Major == 5)
                {
                    path = "%SystemDrive%\\Documents and Settings\\LORRETOR\\" + applicationName + "\\" + cmConfiguration.CONF_NAME;
                }
                else if (System.Environment.OSVersion.Version.Major > 5)
                {
                    path = "%SystemDrive%\\Program Data\\LORRETOR\\" + applicationName + "\\" + cmConfiguration.CONF_NAME;
                }
            }
            else if (SystemInfo.operatingSystem.Contains("Linux"))
            { }
            // Expands %SystemDrive%: with SystemDrive set to C:, the newer Windows path starts
            // with C:\Program Data\LORRETOR\ followed by the application name.
            return System.Environment.ExpandEnvironmentVariables(path);  
        }

        public static string getSystemDataLocation()
        {
            string path = string.Empty;
            if (SystemInfo.operatingSystem.Contains("Mac"))
            {
                path = Path.Combine("/Library/Application Support/LORRETOR", cmConfiguration.CONF_NAME);
            }
            else if (SystemInfo.operatingSystem.Contains("Windows"))
            {  
                if (System.Environment.OSVersion.Version.Major == 5)
                {
                    path = "%SystemDrive%\\Documents and Settings\\LORRETOR\\" + cmConfiguration.CONF_NAME;
                }
                else if (System.Environment.OSVersion.Version.Major > 5)
                {
                    path = "%SystemDrive%\\Documents and Settings\\LORRETOR\\" + cmConfiguration.CONF_NAME;
                }
            }
            else if (SystemInfo.operatingSystem.Contains("Linux"))
            {
            }
            return System.Environment.ExpandEnvironmentVariables(path);
        }

        public static string getAppDataLocation()
        {
            // Application.dataPath is the build's own data folder, so a file shipped with the
            // build is found before any other location.
            return Path.Combine(Application.dataPath, cmConfiguration.CONF_NAME);
        }

        public static string getLocalAppDataLocation()
        {
            // Each branch that assigns a path uses Application.persistentDataPath. Linux,
            // unmatched systems and Windows below major version 5 get an empty string.
            string path = string.Empty;
            if (SystemInfo.operatingSystem.Contains("Mac"))
            {
                path = Path.Combine(Application.persistentDataPath, cmConfiguration.CONF_NAME);
            }
            else if (SystemInfo.operatingSystem.Contains("Windows"))
            {
                if (System.Environment.OSVersion.Version.Major == 5)
                {
                    path = Path.Combine(Application.persistentDataPath, cmConfiguration.CONF_NAME);
                }
                else if (System.Environment.OSVersion.Version.Major > 5)
                {
                    path = Path.Combine(Application.persistentDataPath, cmConfiguration.CONF_NAME);
                }
            }
            else if (SystemInfo.operatingSystem.Contains("Linux"))
            {
            }

            // Unlike the system-wide helpers, this path is returned without environment-variable
            // expansion.
            return path;
        }
    }
}
