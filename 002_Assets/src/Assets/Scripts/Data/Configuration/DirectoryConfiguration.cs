using System.Xml.Serialization;
using Castle;

namespace CyleTia.Configuration
{
	/// <summary>
	/// Where a project (or a module) lives on disk: the directory that holds it.
	/// </summary>
	public class DirectoryConfiguration
	{
		/// <summary>
		/// Path to the directory that holds the project.
		/// </summary>
		public string ProjectPath = string.Empty;

		public DirectoryConfiguration()
		{
		}

		public DirectoryConfiguration(string projectPath)
		{
			ProjectPath = projectPath;
		}
	}
}
