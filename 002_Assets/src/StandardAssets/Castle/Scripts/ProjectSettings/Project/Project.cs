using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using Castle;
using Castle.Serialization;
using Castle.Serialization.Serializable;
using Castle.Utilities;
using CyleTia.Configuration;

namespace CyleTia
{
    /// <summary>
    /// Holds the settings of a project: its modules, track groups, descriptions and configuration files.
    /// </summary>
    [Serializable]
    public class Project :
		iSerializable
    {
        /// <summary>
        /// Directory configuration of this project
        /// </summary>
        public DirectoryConfiguration DirectoryConfig;
        /// <summary>
        /// The modules that are active in this project
        /// </summary>
        public List<Module> Module = new List<Module>();
		
		/// <summary>
		/// Track groups default states, to be overwritten in SaveManager
		/// </summary>
		public List<TrackGroup> TrackGroups = new List<TrackGroup>();
        #region Read Only properties
        /// <summary>
        /// This stores all of the Track names. Clears list before adding tracks.
        /// </summary>
        /// <returns>A list of Track objects</returns>
        public List<Track> GetTracks()
        {
            tracks.Clear();
            for (int i = 0; i < Module.Count; i++)
            {
                if (Module[i] is iTrackable)
                {
                    tracks.AddRange(((iTrackable)Module[i]).Tracks);
                }
            }
            return tracks;
        }
        /// <summary>
        /// private list onlt used for GetTracks()
        /// </summary>
        List<Track> tracks = new List<Track>();
        #endregion
		/// <summary>
		/// Name of the game, used to save and read back project settings.
		/// </summary>
        public string sable_game_name = string.Empty;
        /// <summary>
        /// Used to save and read back project settings.
        /// </summary>
        public string app_key = string.Empty;
        /// <summary>
        /// Version of the project.
        /// </summary>
        public string version = string.Empty;
        /// <summary>
        /// Used by the login system in the cloud.
        /// Lets people know what they are signing up for and whose product it is.
        /// </summary>
        public string login_applicationName = string.Empty;
        /// <summary>
        /// Used by the login system in the cloud.
        /// Lets people know what they are signing up for.
        /// </summary>
        public string login_description = string.Empty;
        /// <summary>
        /// Link in the login system that takes a person to a role description page.
        /// </summary>
        public string menubar_caserole = string.Empty;
     	
        public ProjectConfiguration[] Configs = new ProjectConfiguration[]{
			new GuideViewConfiguration(
			    "BookEditor/Resources/Layouts/GuideView/Default/SimpleGuideView.xml",
		        "BookEditor/Resources/Layouts/GuideView/Default/SimpleGuideView_16x9.xml",
				"BookEditor/Resources/Layouts/GuideView/Default/SimpleGuideView_11x10.xml",
				"BookEditor/Resources/Layouts/GuideView/Default/SimpleGuideViewFullScreen.xml"
			    )
			};
		public string[] TableWidget_ColorSchemes = new string[]{"BookEditor/Resources/Configs/ColorScheme.xml"};
        public string[] TableWidget_CellStyles = new string[]{"Resources/CaseStudyResources/Layouts/Components/Instances/Tables/TiledCell.xml"};
        public string[] TableWidget_ColumnHeaderStyle = new string[]{"Resources/CaseStudyResources/Layouts/Components/Instances/Tables/TiledCellColumnHeader.xml"};
        public string[] TableWidget_RowHeaderStyle = new string[]{"Resources/CaseStudyResources/Layouts/Components/Instances/Tables/TiledCellRowHeader.xml"};

        public class CompatibilityControl
        {
            public string Version;
            public List<string> CompatibleWith = new List<string>();
        }
        public List<CompatibilityControl> CompatibilityList = new List<CompatibilityControl>();
        /// <summary>
        /// Constructor for project. Takes in the path to where the project is saved.
        /// When initiated it is necessary to pass a Project path to the project. 
        /// </summary>
        /// <param name="projectPath">Path to directory that sits above your Assets folder. For example:
        /// "/Users/MyName/Documents/Unity Projects/ProjectName"
        /// </param>
        public Project(string projectPath)
        {
            DirectoryConfig = new DirectoryConfiguration(projectPath);
            PathToProject = projectPath;
        }
        /// <summary>
        /// Creates a new Project and copies all data from copyThis object to the new project.
        /// </summary>
        /// <param name="copyThis">The Project to copy and create a new one from.</param>
        public Project(Project copyThis)
        {
            DirectoryConfig = new DirectoryConfiguration(copyThis.PathToProject);
            PathToProject = copyThis.PathToProject;
            PathToXML = copyThis.PathToXML;
            Module = new List<Module>(copyThis.Module);
            TrackGroups = new List<TrackGroup>(copyThis.TrackGroups);
            sable_game_name = copyThis.sable_game_name;
            app_key = copyThis.app_key;
            version = copyThis.version;
            login_applicationName = copyThis.login_applicationName;
            login_description = copyThis.login_description;
            menubar_caserole = copyThis.menubar_caserole;
            Configs = copyThis.Configs.Clone() as ProjectConfiguration[];
            TableWidget_ColorSchemes = copyThis.TableWidget_ColorSchemes.Clone() as string[];
            TableWidget_CellStyles = copyThis.TableWidget_CellStyles.Clone() as string[];
            TableWidget_ColumnHeaderStyle = copyThis.TableWidget_ColumnHeaderStyle.Clone() as string[];
            TableWidget_RowHeaderStyle = copyThis.TableWidget_RowHeaderStyle.Clone() as string[];
            CompatibilityList = new List<CompatibilityControl>(copyThis.CompatibilityList);
        }
        /// <summary>
        /// Epmty project constructor for de-serialization
        /// </summary>
        public Project()
        {
        }
        /// <summary>
        /// Platform that this project is currently running on or is publishing to.
        /// </summary>
        public static UnityEngine.RuntimePlatform RuntimePlatform
        {
            get
            {
                return UnityEngine.Application.platform;
            }
        }
        /// <summary>
        /// Path to the directory that holds the project.
        /// </summary>
        [XmlIgnore]
        public string PathToProject
        {
            get { return pathToProject; }
            set
            {
                UnityEngine.Debug.LogWarning("Set Path to project: " + value);
                pathToProject = value;
                pathToXML = UnityPaths.Join(PathToProject, "Resources", "ProjectSettings", "project.xml");
            }
        }
        private string pathToProject;
        private string pathToXML;
        /// <summary>
        /// Used to locate module project files, etc
        /// </summary>
        [XmlIgnore]
        public string PathToXML
        {
            get
            {
                return pathToXML;
            }
            set
            {
                pathToXML = value;
                pathToProject = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(pathToXML)));
            }
        }
        /// <summary>
        /// Returns the name of the first CaseModule in the Modules list. If no CaseModule exists, it returns the name of the first module in the list.
        /// Returns null if there are no modules to reference.
        /// </summary>
        public string GetProjectName()
        {
            foreach(Module module in this.Module)
            {
                if (module.Type == CyleTia.Module.ModuleType.CaseModule)
                {
                    return module.Name;
                }
            }
            if (Module.Count >0)
            {
                return Module[0].Name;
            }
            return null;
        }
        /// <summary>
        /// Get a module by a specific name.
        /// </summary>
        public Module getModuleByName(string name)
        {
            for(int i = 0; i < Module.Count; i++)
            {
                if(Module[i].Name == name)
                {
                    return Module[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Get a module by the type. The first one found will be returned if there are multiple.
        /// </summary>
        public Module getModuleByType(Module.ModuleType type)
        {
            for(int i = 0; i < Module.Count; i++)
            {
                if (Module[i].Type == type)
                {
                    return Module[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Access the configuration files.
        /// </summary>
        [XmlIgnore]
        public IList<ProjectConfiguration> ConfigList
        {
            get
            {
                return new List<ProjectConfiguration>(Configs);
            }
        }
        /// <summary>
        /// Get's configuration for a specific object type.     
        /// </summary>
        /// <typeparam name="T">Must be subclass of ProjectConfiguration</typeparam>
        /// <returns></returns>
        public T getConfig<T>()
            where  T : ProjectConfiguration
        {
            List<ProjectConfiguration> list = new List<ProjectConfiguration>(Configs);
            T t = (T)list.Find(delegate(ProjectConfiguration config) {
                return config is T;
            });
            return t;
        }
        /// <summary>
        /// Returns a list of Configs of the specified type.
        /// </summary>
        /// <typeparam name="T">Must be a subclass of ProjectionConfiguration</typeparam>
        /// <returns></returns>
        public List<T> getConfigs<T>()
            where T : ProjectConfiguration
        {
            List<ProjectConfiguration> list = new List<ProjectConfiguration>(Configs);
            List<T> ret = list.FindAll(delegate(ProjectConfiguration x)
            {
                return x is T;
            }).ConvertAll<T>(delegate(ProjectConfiguration x)
            {
                return (T)x;
            });
            return ret;
        }
        public void appendConfig(ProjectConfiguration config)
        {
            ProjectConfiguration[] newConfig = new ProjectConfiguration[this.Configs.Length + 1];
            this.Configs.CopyTo(newConfig, 0);
            newConfig[Configs.Length] = config;
            Configs = newConfig;
        }
    }
}
