/*
 * Loads and saves a Project as XML. ResourceProject lazily reads the bundled project.xml template
 * and caches it. loadProject reads a directory's project.xml when present. Otherwise it builds a
 * project from that template and points its guide and case modules at whichever known model files
 * the directory holds. saveProject writes each module marked for serialization into a directory,
 * then writes project.xml there.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Castle.Utilities;
using UnityEngine;
using Castle.Generics;

namespace CyleTia
{
	/**
	 * Controls and manages an instance of a project. Helps with switching 
	 * between different projects and saving them.
	 **/
	public class ProjectController
	{
        /// <summary>
        /// Cache for the bundled template; a null result from deserialization is not cached, so the
        /// next access tries the load again.
        /// </summary>
        private static Project resourceProject = null;
        public static Project ResourceProject
        {
            get
            {
                if (resourceProject == null)
                {
                    resourceProject = cauSerializer.deserializeFromResources<Project>("Project/Resources/ProjectSettings/project.xml");
                    if (resourceProject != null)
                        resourceProject.PathToXML = ("Project/Resources/ProjectSettings/project.xml");
                }

                return resourceProject;
            }
        }
        
		public static Project loadProject(string directory)
		{
			string projectXMLPath = UnityPaths.Join( directory, "project.xml" );
            UnityEngine.Debug.LogWarning("loadProject: " + projectXMLPath);
            Project project = null;
			if ( File.Exists(projectXMLPath) )
			{
				project = cauSerializer.deserializeFromFile<Project>( projectXMLPath );
				// Each module's DirectoryPath is overwritten with the directory passed in,
				// whatever the file stored, so every module points at the folder it was loaded
				// from.
				project.PathToXML = projectXMLPath;
				for(int i=0; i < project.Module.Count; i++)
				{
					project.Module[i].DirectoryPath = directory;
				}
			}
			else
			{
				// Fallback for a folder without project.xml: the modules come from the template
				// and are retargeted by file name below.
				project = new Project( ProjectController.ResourceProject );
				project.version = "Unknown";

				string[] xmlfiles = Directory.GetFiles(directory, "*.xml");
				// Only guide.xml, guide_v2.xml, case.xml and case_v2.xml are acted on; other XML
				// files are skipped. Directory.GetFiles gives no guaranteed order, so if two
				// versions of one kind are present, the later one listed sets the module's file
				// and type.
				for (int x = 0; x < xmlfiles.Length; x++)
				{
					
					string filename = Path.GetFileName (xmlfiles[x]);
					if (filename == "guide.xml") {
						// Lookup tries GuideModule, then v2, then v3, so any guide module in the
						// template is reused; its Type is then rewritten to match the file.
						// Example: a template holding only a GuideModule_v3 and a folder with
						// guide.xml yields that module with PathToModelXML guide.xml and Type
						// GuideModule.
						Module module = project.getModuleByType(Module.ModuleType.GuideModule);
                        if (module == null)
                            module = project.getModuleByType(Module.ModuleType.GuideModule_v2);
                        if (module == null)
                            module = project.getModuleByType(Module.ModuleType.GuideModule_v3);
                        module.DirectoryPath = directory;
						module.PathToModelXML = filename;
                        module.Type = Module.ModuleType.GuideModule;
					}
					else if (filename == "guide_v2.xml") {
                        UnityEngine.Debug.Log("found guide_v2");
						Module module = project.getModuleByType(Module.ModuleType.GuideModule);
                        if (module == null)
                            module = project.getModuleByType(Module.ModuleType.GuideModule_v2);
                        if (module == null)
                            module = project.getModuleByType(Module.ModuleType.GuideModule_v3);
						module.DirectoryPath = directory;
						module.PathToModelXML = filename;
                        module.Type = Module.ModuleType.GuideModule_v2;
					}
					else if (filename == "case.xml") {
                        UnityEngine.Debug.Log("found case");
						Module module = project.getModuleByType(Module.ModuleType.CaseModule);
                        if (module == null)
                            module = project.getModuleByType(Module.ModuleType.CaseModule_v2);
                        if (module == null)
                            module = project.getModuleByType(Module.ModuleType.CaseModule_v3);
						module.DirectoryPath = directory;
						module.PathToModelXML = filename;
                        module.Type = Module.ModuleType.CaseModule;
					}
					else if (filename == "case_v2.xml") {
                        UnityEngine.Debug.Log("found case_v2");
						Module module = project.getModuleByType(Module.ModuleType.CaseModule);
                        if (module == null)
                            module = project.getModuleByType(Module.ModuleType.CaseModule_v2);
                        if (module == null)
                            module = project.getModuleByType(Module.ModuleType.CaseModule_v3);
						module.DirectoryPath = directory;
						module.PathToModelXML = filename;
                        module.Type = Module.ModuleType.CaseModule_v2;
					}
				}
			}
            return project;
		}
		
		public static void saveProject(Project project, string directory)
		{
            if (project != null) {
                for (int x = 0; x < project.Module.Count; x++)
                {
                    Module module = project.Module[x];
                    // Modules without SerializeOnSave keep their old DirectoryPath and are not
                    // written.
                    if (module.SerializeOnSave)
                    {
                        UnityEngine.Debug.LogWarning("saveProject: " + module.Name);
                        module.DirectoryPath = directory;
                        Directory.CreateDirectory(Path.GetDirectoryName(UnityPaths.Join(directory, module.PathToModelXML))); // the model path may name folders under the user's folder
                        module.serializeModel();
                    }
                }

                // project.xml is written after the modules, so it is serialized with the saved
                // modules' DirectoryPath already set to this directory.
                cauSerializer.serializeToFile<Project>(project, UnityPaths.Join(directory, "project.xml"), (List<Type>)null, true, false);
            }
		}
	}
}
