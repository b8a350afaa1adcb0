using System.Collections.Generic;

namespace CyleTia
{
    /**
     * Controls and manages an instance of a project. Helps with switching 
     * between different projects and saving them.
     **/
    public class EditorProjectController
    {
        public delegate void ProjectControllerDelegate(Project project);
        public static event ProjectControllerDelegate CurrentProjectUpdate;

        private static Project currentProject = null;

        public static string getProjectXMLPath()
        {
            return "ProjectSettings/project.xml";
        }

        /// <summary>
        /// Gets the current loaded running project from project xml file in resources.
        /// </summary>
        public static Project CurrentProject
        {
            get
            {
                if (currentProject == null)
                {
                    if (!UnityEngine.Application.isPlaying)
                    {
#if UNITY_STANDALONE_WIN
                        List<string> projectXMLs = CyleTia.Configuration.Resources.search(UnityEngine.Application.dataPath, "project.xml");
                        currentProject = Castle.Utilities.cauSerializer.deserializeFromFile<Project>(projectXMLs[0]);
                        if (currentProject != null)
                            currentProject.PathToXML = projectXMLs[0];

                        if(CurrentProjectUpdate != null)
                          CurrentProjectUpdate(currentProject);
#endif
                    }
                    else
                    {
                        currentProject = Castle.Utilities.cauSerializer.deserializeFromResources<Project>("Project/Resources/ProjectSettings/project.xml");
                        if (currentProject != null)
                            currentProject.PathToXML = ("Project/Resources/ProjectSettings/project.xml");
                    }
                }

                return currentProject;
            }
        }
    }
}
