/*
 * Serializable project settings made up of a name and the Unity platforms it targets. The
 * platforms are written as a "Platforms" array of "Platform" elements.
 */
using Castle;
using CyleTia;
using Castle.Logger;
using UnityEngine;
using System.Xml.Serialization;
using Castle.Serialization;

namespace CyleTia.Configuration 
{
	[XmlType("CyleTia.Configuration.ProjectConfiguration")]
	public class ProjectConfiguration : iSerializable
	{
		/// <summary>
		/// Readonly, so XmlSerializer skips it. Only the constructors set it.
		/// </summary>
		public readonly string Name;
		
		[XmlArray("Platforms"), XmlArrayItem("Platform")]
		public RuntimePlatform[] Platforms = new RuntimePlatform[]{};
		
		public ProjectConfiguration ()
		{
			Name = "ProjectConfiguration";
		}
		
		public ProjectConfiguration(string name)
		{
			Name = name;
		}
	}
}
