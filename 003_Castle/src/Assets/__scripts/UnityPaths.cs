using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using Castle.Utilities;

/// <summary>
/// Simple utility functions and tools for working with unity paths
/// </summary>
namespace Castle.Utilities
{
    public class UnityPaths
    {
        public UnityPaths()
        {
        }

        public static List<string> searchUnityProject(string pattern)
        {
            return search(Application.dataPath,pattern);
        }
        public static List<string> search(string dir,string pattern)
        {
            List<string> results = new List<string>();
            results.AddRange(Directory.GetFiles(dir, pattern));
            foreach (string subdir in Directory.GetDirectories(dir))
            {
                results.AddRange(search(subdir, pattern));
            }
            return results;
        }
        public static string Join(params string[] paths)
        {
            return string.Join("/", paths);
        }
        public static string getResourcePathFrom(string fullPath)
        {
            if (fullPath.Contains("Resources"))
            {
                string current_fName = Path.GetFileNameWithoutExtension(fullPath);

                fullPath = Path.GetDirectoryName(fullPath);
                string last_fullpath = fullPath;
                while(fullPath != string.Empty)
                {
                    fullPath = Path.GetDirectoryName(fullPath) ?? string.Empty; // null above the root of an absolute path
                    string root = last_fullpath.Substring(fullPath.Length);

                    if (root[0] == '/' || root[0]=='\\')
                        root = root.Substring(1);
                    if(root=="Resources" || root == "Resources")
                    {
                        return current_fName;
                    }
                    current_fName = root + "/" + current_fName;
                    last_fullpath = fullPath;
                }
                return current_fName;
            }
            else
            {
                if(fullPath != string.Empty)
                {
                    if(Path.GetDirectoryName(fullPath)==string.Empty)
                    {
                        return Path.GetFileNameWithoutExtension(fullPath);
                    }
                    return Path.GetDirectoryName(fullPath) + "/" + Path.GetFileNameWithoutExtension(fullPath);
                }
                return fullPath;
            }
        }
        public static bool isResourcePath(string resourcePath)
        {
            return caResourcePool.withdraw(getResourcePathFrom(resourcePath), (Type)null) != null;
        }
        public static string makeFullPathFromResource(string resourcePath)
        {
            return resourcePath;
        }

        public static void OpenInMac(string path)
        {
            bool openInsidesOfFolder = false;

            // try mac
            string macPath = path.Replace("\\", "/"); // mac finder doesn't like backward slashes

            if (Directory.Exists(macPath)) // if path requested is a folder, automatically open insides of that folder
            {
                openInsidesOfFolder = true;
            }

            if (!macPath.StartsWith("\""))
            {
                macPath = "\"" + macPath;
            }

            if (!macPath.EndsWith("\""))
            {
                macPath = macPath + "\"";
            }

            string arguments = (openInsidesOfFolder ? "" : "-R ") + macPath;

            try
            {
                Process.Start("open", arguments);
            }
            catch (Win32Exception e)
            {
                // tried to open mac finder in windows
                // just silently skip error
                // we currently have no platform define for the current OS we are in, so we resort to this
                e.HelpLink = "";
            }
        }

        public static void OpenInWin(string path)
        {
            bool openInsidesOfFolder = false;

            // try windows
            string folder = path.Replace("/", "\\");

            if (Directory.Exists(folder)) // if path requested is a folder, automatically open insides of that folder
            {
                openInsidesOfFolder = true;
            }

            try
            {
                Process.Start("explorer.exe", (openInsidesOfFolder ? "/root," : "/select,") + folder);
            }
            catch (Win32Exception e)
            {
                // tried to open win explorer in mac
                // just silently skip handling this exception
                e.HelpLink = "";
            }
        }

        public static void Open(string path)
        {
        }
    }
}
