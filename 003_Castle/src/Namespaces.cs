// Namespaces that files of the three parts name in a `using` line but that no file declares.
// Nothing is used from them: an empty declaration is enough for the `using` to resolve.
// Each line names the files (class names) that have the `using`.
// Left out on purpose (declaring them would change what names bind to; those usings are mended in place instead):
// CyleTia.Resources, CyleTia.Defines, CyleTia.ProgressBar, Cog, Cog.Defines, Cog.Utility.

namespace Castle.ActionStep {}                   // GlossaryController_v1, PeriodicTableController, ReferenceController
namespace Castle.Actions {}                      // PlayReplayWidget_v2, PlayerWidget, PlayerWidget_v1_Popup, PlayerWidget_v2
namespace Castle.Actions.Collection {}           // PlayReplayWidget_v2, PlayerWidget, PlayerWidget_v1_Popup, PlayerWidget_v2
namespace Castle.ActivitySet {}                  // CaseSummaryModel
namespace Castle.Animations {}                   // SimWidget_v2, SimpleBookView, SimpleMenuBarView_Desktop
namespace Castle.Annotations {}                  // CaseSummaryModel_v2
namespace Castle.Appl {}                         // CaseSummaryModel
namespace Castle.AttributeExtension {}           // TableWidget_v2
namespace Castle.Attributes {}                   // cuiGameObjectWindow, cuiGraphicControl, cuiImageSequenceWindow, cuiInputEvent, cuiWindostyle
namespace Castle.Audio {}                        // Case, Case_v2, Case_v3, Chapter, Page
namespace Castle.AutoGen {}                      // cuiWindow_Unity3D
namespace Castle.Calcifer {}                     // cuiGameObjectWindow, cuiGraphicControl, cuiImageSequenceWindow, cuiInputEvent
namespace Castle.Cml {}                          // EventSeqCounterPAGE
namespace Castle.Colors {}                       // cuiColorWindow_Unity3D, cuiTexturedWindow_Unity
namespace Castle.Commons {}                      // cuiMovieTexturedWindow_Unity3D, cuiMovieTexturedWindow_WebGL, cuiRadioButton_Unity3D
namespace Castle.Controllers {}                  // SimWidget_v2
namespace Castle.Core {}                         // cuiWindowAnchor_Unity3DOrtho, cuiWindow_Unity3D
namespace Castle.CyleTia.Data.Comparison {}      // PopUpWidget, PopUpWidget_v2
namespace Castle.Diagnostics {}                  // DragNDropWidget_v2
namespace Castle.Entities {}                     // QuestionAnswerController, QuestionAnswerController_v2
namespace Castle.ErrorSystem {}                  // EventSeqCounterPAGE
namespace Castle.EventSystem {}                  // QuestionAnswerWidget
namespace Castle.Events {}                       // DragNDropWidget_v2, ListSelectionView, QuitView
namespace Castle.Extentions {}                   // cuiWindowAnchor_Unity3DOrtho, cuiWindow_Unity3D
namespace Castle.FSMs {}                         // SingleQuestionMultipleChoiceData
namespace Castle.GESTURE {}                      // Osmosis_TreatmentPredictionsPage, Osmosis_TreatmentSimulationPage
namespace Castle.Generics.Events {}              // PopUpController, PopUpController_v2
namespace Castle.Geom {}                         // cuiBarGraph
namespace Castle.Graph {}                        // Osmosis_PostTreatment_Page, Osmosis_PrioritizedTreatmentsData, Osmosis_TreatmentData, Osmosis_TreatmentHypertonicPage, Osmosis_TreatmentHypotonicPage
namespace Castle.INPUT {}                        // Osmosis_TreatmentPredictionsPage, Osmosis_TreatmentSimulationPage
namespace Castle.IO {}                           // cuiButton, cuiCameraWindow, cuiColorWindow
namespace Castle.IS_OF_TYPE {}                   // Osmosis_TreatmentPredictionsPage, Osmosis_TreatmentSimulationPage
namespace Castle.Interface {}                    // cuiLabel_Unity3D, cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho
namespace Castle.Internet {}                     // M0_TestClickMores, M12_RedBloodCellsPAGE_CODE, M4_ExperimentPAGE_CODE, M9_Question_1_PAGE_CODE, SliderControlUnityAnim_FPS_WIDGET_CODE, StopWatchWIDGET
namespace Castle.Layout {}                       // Osmosis_TreatmentSimulationPage
namespace Castle.Localization {}                 // Guide, Guide_v2, Guide_v3, Section
namespace Castle.Log {}                          // CaseSummaryModel
namespace Castle.Logger {}                       // Book, ProjectConfiguration
namespace Castle.Logic {}                        // SimWidget_v2
namespace Castle.ModelView {}                    // TrackedModuleModel
namespace Castle.Net {}                          // caMaterialPool
namespace Castle.Networking {}                   // Osmosis_TreatmentPredictionsPage, Osmosis_TreatmentSimulationPage
namespace Castle.ObjectExtension {}              // TableWidget_v2, UtilityWidget
namespace Castle.Plugins.iCommands {}            // PlayReplayWidget_v2, PlayerWidget, PlayerWidget_v1_Popup, PlayerWidget_v2
namespace Castle.ProjectCreator {}               // M0_TestClickMores, M12_RedBloodCellsPAGE_CODE, M4_ExperimentPAGE_CODE, M9_Question_1_PAGE_CODE, SliderControlUnityAnim_FPS_WIDGET_CODE, StopWatchWIDGET
namespace Castle.Properties {}                   // PageFileInfo
namespace Castle.SableAPIv2 {}                   // BackgroundMusicAction, BackgroundMusicController, DebugMetricLogger
namespace Castle.SectionBlock {}                 // CasePageCompletedMessage, GuideEndMessage, GuideStartMessage, ProgressBarMessage
namespace Castle.SectionBlock.Messages {}        // CasePageCompletedMessage, GuideEndMessage, GuideStartMessage, ProgressBarMessage
namespace Castle.Serialization.Enums {}          // CasePageCompletedMessage, GuideEndMessage, GuideStartMessage, ProgressBarMessage
namespace Castle.Serialization.Serializable {}   // Project
namespace Castle.Templating {}                   // QuestionAnswer, QuitModel
namespace Castle.Templating.Guide {}             // Page, PageFileInfo, PageRef, QuestionAnswer, QuitModel
namespace Castle.Traversal {}                    // SimWidget_v2
namespace Castle.UI {}                           // Case, Case_v2, Case_v3, Chapter, Osmosis_TreatmentPredictionsPage, Osmosis_TreatmentSimulationPage, Page, PlayerController, PlayerController_v2, PlayerFramesController, PopUpController, PopUpController_v2, QuestionAnswerController, QuestionAnswerController_v2, Section
namespace Castle.UI.Components {}                // PopUpController, PopUpController_v2
namespace Castle.UI.Components.GeneralLayouts {} // PlayerController, PlayerController_v2, PlayerFramesController, QuestionAnswerController, QuestionAnswerController_v2
namespace Castle.UI.Window {}                    // Osmosis_TreatmentPredictionsPage, Osmosis_TreatmentSimulationPage
namespace Castle.Units.Orientation {}            // cuiCameraWindow_Unity
namespace Castle.Utilities.Expressions {}        // cuiGameObjectWindow, cuiGraphicControl, cuiImageSequenceWindow, cuiInputEvent
namespace Castle.Utilities.Mathematics {}        // cuiGameObjectWindow, cuiGraphicControl, cuiImageSequenceWindow, cuiInputEvent
namespace Castle.Utility {}                      // cuiWindowAnchor_Unity3DOrtho, cuiWindow_Unity3D
namespace Castle.Widgets.ButtonControl {}        // QuestionAnswerData, QuestionAnswerData_v2
namespace Castle.Widgets.DynamicFonts {}         // CasePageTester
namespace Castle.XML {}                          // QuestionAnswerController, QuestionAnswerController_v2
namespace Castle.XML.Readers {}                  // QuestionAnswerController, QuestionAnswerController_v2
namespace Castle.XmlData {}                      // CasePageCompletedMessage, GuideEndMessage, GuideStartMessage, ProgressBarMessage
namespace Castle.cdfServer.CDF.Servers {}        // CaseSummaryModel
namespace Castle.cdfServer.Controller {}         // CaseSummaryModel
namespace Castle.cmDebug {}                      // CaseSummaryModel
namespace Castle.cmUtils {}                      // CaseSummaryModel
namespace Castle.cui {}                          // M4_ExperimentPAGE_CODE
namespace Castle.dtSourceManagement {}           // SimWidget
namespace Cogent {}                              // QuestionAnswerWidget_v2, SimViewWidget
namespace CyleTia.Activities {}                  // M4_ExperimentPAGE_CODE
namespace CyleTia.Activities.SerialData {}       // M4_ExperimentPAGE_CODE
namespace CyleTia.EditorLayouts {}               // PageView
namespace CyleTia.Events {}                      // LayoutWidget
namespace CyleTia.Generics {}                    // GeneratedLayoutController
namespace CyleTia.Logging {}                     // PageView
namespace CyleTia.Model {}                       // TrackSelectionController
namespace CyleTia.Models {}                      // BackgroundMusicController, GeneratedLayoutController
namespace CyleTia.ParameterValues {}             // LayoutWidget, LegendWidget
namespace CyleTia.ProjectEditor {}               // M0_TestClickMores, M12_RedBloodCellsPAGE_CODE, M4_ExperimentPAGE_CODE, M9_Question_1_PAGE_CODE, SliderControlUnityAnim_FPS_WIDGET_CODE, SoundControlExtension_CODE, StopWatchWIDGET
namespace CyleTia.Rule {}                        // UnitTestWriter
namespace CyleTia.Support {}                     // GuideWithLegendView
namespace CyleTia.UtilityTypes {}                // Osmosis_TreatmentSimulationPage
namespace CyleTia.Views {}                       // GeneratedLayoutController
namespace CyleTia.Widgets.SerialData {}          // M0_TestClickMores, M12_RedBloodCellsPAGE_CODE, M4_ExperimentPAGE_CODE, M9_Question_1_PAGE_CODE, SliderControlUnityAnim_FPS_WIDGET_CODE, StopWatchWIDGET
namespace CyleTia.WindowMessaging {}             // M0_TestClickMores, M12_RedBloodCellsPAGE_CODE, M4_ExperimentPAGE_CODE, M9_Question_1_PAGE_CODE, SliderControlUnityAnim_FPS_WIDGET_CODE, StopWatchWIDGET
namespace CyleTia.uQuery {}                      // SimView
namespace DG.Tweening {}                         // ScreenshotButton, M0_TestClickMores, M12_RedBloodCellsPAGE_CODE, M4_ExperimentPAGE_CODE, M9_Question_1_PAGE_CODE, Page, PopUpController, PopUpController_v2, SimWidget, SliderControlUnityAnim_FPS_WIDGET_CODE, StopWatchWIDGET; DOTween: using only; nothing of the library is called, the library is not needed
namespace Lanlarix {}                            // QuestionAnswerData_v2
namespace LitJson {}                             // QuestionAnswerWidget; LitJson: using only; nothing of the library is called, the library is not needed
namespace SimpleJSON {}                          // cmWebConnectionSableAPIV2; SimpleJSON: using only; nothing of the library is called, the library is not needed
namespace WelreRia {}                            // Entry, Reference, Section
namespace cLib {}                                // UnitModel
namespace cuiEngine {}                           // cmHTTPPostJSONRequest_ThreadSafe, cmSableAPI_v2
namespace dtTools.Input {}                       // GuideView, ReferenceView, SimView
namespace dtTools.Parsing {}                     // GuideView, SimView
