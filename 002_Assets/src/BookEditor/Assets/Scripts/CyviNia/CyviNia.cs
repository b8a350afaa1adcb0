/*
 * Runs a Unity player from first frame to quit. Update counts loadStep down from 30, one step per
 * frame, and certain values trigger setup: the view and splash screen, then sims, the connection
 * and login, the menu bar and quit controller, and finally login or a direct new start. From there
 * controller callbacks drive the flow: login, cloud save, a choice to continue or start new,
 * optional course-section and track selection, and module deserialization. Module controllers are
 * then built and opened according to RunType. Handlers communicate through shared fields:
 * connection, session, project, the module models and the static save path that every save writes
 * under.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Diagnostics;
using Castle;
using Castle.Utilities;
using static Castle.Defines;
using Castle.Units;
using System.IO;
using CyleTia.Guide;
using CyleTia.References;
using CyleTia.Sim;
using CyleTia.Case;
using CyleTia.MenuBar;
using CyleTia.Configuration;
using System;



namespace CyleTia
{
    /// <summary>
    /// Unity calls Start, Update, OnApplicationPause and OnApplicationQuit. Every other method here
    /// runs from those calls or from controller, view and menu events wired inside this class.
    /// </summary>
    public class CyviNia : MonoBehaviour
    {
        /// <summary>
        /// listenForAnchor tests picked link text against this prefix and HttpsURL_Prefix to decide
        /// whether to hand the text to the system browser.
        /// </summary>
        public const string HttpURL_Prefix = "http://";
        public const string HttpsURL_Prefix = "https://";
        public const string glossaryPrefix = "glossary://";
        /// <summary>
        /// Passed to both PeriodicTableController constructors in InitalizeModuleControllers.
        /// </summary>
        public const string periodicTablePrefix = "periodicTable://";
        /// <summary>
        /// Selects which controllers InitalizeModuleControllers builds and which one
        /// OpenModuleControllers shows. The case model is deserialized only when this is
        /// CaseModule, so casestudy stays null for every other run type.
        /// </summary>
        public Module.PlayerType RunType = Module.PlayerType.GuideModule;
        public cuiWindowManagerMulti_Unity3DOrtho mgr;
        public CastleSetup sable;
        /// <summary>
        /// Set in Start. It stays null until then, and RunAsBuild reports false while it is null.
        /// </summary>
        private static CyviNia inst;
        public bool runAsBuild = false;
        /// <summary>
        /// When true, load step 8 opens the login view. When false it skips straight to starting a
        /// new attempt, and LoginController is built with the negated flag.
        /// RequestSerializeAssignID logs its missing-path error only when this is true.
        /// </summary>
        public bool runAuth = true;

        /// <summary>
        /// Set in DataReadyBeginCase to the save folder plus dtUserData.xml. ContinueAttempt loads
        /// from this path and SerializeAllModules saves to it.
        /// </summary>
        public string dtUserDataPath;
        /// <summary>
        /// Empty until Login_CloseRequest receives a non-empty username. While it is empty,
        /// SerializeAllModules writes no files and RequestSerializeAssignID does not write session
        /// info.
        /// </summary>
        private static string _serializeDataPath = string.Empty;
        /// <summary>
        /// Created and started lazily on the first save. SerializeAllModules sets it back to null
        /// after more than 360 seconds, so the next save starts a fresh countdown.
        /// </summary>
        private Stopwatch timerToSync;

        /// <summary>
        /// Unity runs Start before the first Update, so inst is available before any load step
        /// fires.
        /// </summary>
        void Start() 
        {
            inst = this;
        }

        public static bool RunAsBuild
        {
            get
            {
                if (inst == null)
                    return false;
                return inst.runAsBuild;
            }
        }

        public CaseStudyController casestudyController;
        public GuideController guideController;
        public GlossaryController glossaryController;
        public SimController simController;
        private MenuBarController menuBarController;
        private PeriodicTableController periodicTableController;
        
        private LoginController loginController;
        private CloudSaveController cloudSaves;
        private ContinueCaseController continueCaseController;
        public TrackSelectionController trackSelectionController;
        public ListSelectionController courseSectionSelectionController;
        /// <summary>
        /// Built on the first CourseSectionSelection_Open and reused afterwards, so its item list
        /// reflects the authentication reply as it was at that first call.
        /// </summary>
        private ListSelectionModel courseSectionModel;
        public ListSelectionController versionControlController;
        /// <summary>
        /// Created once. VersionControlWarning_Open rewrites its texts and item list on every call.
        /// </summary>
        private ListSelectionModel versionControlModel;
        private QuitController quitController;
        private MetricManager metricsMan;

        /// <summary>
        /// Holds either the project loaded from the user's save folder (continue) or
        /// ProjectController.ResourceProject (start new). SerializeAllModules saves whichever one
        /// is current.
        /// </summary>
        public Project project;
        public iGuide guide;
        public iCase casestudy;
        public MenuBar.MenuBar menuBar;
        public References.Glossary glossary;
        public Sim.Sim sim;
        public PeriodicTableModel periodicTable;

        /// <summary>
        /// The splash window added at load step 20 and hidden at step 8.
        /// </summary>
        cuiTexturedWindow bg;
        /// <summary>
        /// Stays null unless sable exists, is enabled and its castleConnection has this type.
        /// Handlers that touch it check for null first, except CourseSectionSelection_CloseRequest,
        /// which is only reached after CourseSectionSelection_Open has already confirmed a
        /// connection.
        /// </summary>
        cmWebConnection_SableAPI_v2 connection;

        #region Load Variables
        /// <summary>
        /// Use to coordinate objects loading
        /// </summary>
        private int loadStep = 30;
        #endregion

        /// <summary>
        /// Holds the assignment attempt, token, course section and rubric version that are written
        /// to sessionInfo.xml. DeserializeModules replaces it with the saved copy, and
        /// DeserializeFreshModules replaces it with a new instance.
        /// </summary>
        cmSessionInfo session = new cmSessionInfo();
        /// <summary>
        /// Each step value matches on exactly one frame because the counter only decreases.
        /// Starting from 30, step 20 fires on frame 11, 15 on frame 16, 12 on frame 19, 10 on frame
        /// 21 and 8 on frame 23. On frame 31 the counter drops to -1, and from then on only the F5
        /// branch runs.
        /// </summary>
        void Update()
        {
            if (loadStep == 20)
            {
                // setupViewSpace must come first because loadSplashScreen sizes the splash from
                // the viewport's ScreenSize.
                setupViewSpace();
                loadSplashScreen();
            }

            // Sims are pre-opened only in a player build. Inside the editor this step is skipped.
            if (loadStep == 15 && !Application.isEditor)
            {
                loadScenes();
            }
            
            if(loadStep == 12)
            {
                // The connection has to exist before LoadLogin because the LoginController
                // constructor receives it.
                setupConnection();
                LoadLogin();
            }
            
            if (loadStep == 10)
            {
                LoadMenuBar();
                LoadQuitController();
            }

            // Login and the continue dialog are both inserted into the top window, so the splash
            // is hidden before either one is shown.
            if (loadStep == 8)
            {
                this.bg.Show = false;
                if (runAuth)
                {
                    Login_OpenRequest(loginController);
                }
                else if (!runAuth)
                {
                    // continueCaseController has not been created on this path.
                    // ContinueCase_StartNewRequest closes it only when it is non-null.
                    ContinueCase_StartNewRequest(continueCaseController);
                }
            }
            
            if (loadStep >= 0)
                loadStep--;
            else
            {
                // Once loading is finished and a case model exists, F5 completes the current case
                // page through unlockNextPage.
                if (casestudy != null)
                {
                    if (Input.GetKeyDown(KeyCode.F5))
                    {
                        unlockNextPage();
                    }
                }
            }
        }

        /// <summary>
        /// Reads casestudy without a null check and relies on the caller having checked it. When
        /// the guide lock is open, it first unlocks every guide page, clears the lock, marks the
        /// guide completed and re-enables the return-to-case button. It then sends a completion
        /// message for the next progress-bar page through the case controller's block-condition
        /// handler.
        /// </summary>
        public void unlockNextPage()
        {
            if (casestudy.GuideLockOpen)
            {
                guideController.unlockAll();
                casestudy.GuideLockOpen = false;

                // reset the 'completed guide' check.
                guide.Completed = true;

                // and reset the return button
            	GuideController.guideView.DisableReturnToCaseButton = false;
            }

            BlockCondition b = new BlockCondition();
            iPage page = null;
            // Nothing is sent when the current page UID does not resolve to a page.
            if (casestudy.tryGetPageByUID(casestudy.CurrentPageID, out page))
            {
                b.start(page);
                iPage nextPage = page;
                do
                {
                    casestudy.tryGetNextPage(nextPage, out nextPage);
                } while (nextPage != null && !nextPage.ShowInProgressBar);

                b.Message.Add(new CasePageCompletedMessage("case://" + nextPage.UID));
                casestudyController.page_blockCondition(b, b.Message[0]);
            }
        }

        /// <summary>
        /// The application ID, key and version all come from
        /// EditorProjectController.CurrentProject. Nothing is configured when sable is missing or
        /// disabled, or when its connection is not a cmWebConnection_SableAPI_v2.
        /// </summary>
        void setupConnection()
        {
            //setup CastleSetup Connection
            if (sable != null && sable.enabled)
            {
                connection = sable.castleConnection as cmWebConnection_SableAPI_v2;
                sable.applicationName = CyleTia.EditorProjectController.CurrentProject.sable_game_name;


                if (connection != null)
                {
                    connection.ApplicationID = CyleTia.EditorProjectController.CurrentProject.sable_game_name;

                    if (connection is cmWebConnection_SableAPI_v2)
                    {
                        connection.ApplicationID = CyleTia.EditorProjectController.CurrentProject.sable_game_name;
                        connection.ApplicationKey = CyleTia.EditorProjectController.CurrentProject.app_key;
                        connection.AppVersion = CyleTia.EditorProjectController.CurrentProject.version;
                    }
                }
            }
        }
        /// <summary>
        /// Makes the viewport cover the whole screen and places its center at half the region size,
        /// truncated to whole pixels. A 1365x768 screen gives a center of (682, 384).
        /// </summary>
        void setupViewSpace()
        {
            mgr.Viewport.Resolution = new Vector2i(Screen.width, Screen.height);
            mgr.Viewport.ScreenSize = new Vector2i(Screen.width, Screen.height);
            mgr.Viewport.ViewportRegion = new Regioni(0, 0, Screen.width, Screen.height);
            mgr.Viewport.CastleSpaceCenter = new Vector2i((int)(mgr.Viewport.ViewportRegion.Size.x * 0.5f), (int)(mgr.Viewport.ViewportRegion.Size.y * 0.5f));
        }

        /// <summary>
        /// The splash is 2 pixels larger than the screen on each axis, so it covers the full
        /// viewport.
        /// </summary>
        void loadSplashScreen()
        {
            bg = cuiTexturedWindow.makeTexturedWindow(null, "BookEditor/Resources/Textures/TelleRo_4x3.png", "loading screen");
            bg.RelativeSize = new Vector2f(1, 1);
            bg.Size = mgr.Viewport.ScreenSize + new Vector2i(2, 2);
            mgr.addTopWindow(bg);
        }

        void LoadLogin()
        {
            loginController = new LoginController(connection, !runAuth);
            // RequestOpen is assigned, which replaces any earlier handler. RequestClose is added
            // with +=.
            loginController.RequestOpen = new LoginController.LoginControllerEvent(Login_OpenRequest);
            loginController.RequestClose += new LoginController.LoginControllerEvent(Login_CloseRequest);
            loginController.launchView.ApplicationName = ProjectController.ResourceProject.login_applicationName;
            loginController.launchView.AppDescription = ProjectController.ResourceProject.login_description;
        }
        /// <summary>
        /// Creates a new controller on every call. DataReadyBeginCase calls this only when saved
        /// XML files exist.
        /// </summary>
        void LoadContinue()
        {
            UnityEngine.Debug.Log("CyviNia.loadContinue");
            continueCaseController = new ContinueCaseController();
            continueCaseController.RequestContinueCase += new ContinueCaseController.ContinueControllerEvent(ContinueCase_ContinueRequest);
            continueCaseController.RequestStartOverCase += new ContinueCaseController.ContinueControllerEvent(ContinueCase_StartNewRequest);
            continueCaseController.RequestOpen = new ContinueCaseController.ContinueControllerEvent(ContinueCase_OpenRequest);
        }
        /// <summary>
        /// The model and the view receive the same TrackGroups list from the current editor
        /// project. Both TrackSelection_OpenRequest and TrackSelection_CloseRequest read from the
        /// model.
        /// </summary>
        void LoadTrackSelection()
        {
            UnityEngine.Debug.Log("CyviNia.loadSelectTrackGroup");

            trackSelectionController = new TrackSelectionController();
            TrackSelectionView view = trackSelectionController.view;            
            List<TrackGroup> tracks = CyleTia.EditorProjectController.CurrentProject.TrackGroups;

            trackSelectionController.model.trackList = tracks;
            view.trackList = tracks;

            trackSelectionController.RequestOpen = TrackSelection_OpenRequest;
            trackSelectionController.RequestSubmit += new TrackSelectionController.TrackSelectionControllerEvent(TrackSelection_CloseRequest);
            trackSelectionController.RequestBack += new TrackSelectionController.TrackSelectionControllerEvent(TrackSelection_BackRequest);
        }

        /// <summary>
        /// Must run after DeserializeFreshModules because it writes into the freshly deserialized
        /// models. Each track pair's module name is looked up in the current project, and its type
        /// picks the model: case v2 or v3 maps to casestudy, guide v2 or v3 to guide, glossary to
        /// glossary. The `as iTrackable` casts yield null for models that do not implement it.
        /// </summary>
        void setTracks(TrackGroup trackGroup)
        {
            menuBar.Status = Status.LOADING;
            UnityEngine.Debug.Log("<color=red>setTracks: " + trackGroup.Name + "</color>");
            iTrackable t = null;

            if (trackGroup != null)
            {
                for (int i = 0; i < trackGroup.TrackPairs.Count; i++)
                {
                    UnityEngine.Debug.Log("Assign Trackgroup: " + trackGroup.TrackPairs[i].ModuleName + " ID: " + trackGroup.TrackPairs[i].TrackUID);
                    Module.ModuleType type = CyleTia.EditorProjectController.CurrentProject.getModuleByName(trackGroup.TrackPairs[i].ModuleName).Type;
                    switch (type)
                    {
                        case Module.ModuleType.CaseModule_v2: t = casestudy as iTrackable; break;
                        case Module.ModuleType.CaseModule_v3: t = casestudy as iTrackable; break;
                        case Module.ModuleType.GuideModule_v2: t = guide as iTrackable; break;
                        case Module.ModuleType.GuideModule_v3: t = guide as iTrackable; break;
                        case Module.ModuleType.GlossaryModule: t = glossary; break;
                    }

                    if (t != null)
                    {
                        t.CurrentTrackID = trackGroup.TrackPairs[i].TrackUID;
                    }
                }
            }
        }

        /// <summary>
        /// Opens every scene of every registered sim and hides it at once. The scenes are then
        /// loaded but invisible until something shows them.
        /// </summary>
        private void loadScenes()
        {
            // Load the Sims into memory.
            if (SimManager.Sims != null)
            {
                foreach (Sim.Sim s in SimManager.Sims)
                {
                    foreach (SimScene scene in s.SimScenes)
                    {
                        scene.OpenSim();
                        scene.Show = false;
                    }
                }
            }
        }

        void LoadMenuBar()
        {
            // These are static events, so anchors picked in any text control or button across the
            // UI reach listenForAnchor.
            cuiTextControl.onAllAnchorPick += new TextPickDelegate(listenForAnchor_TextControl);
            cuiButton.onButtonAction += new OnButtonActionEvent(listenForAnchor_Button);

            menuBar = new MenuBar.MenuBar();
            menuBar.ApplicationVersion = ProjectController.ResourceProject.version;
            menuBar.AudioConfig = ProjectController.ResourceProject.getConfig<AudioConfiguration>();
            // When the resource project has no audio configuration, a default one is created and
            // appended. Later saves of that project then carry it.
            if (menuBar.AudioConfig == null)
            {
                menuBar.AudioConfig = new AudioConfiguration();
                ProjectController.ResourceProject.appendConfig(menuBar.AudioConfig);
            }

            menuBarController = new MenuBarController(menuBar, mgr);
            menuBarController.RequestLastSaveTime += new MenuBarController.LastSaveTimeDelegate(getLastSerializationTime);
            menuBarController.menubarView.RequestQuit += new MenuBarViewEvent(Menu_RequestQuit);
            menuBarController.OnVolumeChange += new MenuBarController.MenuBarController_RequestVolumeChange(Menu_OnVolumeChange);
            menuBarController.OnRequestSave += new MenuBarController.MenuBarController_RequestSave(Menu_OnRequestSave);
            //trigger the volume change now that the panel exist. 
            Menu_OnVolumeChange(menuBarController, menuBar.AudioConfig);
        }

        void LoadQuitController()
        {
            quitController = new QuitController(mgr);
            quitController.load();
        }

        private void LoadBackgroundMusic()
        {
            // Reads from this.project, so it must run only after a project is set. Both start
            // paths register it on the next-frame hook after the handler that sets the project.
            BackgroundMusicController.Stack = this.project.getConfig<BackgroundMusicStack>();
            if (BackgroundMusicController.Stack == null)
            {
                BackgroundMusicController.Stack = new BackgroundMusicStack();
                this.project.appendConfig(BackgroundMusicController.Stack);
            }
            BackgroundMusicController.play();
        }

        void Menu_OnVolumeChange(MenuBarController c, AudioConfiguration audioConfig)
        {
            casSoundManager_Unity.getSoundManager().setTypeVolume("SFX", audioConfig.SFXVolume);

            casSoundManager_Unity.getSoundManager().setTypeVolume("MUSIC", audioConfig.MusicVolume);
        }

        /// <summary>
        /// Inserts the view at index 0 of the top window's sub-windows and then opens it. The
        /// sender argument is not used; the field is.
        /// </summary>
        void Login_OpenRequest(LoginController sender)
        {
            mgr.getTopWindow().insertSubWindowAt(loginController.launchView.TopWindow, 0);
            loginController.open();
        }
        /// <summary>
        /// The folder name is the project name, or sable_game_name when that is non-empty. The
        /// per-user save path becomes persistentDataPath/folder/username; for example "chem" and
        /// "user1" give ".../chem/user1". Setting serializeDataPath also creates that directory.
        /// </summary>
        void Login_CloseRequest(LoginController sender)
        {
            string assignmentDirectoryName = EditorProjectController.CurrentProject.GetProjectName();
            if(EditorProjectController.CurrentProject.sable_game_name != string.Empty)
                assignmentDirectoryName = EditorProjectController.CurrentProject.sable_game_name;

            string studentDirectoryName = sender.launchView.Username;
            // With an empty username, the save path stays as it was, cloud save is not started,
            // and only the login view is closed.
            if (studentDirectoryName != string.Empty)
            {
                serializeDataPath = Application.persistentDataPath + Path.DirectorySeparatorChar + assignmentDirectoryName + Path.DirectorySeparatorChar + studentDirectoryName;

                // Cloud save and metrics are set up only when the global CastleSetup connection is
                // the v2 web connection. The save path must already be set because both
                // controllers receive it in their constructors.
                if (CastleSetup.inst.castleConnection is cmWebConnection_SableAPI_v2)
                {
                    LoadMetricsAndCloudSave();
                    CloudSaveOpenRequest(cloudSaves);

                    cloudSaves.InitiateSaveRequest();
                }

                // Marks the menu bar as loading until OpenModuleControllers resets it to NONE.
                menuBar.Status = Status.LOADING;
                menuBar.CaseRole = ProjectController.ResourceProject.menubar_caserole;
                menuBar.Username = sender.launchView.Username;

            }
            loginController.close();
        }

        /// <summary>
        /// The metrics manager writes to the sibling "_LocalOnly" folder, while cloud saves use the
        /// main save folder. Its assign-ID request hook writes sessionInfo.xml through
        /// RequestSerializeAssignID.
        /// </summary>
        void LoadMetricsAndCloudSave()
        {
            metricsMan = new MetricManager(connection, CyleTia.CyviNia.serializeDataPath_Local);
            metricsMan.onRequestAssignIDSerialize += RequestSerializeAssignID;


            cloudSaves = new CloudSaveController(connection, CyleTia.CyviNia.serializeDataPath);
            cloudSaves.RequestClose += new CloudSaveController.CloudSaveControllerEvent(CloudSaveCloseRequest);
            cloudSaves.requestManager.OnStatusChange += SaveRequest_OnStatusChange;
        }

        void CloudSaveOpenRequest(CloudSaveController sender)
        {
            UnityEngine.Debug.Log("CyviNia.CloudSaveOpenRequest");
            mgr.getTopWindow().insertSubWindowAt(cloudSaves.view.TopWindow, 0);
            cloudSaves.open();
        }
        /// <summary>
        /// Closing the cloud save view is the trigger that moves on to checking local save data.
        /// </summary>
        void CloudSaveCloseRequest(CloudSaveController sender)
        {
            UnityEngine.Debug.Log("CyviNia.CloudSaveRequestClose");
            cloudSaves.close();

            DataReadyBeginCase();
        }

        /// <summary>
        /// Any *.xml file in the save folder, including sessionInfo.xml or dtUserData.xml, counts
        /// as existing progress and leads to the continue dialog. An empty folder goes straight to
        /// a new attempt. Metrics merge and serialize afterwards in either case.
        /// </summary>
        void DataReadyBeginCase()
        {            
            dtUserDataPath = CyleTia.CyviNia.serializeDataPath + Path.DirectorySeparatorChar + "dtUserData.xml";
            DirectoryInfo dir = new DirectoryInfo(CyleTia.CyviNia.serializeDataPath);

            FileInfo[] xmlFiles = dir.GetFiles("*.xml");

            if (xmlFiles.Length == 0)
            {
                UnityEngine.Debug.Log("SerializeCheck: No User files found");
                ContinueCase_StartNewRequest(continueCaseController);
            }
            else
            {
                UnityEngine.Debug.Log("SerializeCheck: User files found!");
                LoadContinue();
                ContinueCase_OpenRequest(continueCaseController);
            }
            if (metricsMan != null)
            {
                metricsMan.MergeCloudSavedData();
                metricsMan.SerializeAllPackets();
            }
        }

        void ContinueCase_OpenRequest(ContinueCaseController sender)
        {
            UnityEngine.Debug.Log("CyviNia.ContinueCaseOpenRequest");
            mgr.getTopWindow().insertSubWindowAt(continueCaseController.ccView.TopWindow, 0);
            continueCaseController.open();
        }

        /// <summary>
        /// Track selection is created on first use and kept. Course-section selection opens next
        /// and falls through to track selection when there is no choice to make.
        /// </summary>
        void ContinueCase_StartNewRequest(ContinueCaseController sender)
        {
            UnityEngine.Debug.Log("CyviNia.ContinueCase_StartNewRequest");
            if (trackSelectionController == null)
            {
                LoadTrackSelection();
            }

            CourseSectionSelection_Open();
            if (continueCaseController != null)
                continueCaseController.close();

        }

        /// <summary>
        /// The attempt and the background music are deferred to the manager's next frame update
        /// instead of running inside the dialog callback.
        /// </summary>
        void ContinueCase_ContinueRequest(ContinueCaseController ccv)
        {
            this.continueCaseController.close();
            mgr.OnNextFrameUpdate += ContinueAttempt;
            mgr.OnNextFrameUpdate += LoadBackgroundMusic;
        }

        /// <summary>
        /// The DT user data is loaded before the try block, so only failures from module
        /// deserialization onward fall back to starting a new attempt.
        /// </summary>
        void ContinueAttempt()
        {
            UnityEngine.Debug.Log("ContinueAttempt");
            //deserialize the user data            
            Castle.dtManager.LoadDTUserData(dtUserDataPath);
            try
            {
                DeserializeModules(CyleTia.CyviNia.serializeDataPath);
                // When versions match, or a compatibility entry allows the mismatch, play resumes
                // directly. Otherwise the user must confirm the warning first.
                if (CheckCompatibility())
                {
                    StartCaseWithContinueData();
                }
                else
                {
                    //There is a version conflict.
                    VersionControlWarning_Open();
                }
            }
            catch (Exception ex)
            {
                // Any exception during deserialization or the version check is logged, and the
                // user is sent down the new-attempt path instead.
                UnityEngine.Debug.LogException(ex);
                ContinueCase_StartNewRequest(continueCaseController);
            }
        }

        /// <summary>
        /// Equal version strings are compatible. Otherwise compatibility needs either the resource
        /// project's entry for its own version to list the saved version, or the saved project's
        /// entry for its own version to list the resource version. For example, resource "1.3" and
        /// saved "1.2" pass when the resource list holds {Version "1.3", CompatibleWith contains
        /// "1.2"}. Entries for other versions are ignored.
        /// </summary>
        bool CheckCompatibility()
        {
            UnityEngine.Debug.Log("CheckCompatibility");
            bool isCompatible = true;
            UnityEngine.Debug.Log(string.Format("Comparing resource project version: [{0}] to " + "project version: [{1}]", ProjectController.ResourceProject.version, this.project.version));
            if (ProjectController.ResourceProject.version != this.project.version)
            {
                isCompatible = false;

                //We need to check for any overriding compatibilities, first parsing the resource (new) project then the game (old) project
                for (int i = 0; i < ProjectController.ResourceProject.CompatibilityList.Count; i++)
                {
                    if (ProjectController.ResourceProject.CompatibilityList[i].Version == ProjectController.ResourceProject.version)
                    {
                        if (ProjectController.ResourceProject.CompatibilityList[i].CompatibleWith.Contains(this.project.version))
                        {
                            isCompatible = true;
                        }
                    }
                }
                
                for (int i = 0; i < this.project.CompatibilityList.Count; i++)
                {
                    if (this.project.CompatibilityList[i].Version == this.project.version)
                    {
                        if (this.project.CompatibilityList[i].CompatibleWith.Contains(ProjectController.ResourceProject.version))
                        {
                            isCompatible = true;
                        }
                    }
                }
            }
            return isCompatible;
        }

        /// <summary>
        /// Controllers are built from the models DeserializeModules just filled, then the metrics
        /// manager is told the session is a continuation.
        /// </summary>
        void StartCaseWithContinueData()
        {
            InitalizeModuleControllers();
            OpenModuleControllers();

            if (metricsMan != null)
            {
                metricsMan.Continue();
            }
        }
        /// <summary>
        /// Submit and Back handlers are removed before being added. Delegates to the same method on
        /// the same instance compare equal, so repeated openings keep exactly one subscription of
        /// each. Removing one that is not present does nothing.
        /// </summary>
        void VersionControlWarning_Open()
        {
            if (this.versionControlModel == null)
            {
                this.versionControlModel = new ListSelectionModel();
            }
            this.versionControlModel.Title = "Save Data Warning";
            // The first value is the saved project's version and the second is the running
            // resource version.
            this.versionControlModel.Instruction = string.Format("Your saved data is not compatible with this version. Saved Data is version [{0}] and this is version [{1}]. If you choose to continue then it is possible some data will be lost.",
                                                                                                                                        project.version,
                                                                                                                                                    ProjectController.ResourceProject.version);
            this.versionControlModel.SubmitButtonText = "Continue";
            this.versionControlModel.ShowBackButton = true;
            this.versionControlModel.ItemList = new List<ListSelectionItem>();
            this.versionControlModel.ItemList.Add(new ListSelectionItem("I understand.", "n/a", "I understand the risks."));

            if (this.versionControlController == null)
            {
                this.versionControlController = new ListSelectionController(this.versionControlModel, null);
            }

            this.versionControlController.RequestSubmit -= new ListSelectionController.ListSelectionControllerEvent(VersionControlWarning_CloseRequest);
            this.versionControlController.RequestBack -= new ListSelectionController.ListSelectionControllerEvent(VersionControlWarning_BackRequest);
            this.versionControlController.RequestSubmit += new ListSelectionController.ListSelectionControllerEvent(VersionControlWarning_CloseRequest);
            this.versionControlController.RequestBack += new ListSelectionController.ListSelectionControllerEvent(VersionControlWarning_BackRequest);

            mgr.getTopWindow().insertSubWindowAt(this.versionControlController.view.TopWindow, 0);
            this.versionControlController.open();
        }
        /// <summary>
        /// Returns the user to the continue-or-start-over dialog without loading anything.
        /// </summary>
        void VersionControlWarning_BackRequest(ListSelectionController sender)
        {
            sender.close();
            ContinueCase_OpenRequest(this.continueCaseController);
        }
        /// <summary>
        /// Accepts the version mismatch and starts with the already deserialized save data.
        /// </summary>
        void VersionControlWarning_CloseRequest(ListSelectionController sender)
        {
            sender.close();
            StartCaseWithContinueData();
        }
        /// <summary>
        /// The view is shown only when there is more than one track group, and its back button
        /// appears only when a course-section dialog exists to go back to. With one group, that
        /// group is selected automatically. With none, the close path runs with whatever
        /// CurrentTrackGroup already holds.
        /// </summary>
        void TrackSelection_OpenRequest(TrackSelectionController sender)
        {
            UnityEngine.Debug.Log("CyviNia.TrackSelectionOpenRequest");

            if (this.trackSelectionController != null && trackSelectionController.model.trackList.Count > 1)
            {
                mgr.getTopWindow().insertSubWindowAt(sender.view.TopWindow, 0);
                sender.view.backButton.Show = (this.courseSectionSelectionController != null);
                sender.open();
            }
            else
            {
                if (this.trackSelectionController.model.trackList.Count == 1)
                {
                    this.trackSelectionController.model.CurrentTrackGroup = this.trackSelectionController.model.trackList[0];
                }
                TrackSelection_CloseRequest(sender);
            }
        }

        /// <summary>
        /// The rubric version comes from the chosen track group according to sable.site. Any site
        /// other than STAGING or PRODUCTION leaves the session value unchanged. The value is then
        /// pushed to the connection, and the new attempt is deferred to the next frame.
        /// </summary>
        void TrackSelection_CloseRequest(TrackSelectionController sender)
        {
            UnityEngine.Debug.Log("TrackSelectionRequestClose");
            if (this.trackSelectionController != null && this.trackSelectionController.model != null && this.trackSelectionController.model.CurrentTrackGroup != null)
            {
                if (sable.site == CastleSetup.ServerSite.STAGING)
                {
                    this.session.rubric_version_id = this.trackSelectionController.model.CurrentTrackGroup.Staging_RubricVersionID;
                }
                else if (sable.site == CastleSetup.ServerSite.PRODUCTION)
                {
                    this.session.rubric_version_id = this.trackSelectionController.model.CurrentTrackGroup.Production_RubricVersionID;
                }
            }

            if (connection != null)
            {
                connection.RubricVersionID = this.session.rubric_version_id;
            }

            mgr.OnNextFrameUpdate += StartNewAttempt;
            mgr.OnNextFrameUpdate += LoadBackgroundMusic;
        }

        /// <summary>
        /// Going back from track selection always reopens course-section selection. Its back button
        /// is shown only when that controller exists.
        /// </summary>
        void TrackSelection_BackRequest(TrackSelectionController sender)
        {
            sender.close();
            CourseSectionSelection_Open();
        }

        /// <summary>
        /// The dialog is shown only when the authentication reply lists more than one course
        /// section; otherwise control passes straight to track selection. Each item label is the
        /// first teacher name followed by the section name, or the section name alone when no
        /// teacher is listed. The section id becomes the item UID.
        /// </summary>
        void CourseSectionSelection_Open()
        {
            if (connection != null && connection.AuthenticationReply != null && connection.AuthenticationReply.available_course_sections != null && connection.AuthenticationReply.available_course_sections.Count > 1)
            {
                UnityEngine.Debug.Log("CyviNia.CourseSectionSelection_Open");

                if (this.courseSectionModel == null)
                {
                    this.courseSectionModel = new ListSelectionModel();
                    this.courseSectionModel.Title = "Select your Class";
                    this.courseSectionModel.Instruction = "You are enrolled in more than one class.\n Where should your work be submitted?";
                    this.courseSectionModel.SubmitButtonText = "Next";
                    this.courseSectionModel.ShowBackButton = false;
                    this.courseSectionModel.ItemList = new List<ListSelectionItem>();

                    if (connection != null && connection.AuthenticationReply != null)
                    {
                        for (int i = 0; i < connection.AuthenticationReply.available_course_sections.Count; i++)
                        {
                            cmSableAPI_v2.AuthPacketReply.CourseSection section = connection.AuthenticationReply.available_course_sections[i];
                            string label = string.Empty;
                            if (section.teacher_fullname.Count > 0)
                            {
                                label = section.teacher_fullname[0] + " " + section.name;
                            }
                            else
                            {
                                label = section.name;
                            }
                            this.courseSectionModel.ItemList.Add(new ListSelectionItem<cmSableAPI_v2.AuthPacketReply.CourseSection>(label, section.id, string.Empty, section));
                        }
                    }
                }

                // Created, subscribed and inserted into the top window once. Later calls only
                // reopen the existing view.
                if (this.courseSectionSelectionController == null)
                {
                    this.courseSectionSelectionController = new ListSelectionController(this.courseSectionModel, null);
                    this.courseSectionSelectionController.RequestSubmit += new ListSelectionController.ListSelectionControllerEvent(CourseSectionSelection_CloseRequest);
                    mgr.getTopWindow().insertSubWindowAt(this.courseSectionSelectionController.view.TopWindow, 0);
                }
                this.courseSectionSelectionController.open();
            }
            else
            {
                TrackSelection_OpenRequest(this.trackSelectionController);
            }
        }

        /// <summary>
        /// The chosen section id goes to both the connection and the session before track selection
        /// opens.
        /// </summary>
        void CourseSectionSelection_CloseRequest(ListSelectionController sender)
        {
            this.connection.CourseSectionID = sender.model.CurrentItem.UID;
            this.session.course_section_id = sender.model.CurrentItem.UID;
            sender.close();
            TrackSelection_OpenRequest(this.trackSelectionController);
        }

        /// <summary>
        /// Order matters here. Models must be deserialized before setTracks assigns track IDs. The
        /// initial save in SerializeAllModules also writes the track-set models and session info
        /// before the controllers open. Exceptions are logged, and no fallback is run.
        /// </summary>
        void StartNewAttempt()
        {
            try
            {
                if (this.trackSelectionController != null)
                {
                    this.trackSelectionController.close();
                }
                if (this.courseSectionSelectionController != null)
                {
                    this.courseSectionSelectionController.close();
                }                
                DeserializeFreshModules();

                if (this.trackSelectionController.model.CurrentTrackGroup != null)
                {
                    setTracks(trackSelectionController.model.CurrentTrackGroup);
                }

                UnityEngine.Debug.LogWarning("handleTrackSelectionControllerClose StartFresh");
                if (metricsMan != null)
                {
                    metricsMan.StartFresh();
                }
                SerializeAllModules();
                InitalizeModuleControllers();
                OpenModuleControllers();
                this.trackSelectionController.close();
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError(ex.Message + ": " + ex.StackTrace);
            }
        }
						
        /// <summary>
        /// Loads the saved project from the folder and deserializes each module. The editor mode is
        /// included unless the module has SerializeOnSave off. A module that throws is logged and
        /// skipped, leaving its model field unchanged, and the loop continues. An empty path skips
        /// reading sessionInfo.xml.
        /// </summary>
        public void DeserializeModules(string deserializePath)
        {
            UnityEngine.Debug.LogWarning("DeserializeModules:" + deserializePath);

            this.project = ProjectController.loadProject(deserializePath);

            foreach (Module m in project.Module)
            {
                UnityEngine.Debug.LogWarning("DeserializeModules " + m.Type + " " + m.Name + " " + m.PathToModelXML);
                try
                {
                    cauSerializer.DeserializeMode mode = cauSerializer.DeserializeMode.INCLUDE_EDITOR;

                    if (m.SerializeOnSave == false)
                    {
                        mode = cauSerializer.DeserializeMode.EXCLUDE_EDITOR;
                    }

                    // Case models are taken only in CaseModule runs. Guide, glossary,
                    // periodic-table and sim models are taken for every run type.
                    if (RunType == Module.PlayerType.CaseModule && (m.Type == Module.ModuleType.CaseModule || m.Type == Module.ModuleType.CaseModule_v2 || m.Type == Module.ModuleType.CaseModule_v3))
                    {
                        casestudy = m.deserializeModel(mode) as iCase;
                    }
                    else if (m.Type == Module.ModuleType.GuideModule || m.Type == Module.ModuleType.GuideModule_v2 || m.Type == Module.ModuleType.GuideModule_v3)
                    {
                        guide = m.deserializeModel(mode) as iGuide;
                    }
                    else if (m.Type == Module.ModuleType.GlossaryModule)
                    {
                        glossary = m.deserializeModel(mode) as References.Glossary;
                    }
                    else if (m.Type == Module.ModuleType.PeriodicTableModule)
                    {
                        periodicTable = m.deserializeModel(mode) as PeriodicTableModel;
                    }
                    else if (m.Type == Module.ModuleType.SimModule)
                    {
                        sim = m.deserializeModel(mode) as Sim.Sim;
                    }
                }
                catch (System.Exception ex)
                {
                    UnityEngine.Debug.LogError(m.Name + "-" + ex.Message + "\n" + ex.StackTrace.ToString());
                }
            }

            if (deserializePath != string.Empty)
            {
                this.session = cauSerializer.deserializeFromFile<cmSessionInfo>(deserializePath + "/sessionInfo.xml");

                // Restores the saved assignment attempt, course section and rubric version onto
                // the connection so that later server calls continue the same attempt.
                if (this.connection != null && this.session != null)
                {
                    this.connection.assignAssignmentID(this.session.assignment_attempt);
                    this.connection.CourseSectionID = this.session.course_section_id;
                    if (this.connection is cmWebConnectionInterface_v2)
                    {
                        ((cmWebConnectionInterface_v2)this.connection).RubricVersionID = this.session.rubric_version_id;
                    }
                }
            }            

            // The saved project's audio settings replace the menu bar's settings. If the project
            // has none, the menu bar's current settings are appended so that future saves include
            // them.
            AudioConfiguration audioConfig = this.project.getConfig<AudioConfiguration>();
            if (audioConfig != null)
            {
                menuBar.AudioConfig = audioConfig;
            }
            else
            {
                if (menuBar.AudioConfig != null)
                {
                    this.project.appendConfig(menuBar.AudioConfig);
                }
            }
        }

        /// <summary>
        /// Uses the resource project and always excludes the editor mode. Failures are handled
        /// module by module, as in DeserializeModules.
        /// </summary>
        private void DeserializeFreshModules()
        {
            this.project = ProjectController.ResourceProject;
            
            foreach (Module m in project.Module)
            {
                UnityEngine.Debug.LogWarning("Deserialize " + m.Type + " " + m.Name);
                try
                {
                    if (RunType == Module.PlayerType.CaseModule && (m.Type == Module.ModuleType.CaseModule || m.Type == Module.ModuleType.CaseModule_v2 || m.Type == Module.ModuleType.CaseModule_v3))
                    {
                        casestudy = m.deserializeModel(cauSerializer.DeserializeMode.EXCLUDE_EDITOR) as iCase;
                    }
                    else if (m.Type == Module.ModuleType.GuideModule || m.Type == Module.ModuleType.GuideModule_v2 || m.Type == Module.ModuleType.GuideModule_v3)
                    {
                        guide = m.deserializeModel(cauSerializer.DeserializeMode.EXCLUDE_EDITOR) as iGuide;
                    }
                    else if (m.Type == Module.ModuleType.GlossaryModule)
                    {
                        glossary = m.deserializeModel(cauSerializer.DeserializeMode.EXCLUDE_EDITOR) as References.Glossary;
                    }
                    else if (m.Type == Module.ModuleType.PeriodicTableModule)
                    {
                        periodicTable = m.deserializeModel(cauSerializer.DeserializeMode.EXCLUDE_EDITOR) as CyleTia.References.PeriodicTableModel;
                    }
                    else if (m.Type == Module.ModuleType.SimModule)
                    {
                        sim = m.deserializeModel(cauSerializer.DeserializeMode.EXCLUDE_EDITOR) as Sim.Sim;
                    }
                }
                catch (System.Exception ex)
                {
                    UnityEngine.Debug.LogError(m.Name + "-" + ex.Message + "\n" + ex.StackTrace.ToString());
                }
                // A new session is created on every loop pass, so earlier session values are
                // dropped. RequestSerializeAssignID later copies the course section and rubric
                // version back from the connection.
                this.session = new cmSessionInfo();
            }
        }
						
        /// <summary>
        /// Builds only the controllers the run type needs. A Guide run always gets a guide
        /// controller. A Case run always gets a case controller, with glossary, periodic table and
        /// guide added only when their models exist. Glossary and periodic-table runs subscribe
        /// only requestOpen.
        /// </summary>
        public void InitalizeModuleControllers()
        {
            if (RunType == Module.PlayerType.GuideModule)
            {
                if (glossary != null)
                {
                    glossaryController = new GlossaryController(glossary, mgr);
                    glossaryController.load();
                    glossaryController.requestOpen += Glossary_OpenRequest;
                    glossaryController.requestClose += Glossary_CloseRequest;
                }
                guideController = new GuideController(guide, mgr);
                guideController.OnPageUnlock += Guide_OnPageUnlock;
                guideController.load();
            }
            else if (RunType == Module.PlayerType.CaseModule)
            {
                if (glossary != null)
                {
                    glossaryController = new GlossaryController(glossary, mgr);
                    glossaryController.load();
                    glossaryController.requestOpen += Glossary_OpenRequest;
                    glossaryController.requestClose += Glossary_CloseRequest;
                }

                if (periodicTable != null)
                {
                    periodicTableController = new PeriodicTableController(periodicTable, mgr, periodicTablePrefix);
                    periodicTableController.load();
                    periodicTableController.requestOpen += PeriodicTable_OpenRequest;
                    periodicTableController.requestClose += PeriodicTable_CloseRequest;
                }

                if (guide != null)
                {
                    guideController = new GuideController(guide, mgr);
                    guideController.OnPageUnlock += Guide_OnPageUnlock;
                    guideController.load();
                }

                casestudyController = new CaseStudyController(casestudy, mgr);
                casestudyController.OnRequestSerialization += new CaseStudyController.CaseStudyControllerEvent(Case_OnRequestSerialization);
                casestudyController.load();

                // Linking the guide and glossary controllers into the case controller gives the
                // case access to these optional controllers when their models exist.
                if (this.guideController != null)
                {
                    casestudyController.GuideController = this.guideController;
                }

                if (this.glossaryController != null)
                {
                    casestudyController.GlossaryController = this.glossaryController;
                }
            }
            else if (RunType == Module.PlayerType.GlossaryModule)
            {
                glossaryController = new GlossaryController(glossary, mgr);
                glossaryController.load();
                glossaryController.requestOpen += Glossary_OpenRequest;
            }
            else if (RunType == Module.PlayerType.PeriodicTableModule)
            {
                periodicTableController = new PeriodicTableController(periodicTable, mgr, periodicTablePrefix);
                periodicTableController.load();
                periodicTableController.requestOpen += PeriodicTable_OpenRequest;
            }
            else if (RunType == Module.PlayerType.SimModule)
            {
                simController = new SimController(sim, mgr);
                simController.load();
            }
        }

        /// <summary>
        /// Unlocking a guide page and the case's own serialization request both trigger a full save
        /// of all modules.
        /// </summary>
        private void Guide_OnPageUnlock(GuideController sender)
        {
            SerializeAllModules();
        }
        private void Case_OnRequestSerialization(CaseStudyController sender)
        {
            SerializeAllModules();
        }

        /// <summary>
        /// Opens only the primary controller for the run type, then clears the loading status that
        /// login and setTracks set.
        /// </summary>
        public void OpenModuleControllers()
        {
            if (RunType == Module.PlayerType.GuideModule)
            {
                guideController.open();
            }
            else if (RunType == Module.PlayerType.CaseModule)
            {
                casestudyController.open();
            }
            else if (RunType == Module.PlayerType.GlossaryModule)
            {
                glossaryController.open();
            }
            else if (RunType == Module.PlayerType.PeriodicTableModule)
            {
                periodicTableController.open();
            }
            else if (RunType == Module.PlayerType.SimModule)
            {
                simController.open();
            }
            menuBar.Status = Status.NONE;
        }

        /// <summary>
        /// Updates the case's glossary button and notifies the case model before showing the
        /// glossary at the requested entry. Both steps are skipped when no case exists.
        /// </summary>
        void Glossary_OpenRequest(string referenceID)
        {
            if (this.casestudyController != null)
            {
                this.casestudyController.SetGlossaryButtonToggle(true);
            }

            if (this.casestudy != null)
            {
                this.casestudy.distribute_onGlossaryOpen();
            }
			
            glossaryController.open();
            glossaryController.GoToEntry(referenceID);
        }

        void Glossary_CloseRequest()
        {
            if (this.casestudyController != null)
            {
                this.casestudyController.SetGlossaryButtonToggle(false);
            }

            if (this.casestudy != null)
            {
                this.casestudy.distribute_onGlossaryClose();
            }

            glossaryController.close();
        }
        /// <summary>
        /// Unlike the glossary handler, this one does not notify the case model. It only toggles
        /// the case controller's button.
        /// </summary>
        void PeriodicTable_OpenRequest(string referenceID)
        {
            if (this.casestudyController != null)
            {
                this.casestudyController.SetPeriodicTableButtonToggle(true);
            }
            periodicTableController.open();
            periodicTableController.GoToEntry(referenceID);
        }

        void PeriodicTable_CloseRequest()
        {
            if (this.casestudyController != null)
            {
                this.casestudyController.SetPeriodicTableButtonToggle(false);
            }
            periodicTableController.close();
        }
        
        /// <summary>
        /// The boolean from tryToQuit is not used here. The quit controller's own view drives the
        /// rest of the quit.
        /// </summary>
        void Menu_RequestQuit(MenuBarView sender)
        {
            UnityEngine.Debug.Log("quitController.open()");				
			tryToQuit();	
        }

        /// <summary>
        /// Only REQUEST_SYNC does anything. With a cloud save manager, the status becomes ERROR
        /// when the save cannot start and CLOUD_SYNCING when it can. SaveRequest_OnStatusChange
        /// later resolves it. Without one, the status is set to SYNCED at once.
        /// </summary>
        void Menu_OnRequestSave(MenuBarController c, Status s)
        {
            if (s == Status.REQUEST_SYNC)
            {
                if (cloudSaves != null && cloudSaves.requestManager != null)
                {
                    bool success = cloudSaves.requestManager.InitiateCloudSave();
                    if (!success)
                    {
                        menuBar.Status = Status.ERROR;
                    }
                    else
                    {
                        menuBar.Status = Status.CLOUD_SYNCING;
                    }
                }
                else
                {
                    menuBar.Status = Status.SYNCED;
                }
            }
        }

        /// <summary>
        /// Any status other than success or failure of sending leaves the menu bar as it is.
        /// </summary>
        void SaveRequest_OnStatusChange(SaveRequestManager.SaveRequestStatus status, string message)
        {
            UnityEngine.Debug.Log("SaveRequest_OnStatusChange: " + status.ToString());
            if (status == SaveRequestManager.SaveRequestStatus.SuccessSendingSave)
            {
                menuBar.Status = Status.SYNCED;
            }
            else if (status == SaveRequestManager.SaveRequestStatus.FailedSendingSave)
            {
                menuBar.Status = Status.ERROR;
            }
        }

        /// <summary>
        /// Destroys all controllers that implement IDisposable
        /// </summary>
        public void DestroyControllers()
        {

            // The login, continue, track-selection, course-section, quit and cloud-save
            // controllers are not disposed here.
            if (this.casestudyController != null)
            {
                casestudyController.Dispose();
            }
            if (this.guideController != null)
            {
                guideController.Dispose();
            }
            if (this.glossaryController != null)
            {
                glossaryController.Dispose();
            }
            if (this.simController != null)
            {
                simController.Dispose();
            }
            if (this.periodicTableController != null)
            {
                periodicTableController.Dispose();
            }
        }

        public void OnApplicationPause()
        {
        }
        /// <summary>
        /// While a quit controller exists and no quit is in progress, a platform quit is cancelled
        /// and the menu bar's exit window opens instead. Once QuitInProgress is true, the quit
        /// proceeds.
        /// </summary>
        public void OnApplicationQuit()
        {
            if (quitController != null && !quitController.QuitInProgress)
            {
                menuBarController.OpenExitWindow();
                Application.CancelQuit();
                
            }
        }        

        /// <summary>
        /// Only the first call, before QuitInProgress is set, fills the quit model with the
        /// controllers and the cloud save manager and opens the quit view. Every call returns the
        /// controller's current ReadyToQuit.
        /// </summary>
        private bool tryToQuit()
        {
            if (!quitController.QuitInProgress)
            {
                quitController.Model.Controllers.Add(casestudyController);
                quitController.Model.Controllers.Add(guideController);
                quitController.Model.Controllers.Add(glossaryController);
                quitController.Model.Controllers.Add(loginController);
                quitController.Model.Controllers.Add(continueCaseController);
                quitController.Model.Controllers.Add(simController);
                quitController.Model.Controllers.Add(periodicTableController);
                quitController.Model.Controllers.Add(quitController);

                if (cloudSaves != null)
                {
                    quitController.Model.SaveRequestManager = cloudSaves.requestManager;
                }

                quitController.open();
                UnityEngine.Debug.Log("quitController.open()");
            }
            return quitController.ReadyToQuit;
        }

        void listenForAnchor_Button(cuiButton sender, string phrase)
        {
            listenForAnchor(phrase);
        }

        void listenForAnchor_TextControl(cuiTextControl sender, int index, string phrase)
        {
            listenForAnchor(phrase);
        }

        void listenForAnchor(string phrase)
        {
            if (phrase.Contains( HttpURL_Prefix) || phrase.Contains( HttpsURL_Prefix ))
            {
                Application.OpenURL(phrase);
            }
        }

        /// <summary>
        /// The case's timestamp is preferred over the guide's. The TryParse result is ignored, so
        /// unparseable text yields DateTime.MinValue while the method still returns true. When
        /// neither model exists, the result is a default DateTime and false.
        /// </summary>
        public bool getLastSerializationTime(out System.DateTime time)
        {
            if (casestudy != null)
            {
                System.DateTime.TryParse(casestudy.LastSerializationDateTime, out time);
                return true;
            }
            else if (guide != null)
            {
                System.DateTime.TryParse(guide.LastSerializationDateTime, out time);
                return true;
            }

            time = new System.DateTime();
            return false;
        }

        /// <summary>
        /// Static, so every instance shares one save folder. Setting a non-empty value creates the
        /// directory when it is missing. An empty value clears the path without touching the disk.
        /// </summary>
        public static string serializeDataPath
        {
            get { return _serializeDataPath; }
            set
            {
                _serializeDataPath = value;
                if (_serializeDataPath != string.Empty)
                {
                    if (!Directory.Exists(_serializeDataPath))
                    {
                        Directory.CreateDirectory(_serializeDataPath);
                    }
                }
            }
        }

        /// <summary>
        /// A sibling path, not a subfolder. For example, ".../chem/user1" gives
        /// ".../chem/user1_LocalOnly". This property does not create it.
        /// </summary>
        public static string serializeDataPath_Local
        {
            get { return _serializeDataPath + "_LocalOnly"; }
        }


        /// <summary>
        /// With a save path set, it saves the project, then the session info, then the DT user
        /// data. Each phase is timed with one shared stopwatch that is reset between phases. DT
        /// save errors are logged and do not stop the rest.
        /// </summary>
        public void SerializeAllModules()
        {
            if (serializeDataPath != string.Empty)
            {
                UnityEngine.Debug.Log("SerializeAllModules: " + serializeDataPath);

                if (timerToSync == null)
                {
                    timerToSync = new Stopwatch();
                    timerToSync.Start();
                }

                Stopwatch timerAll = Stopwatch.StartNew();
                timerAll.Start();
                timerAll.Stop();
                string one = timerAll.ElapsedMilliseconds.ToString();
                timerAll.Reset();

                timerAll.Start();
                ProjectController.saveProject(this.project, serializeDataPath);
                timerAll.Stop();
                string two = timerAll.ElapsedMilliseconds.ToString();
                timerAll.Reset();

                timerAll.Start();
                RequestSerializeAssignID(metricsMan);
                timerAll.Stop();
                string three = timerAll.ElapsedMilliseconds.ToString();
                timerAll.Reset();

                timerAll.Start();
                try
                {
                    Castle.dtManager.SaveDTUserData(dtUserDataPath);
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogException(ex);
                }
                timerAll.Stop();
                string four = timerAll.ElapsedMilliseconds.ToString();
                timerAll.Reset();


                // Roughly every six minutes of saves, the timer is dropped and a cloud sync is
                // requested. The next save starts a new timer. Otherwise the remaining seconds are
                // logged; for example, 100.7 s elapsed truncates to 100 and logs 260.
                if (timerToSync.Elapsed.TotalSeconds > 360)
                {
                    UnityEngine.Debug.LogWarning(string.Format("<color=blue>SyncModules: {0} </color>", serializeDataPath));
                    timerToSync.Stop();
                    timerToSync = null;
                    Menu_OnRequestSave(menuBarController, Status.REQUEST_SYNC);
                }
                else
                {
                    UnityEngine.Debug.LogWarning(string.Format("<color=blue>Time till sync: {0} </color>", (360 - (int)timerToSync.Elapsed.TotalSeconds).ToString()));
                }
                UnityEngine.Debug.LogWarning(string.Format("<color=blue>SerializeAllModules: {0} \nSaveProject {1}ms\n ModuleSerialization {2}ms\n AssignID: {3}ms\n SaveDT {4}ms</color>", serializeDataPath, one, two, three, four));
            }
            // This runs even without a save path. Unless a cloud sync is in flight, the status
            // becomes REQUEST_SYNC, which also replaces an ERROR or SYNCED set by the sync request
            // just above.
            if (this.menuBar.Status != MenuBar.Status.CLOUD_SYNCING)
            {
                this.menuBar.Status = MenuBar.Status.REQUEST_SYNC;
            }
        }

        /// <summary>
        /// Also called by the metrics manager's assign-ID hook. The MetricManager argument is not
        /// read. It copies the connection's current attempt, token, course section and rubric
        /// version into the session and writes sessionInfo.xml. DeserializeModules reads that same
        /// file back on continue.
        /// </summary>
        private void RequestSerializeAssignID(MetricManager mM)
        {
            if (CyleTia.CyviNia.serializeDataPath != string.Empty && this.connection != null)
            {
                session.assignment_attempt = this.connection.AssignmentID;
                session.token = this.connection.SessionToken;
                session.course_section_id = this.connection.CourseSectionID;
                if (this.connection is cmWebConnectionInterface_v2)
                {
                    session.rubric_version_id = ((cmWebConnectionInterface_v2)this.connection).RubricVersionID;
                }


                cauSerializer.serializeToFile<cmSessionInfo>(session, CyleTia.CyviNia.serializeDataPath + "/sessionInfo.xml");
            }
            else if (runAuth)
            {
                UnityEngine.Debug.LogError("Cannot serialize sessionInfo. Path or Conneciton is null");
            }
        }


    }
}
