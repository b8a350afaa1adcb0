// A plain stand-in for Unity's Resources: loads real files from every folder named "Resources" under Host.ResourceRoots.
// The key is the path after the last "Resources/" without the extension; text files load as TextAsset, other assets
// (missing art: any file or a ".placeholder" of that name) as a blank instance of the asked type, named after the file;
// a prefab gets what Host.PrefabBuilder adds, a sound the length of its WAV file.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_TextExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".conf" };
		static Dictionary<string, List<string>> s_Index;
		static string s_IndexedRoots;
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			// The extension is dropped and slashes are tidied, so "Layouts//a.xml" finds
			// "Layouts/a". Unity wants the path without its extension, so it would return null for
			// that path. It also doesn't accept the leading "Resources/" that the fallback below
			// strips.
			string key = Normalize(path);
			List<string> files;
			if (!Index().TryGetValue(key, out files))
			{
				int last = key.LastIndexOf("Resources/", StringComparison.OrdinalIgnoreCase);
				if (last < 0 || !Index().TryGetValue(key = key.Substring(last + "Resources/".Length), out files))
					return null;
			}
			foreach (string file in files)
			{
				Object asset = LoadFile(key, file, systemTypeInstance);
				if (asset != null)
					return asset;
			}
			return null;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string folder = Normalize(path);
			folder = folder.Length == 0 ? "" : folder + "/";
			List<Object> result = new List<Object>();
			foreach (KeyValuePair<string, List<string>> entry in Index())
			{
				if (!entry.Key.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
					continue;
				foreach (string file in entry.Value)
				{
					Object asset = LoadFile(entry.Key, file, systemTypeInstance);
					if (asset != null)
					{
						result.Add(asset);
						break;
					}
				}
			}
			return result.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			// The asset is only removed from this cache, so the next Load makes a new object while
			// this one stays usable. Unity frees the asset's data and rejects GameObjects and
			// components.
			foreach (KeyValuePair<string, Object> entry in new List<KeyValuePair<string, Object>>(s_Cache))
			{
				if ((object)entry.Value == (object)assetToUnload)
					s_Cache.Remove(entry.Key);
			}
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			List<T> result = new List<T>();
			// Only scene GameObjects and their components are gathered. Unity's version also
			// returns loaded assets such as textures, materials and prefabs.
			foreach (GameObject go in GameObject.SceneObjects())
			{
				T self = go as T;
				if (self != null)
					result.Add(self);
				foreach (Component c in go.m_Components)
				{
					T t = c as T;
					if (t != null)
						result.Add(t);
				}
			}
			return result.ToArray();
		}

		// "Layouts//a.xml" -> "Layouts/a"
		static string Normalize(string path)
		{
			string p = path.Replace('\\', '/');
			while (p.Contains("//"))
				p = p.Replace("//", "/");
			p = p.Trim('/');
			int slash = p.LastIndexOf('/');
			int dot = p.LastIndexOf('.');
			if (dot > slash)
				p = p.Substring(0, dot);
			return p;
		}

		static Dictionary<string, List<string>> Index()
		{
			string roots = string.Join("|", Host.ResourceRoots.ToArray());
			if (s_Index != null && s_IndexedRoots == roots)
				return s_Index;
			s_Index = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
			s_IndexedRoots = roots;
			foreach (string root in Host.ResourceRoots)
			{
				if (!Directory.Exists(root))
					continue;
				List<string> files = new List<string>(Directory.GetFiles(root, "*", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				foreach (string file in files)
				{
					string relative = file.Substring(root.Length).Replace('\\', '/');
					int last = relative.LastIndexOf("/Resources/", StringComparison.Ordinal);
					string ext = Path.GetExtension(file).ToLowerInvariant();
					if (last < 0 || ext == ".cs" || ext == ".meta")
						continue;
					string key = Normalize(relative.Substring(last + "/Resources/".Length));
					List<string> list;
					if (!s_Index.TryGetValue(key, out list))
					{
						list = new List<string>();
						s_Index[key] = list;
					}
					list.Add(file);
				}
			}
			return s_Index;
		}

		// The type of asset a file gives for the asked type, or null.
		static Type AssetType(string file, Type asked)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			bool text = Array.IndexOf(s_TextExtensions, ext) >= 0;
			if (text && asked.IsAssignableFrom(typeof(TextAsset)))
				return typeof(TextAsset);
			if (asked == typeof(Texture))
				return typeof(Texture2D);
			if (asked != typeof(Object))
				return asked == typeof(TextAsset) || typeof(Component).IsAssignableFrom(asked) ? null : asked;
			switch (ext)
			{
				case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": case ".gif": case ".bmp": return typeof(Texture2D);
				case ".mat": return typeof(Material);
				case ".ttf": case ".otf": return typeof(Font);
				case ".wav": case ".mp3": case ".ogg": return typeof(AudioClip);
				case ".prefab": return typeof(GameObject);
				case ".shader": return typeof(Shader);
				case ".placeholder": return typeof(Object).Assembly.GetType("UnityEngine." + File.ReadAllText(file).Trim(), false);
			}
			return null;
		}

		static Object LoadFile(string key, string file, Type asked)
		{
			Type type = AssetType(file, asked);
			if (type == null)
				return null;
			string cacheKey = file + "|" + type.FullName;
			Object asset;
			if (s_Cache.TryGetValue(cacheKey, out asset) && asset != null)
				return asset;
			string name = Path.GetFileNameWithoutExtension(file);
			if (type == typeof(TextAsset))
				asset = new TextAsset(File.ReadAllText(file));
			else if (type == typeof(GameObject))
			{
				asset = GameObject.CreateAsset(name);
				if (Host.PrefabBuilder != null)
					Host.PrefabBuilder(key, (GameObject)asset);
			}
			else if (type == typeof(AudioClip))
				asset = AudioClip.FromFile(file);
			else if (type == typeof(Material))
				asset = new Material(new Shader()); // a material asset always has a shader in Unity
			else if (type == typeof(Texture2D))
				asset = new Texture2D(1, 1);
			else
				asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			s_Cache[cacheKey] = asset;
			return asset;
		}

		internal static void Reset()
		{
			s_Cache.Clear();
			s_Index = null;
		}
	}
}
