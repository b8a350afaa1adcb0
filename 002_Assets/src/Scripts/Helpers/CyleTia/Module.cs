/*
 * Maps each module type to its project config, XSD schema and guideline paths, and loads or saves
 * a module's content model as the concrete class for that type. The three static tables are built
 * lazily on first access and hold paths relative to the Unity data folder. The constructors and
 * PathToSchema/PathToGuidelines join those relative paths onto Application.dataPath.
 * setNewPathToModule and the path properties produce PathToModelXML, and deserializeModel joins it
 * onto DirectoryPath to read the file into the private model. serializeModel writes that same
 * model back, so it only acts after a successful deserializeModel.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle.Utilities;

using cPath = Castle.Utilities.UnityPaths;
using cProject = CyleTia.Configuration.DirectoryConfiguration;
using guide = CyleTia.Guide;
using cGuide = CyleTia.Guide.Guide;
using cGuide_v2 = CyleTia.Guide.Guide_v2;
using cGuide_v3 = CyleTia.Guide.Guide_v3;
//using cMap = CyleTia.Guide.ConceptMap; // no such type; unused
//using cPanel = CyleTia.Guide.GuidePanel; // no such type; unused
//using cPort = CyleTia.Guide.Port; // no such type; unused
//using cLink = CyleTia.Guide.Link; // no such type; unused
//using cSimLink = CyleTia.Sim.SimLink; // no such type; unused
//using cSimConstraint = CyleTia.Sim.SimConstraint; // no such type; unused
//using cUrl = CyleTia.Guide.Url; // no such type; unused
//using cNoun = CyleTia.Guide.Noun; // no such type; unused
//using cConstruct = CyleTia.Guide.Construct; // no such type; unused
//using cConcept = CyleTia.Guide.Concept; // no such type; unused
using cPage = CyleTia.Guide.Page;
//using cVerb = CyleTia.Guide.Verb; // no such type; unused
//using cRelation = CyleTia.Guide.Relation; // no such type; unused
using cSim = CyleTia.Sim.Sim;
using cCase = CyleTia.Case.Case;
using cCase_v2 = CyleTia.Case.Case_v2;
using cCase_v3 = CyleTia.Case.Case_v3;
//using cCaseSection = CyleTia.Case.CaseSection; // no such type; unused
//using cCaseEntry = CyleTia.Case.CaseEntry; // no such type; unused
using cGlossary = CyleTia.References.Glossary;
using cSection = CyleTia.References.Section;
using cReference = CyleTia.References.Reference;
using cEntry = CyleTia.References.Entry;
using cPeriodicTable = CyleTia.References.PeriodicTableModel;
//using cSimModule = CyleTia.Sim.SimModule; // no such type; unused
using cBookModel = CyleTia.Book.Book;
using cPage1 = CyleTia.Book.Page;

namespace CyleTia{
	public class Module {
		/// <summary>
		/// The numeric values matter: UndefineModule is 0, so a Module built with the parameterless
		/// constructor has this Type until one is assigned. Each versioned Case and Guide value
		/// selects a different model class, schema and config, but shares the same guideline file
		/// and file prefix.
		/// </summary>
		public enum ModuleType {
			UndefineModule=0
			,CaseModule
			,CaseModule_v2
			,CaseModule_v3
			,GuideModule
			,GuideModule_v2
			,GuideModule_v3
			,SimModule
			,GlossaryModule
			,BookModule
			,PeriodicTableModule
		}
		
		public enum PlayerType {
			CaseModule=0
			,GuideModule
			,SimModule
			,GlossaryModule
			,PeriodicTableModule
		}
		
		private static Dictionary<ModuleType, string> _moduleSchemas;
		private static Dictionary<ModuleType, string> _moduleGuidelines;
		
		[XmlIgnore]
		private string moduleSchemaPath;
		[XmlIgnore]
		private string moduleGuidelinesPath;
		
		public ModuleType Type;
		public cProject DirectoryConfig;
		/// <summary>
		/// Set only by deserializeModel and read by serializeModel; it stays null until a load
		/// succeeds.
		/// </summary>
		private ModuleModel model;
		/// <summary>
		/// Used as the model file's base name by setNewPathToModule, so it must be set before that
		/// call.
		/// </summary>
		public string Name = string.Empty;
		public bool SerializeOnSave = true;
		
		//do not try to serialize this, it is only a utility member for passing the path to a module from a roadmap or sequence
		private string _DirectoryPath = ".";
		
		private static Dictionary<ModuleType, string> _moduleConfigurations = null;
		/// <summary>
		/// Lazily filled on first read with one entry per ModuleType. UndefineModule maps to an
		/// empty string.
		/// </summary>
		public static Dictionary<ModuleType, string> moduleConfigurations {
			get {
				if(_moduleConfigurations == null){
					_moduleConfigurations = new Dictionary<ModuleType, string>();
					//the rel paths have to be transformed with cPath.concat() where used
					_moduleConfigurations.Add (ModuleType.UndefineModule, string.Empty);
					_moduleConfigurations.Add (ModuleType.CaseModule, "BookEditor/Configs/Project/CaseModule.conf");
					_moduleConfigurations.Add (ModuleType.CaseModule_v2, "BookEditor/Configs/Project/CaseModule_v2.conf");
					_moduleConfigurations.Add (ModuleType.CaseModule_v3, "BookEditor/Configs/Project/CaseModule_v3.conf");
					_moduleConfigurations.Add (ModuleType.GuideModule, "BookEditor/Configs/Project/GuideModule.conf");
					_moduleConfigurations.Add (ModuleType.GuideModule_v2, "BookEditor/Configs/Project/GuideModule_v2.conf");
					_moduleConfigurations.Add (ModuleType.GuideModule_v3, "BookEditor/Configs/Project/GuideModule_v3.conf");
					_moduleConfigurations.Add (ModuleType.SimModule, "BookEditor/Configs/Project/SimModule.conf");
					_moduleConfigurations.Add (ModuleType.GlossaryModule, "BookEditor/Configs/Project/GlossaryModule.conf");
					_moduleConfigurations.Add (ModuleType.BookModule, "BookEditor/Configs/Project/BookModule.conf");
					_moduleConfigurations.Add (ModuleType.PeriodicTableModule, "BookEditor/Configs/Project/PeriodicTableModule.conf");
					
				}
				return _moduleConfigurations;
			}
		}
		
		public static Dictionary<ModuleType, string> moduleSchemas{
			get {
				if(_moduleSchemas == null){
					_moduleSchemas = new Dictionary<ModuleType, string>();
					//the rel paths have to be transformed with cPath.concat() where used
					_moduleSchemas.Add (ModuleType.UndefineModule, string.Empty);
					_moduleSchemas.Add (ModuleType.CaseModule, "BookEditor/Configs/Schemas/case.xsd");
					_moduleSchemas.Add (ModuleType.CaseModule_v2, "BookEditor/Configs/Schemas/case_v2.xsd");
					_moduleSchemas.Add (ModuleType.CaseModule_v3, "BookEditor/Configs/Schemas/case_v3.xsd");
					_moduleSchemas.Add (ModuleType.GuideModule, "BookEditor/Configs/Schemas/guide.xsd");
					_moduleSchemas.Add (ModuleType.GuideModule_v2, "BookEditor/Configs/Schemas/guide_v2.xsd");
					_moduleSchemas.Add (ModuleType.GuideModule_v3, "BookEditor/Configs/Schemas/guide_v3.xsd");
					_moduleSchemas.Add (ModuleType.SimModule, "BookEditor/Configs/Schemas/sim.xsd");
					_moduleSchemas.Add (ModuleType.GlossaryModule, "BookEditor/Configs/Schemas/glossary.xsd");
					_moduleSchemas.Add (ModuleType.BookModule, "BookEditor/Configs/Schemas/book.xsd");
					_moduleSchemas.Add (ModuleType.PeriodicTableModule, "BookEditor/Configs/Schemas/periodicTable.xsd");

				}
				return _moduleSchemas;
			}
		}
		
		/// <summary>
		/// Guide and case versions all share one guideline file. SimModule and UndefineModule map
		/// to an empty string, so PathToGuidelines for them is just Application.dataPath plus a
		/// separator.
		/// </summary>
		public static Dictionary<ModuleType, string> moduleGuidelines{
			get {
				if(_moduleGuidelines == null){
					_moduleGuidelines = new Dictionary<ModuleType, string>();
					//the rel paths have to be transformed with cPath.concat() where used
					_moduleGuidelines.Add (ModuleType.UndefineModule, string.Empty);
					_moduleGuidelines.Add (ModuleType.CaseModule, "BookEditor/Configs/Guidelines/caseGuidelines.xml");
					_moduleGuidelines.Add (ModuleType.CaseModule_v2, "BookEditor/Configs/Guidelines/caseGuidelines.xml");
					_moduleGuidelines.Add (ModuleType.CaseModule_v3, "BookEditor/Configs/Guidelines/caseGuidelines.xml");
					_moduleGuidelines.Add (ModuleType.GuideModule, "BookEditor/Configs/Guidelines/guideGuidelines.xml");
					_moduleGuidelines.Add (ModuleType.GuideModule_v2, "BookEditor/Configs/Guidelines/guideGuidelines.xml");
					_moduleGuidelines.Add (ModuleType.GuideModule_v3, "BookEditor/Configs/Guidelines/guideGuidelines.xml");
					_moduleGuidelines.Add (ModuleType.SimModule, string.Empty);
					_moduleGuidelines.Add (ModuleType.GlossaryModule, "BookEditor/Configs/Guidelines/glossaryGuidelines.xml");
					_moduleGuidelines.Add (ModuleType.BookModule, "BookEditor/Configs/Guidelines/bookGuidelines.xml");
					_moduleGuidelines.Add (ModuleType.PeriodicTableModule, "BookEditor/Configs/Guidelines/periodicTableGuidelines.xml");
				}
				return _moduleGuidelines;
			}
		}
		
		/// <summary>
		/// Every versioned Case or Guide type shares its base prefix, for example CaseModule_v3
		/// gives "Case_". The default arm only runs for an integer cast to ModuleType outside the
		/// declared values.
		/// </summary>
		public static string getModuleTypePrefix(ModuleType type){
			switch(type){
			case ModuleType.BookModule: return "Book_";
			case ModuleType.CaseModule: return "Case_";
			case ModuleType.CaseModule_v2: return "Case_";
			case ModuleType.CaseModule_v3: return "Case_";
			case ModuleType.GuideModule: return "Guide_";
			case ModuleType.GuideModule_v2: return "Guide_";
			case ModuleType.GuideModule_v3: return "Guide_";
			case ModuleType.GlossaryModule: return "Glossary_";
			case ModuleType.PeriodicTableModule: return "Periodic_";
			case ModuleType.SimModule: return "Sim_";
			case ModuleType.UndefineModule: return "Undefined_";
			default: return "Default_";
			}
		}
		
		/// <summary>
		/// Leaves Type at UndefineModule and both cached paths null; PathToSchema and
		/// PathToGuidelines recompute them on read.
		/// </summary>
		public Module () {
		}
		
		/// <summary>
		/// Every declared ModuleType has a key in both tables, so the lookups only throw for an
		/// out-of-range cast value. Example: CaseModule_v2 gives Application.dataPath + separator +
		/// "BookEditor/Configs/Schemas/case_v2.xsd".
		/// </summary>
		public Module (ModuleType type) {
			Type = type;
			moduleSchemaPath = Application.dataPath + Path.DirectorySeparatorChar + moduleSchemas[type];
			moduleGuidelinesPath = Application.dataPath + Path.DirectorySeparatorChar + moduleGuidelines[type];
		}
		
		public Module (ModuleType type, string name) {
			Type = type;
			moduleSchemaPath = Application.dataPath + Path.DirectorySeparatorChar + moduleSchemas[type];
			moduleGuidelinesPath = Application.dataPath + Path.DirectorySeparatorChar + moduleGuidelines[type];
			Name = name;
		}
		
		/// <summary>
		/// Builds both XML paths from the new module folder, using the current Type and Name.
		/// Example: Type GuideModule_v3, Name "Intro", folder "Mods/A" gives PathToXML
		/// "Mods/A/Resources/Configs/GuideModule_v3.xml" and PathToModelXML
		/// "Mods/A/Resources/Configs/Intro.xml".
		/// </summary>
		public void setNewPathToModule(string newPathToModule){
			pathToModule = newPathToModule;
			pathToXML = pathToModule 
				+ "/Resources/Configs/" + Type.ToString() + ".xml";
			pathToModelXML = pathToModule 
				+ "/Resources/Configs/"
				+ Name
				+ ".xml";
		}
		
		private string pathToModule;
		private string pathToXML;
		private string pathToModelXML;
		
		public string PathToModule {
			get{
				return pathToModule;
			}
			// Unlike setNewPathToModule, this setter rebuilds only pathToXML and leaves
			// pathToModelXML unchanged.
			set{
				pathToModule = value;
				pathToXML = pathToModule 
					+ "/Resources/Configs/" + Type.ToString() + ".xml";
			}
		}
		
		public string PathToXML {
			get{
				return pathToXML;
			}
			set{
				pathToXML = value;
				// The three GetDirectoryName calls strip the file name, then "Configs", then
				// "Resources". This recovers the module folder when the value follows the layout
				// that PathToModule writes, for example "Mods/A/Resources/Configs/CaseModule.xml"
				// becomes "Mods/A".
				pathToModule = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(pathToXML)));
			}
		}
		
		public string PathToModelXML {
			get{
				return pathToModelXML;
			}
			set{
				pathToModelXML = value;
			}
		}
		
		/// <summary>
		/// Prefixes "Project" and appends "Resources" to the module folder, so it depends on
		/// PathToModule having been set.
		/// </summary>
		public string PathToModuleResources {
			get{
				return cPath.Join("Project", PathToModule, "Resources");
			}
		}
		
		public string PathToSchema {
			get{
				// Recomputed on every read from the current Type, which refreshes the cached field
				// even when the parameterless constructor left it null.
				return moduleSchemaPath = Application.dataPath + Path.DirectorySeparatorChar + moduleSchemas[Type];
			}
		}
		
		public string PathToGuidelines {
			get{
				return moduleGuidelinesPath = Application.dataPath + Path.DirectorySeparatorChar + moduleGuidelines[Type];
			}
		}
		
		/// <summary>
		/// Alias for deserializeModel with the same default mode.
		/// </summary>
		public ModuleModel deserialize(cauSerializer.DeserializeMode mode = cauSerializer.DeserializeMode.File)
		{
			return deserializeModel(mode);
		}

		/// <summary>
		/// The file read is DirectoryPath (default ".") joined with PathToModelXML. The result is
		/// both stored in model and returned, so serializeModel later writes the same object.
		/// </summary>
		public ModuleModel deserializeModel(cauSerializer.DeserializeMode mode = cauSerializer.DeserializeMode.File)
		{
			Debug.Log("<color=yellow>Module.deserializeModel: " + Type.ToString() + " " +  Name + " from: " + cPath.Join(DirectoryPath, PathToModelXML)  + "</color>");
		
			// Picks the concrete model class from Type. UndefineModule matches no branch, so model
			// keeps whatever it held before, which is null on a fresh Module, and that value is
			// what gets initialised or reported below.
			if(Type == ModuleType.GuideModule){
		  		model = cauSerializer.deserialize<cGuide> (
					mode
					, cPath.Join(DirectoryPath, PathToModelXML), null
		  		);
		  	}else if(Type == ModuleType.GuideModule_v2){
		  		model = cauSerializer.deserialize<cGuide_v2> (
					mode
					, cPath.Join(DirectoryPath, PathToModelXML), null
		  		);
		  	}else if(Type == ModuleType.GuideModule_v3){
		  		model = cauSerializer.deserialize<cGuide_v3> (
					mode
					, cPath.Join(DirectoryPath, PathToModelXML), null
		  		);
			}else if(Type == ModuleType.SimModule){
		  		model = cauSerializer.deserialize<cSim> (
					mode
					, cPath.Join(DirectoryPath, PathToModelXML), null
		  		);

        	}else if(Type == ModuleType.CaseModule){
	  			model = cauSerializer.deserialize<cCase> (
					mode
					, cPath.Join(DirectoryPath, PathToModelXML), null
				);
			}else if(Type == ModuleType.CaseModule_v2){
	  			model = cauSerializer.deserialize<cCase_v2> (
					mode
					, cPath.Join(DirectoryPath, PathToModelXML), null
				);
			}else if(Type == ModuleType.CaseModule_v3){
	  			model = cauSerializer.deserialize<cCase_v3> (
					mode
					, cPath.Join(DirectoryPath, PathToModelXML), null
				);
			}else if(Type == ModuleType.GlossaryModule){
			  	model = cauSerializer.deserialize<cGlossary> (
					mode
					, cPath.Join(DirectoryPath, PathToModelXML), null
				);
			}else if(Type == ModuleType.PeriodicTableModule){
	  			model = cauSerializer.deserialize<cPeriodicTable> (
					mode
					, cPath.Join(DirectoryPath, PathToModelXML), null
				);
			}else if(Type == ModuleType.BookModule){
	  			model = cauSerializer.deserialize<cBookModel> (
					mode
					, cPath.Join(DirectoryPath, PathToModelXML), null
				);
			}
			
			// init's return value is ignored here; a non-null model is returned either way.
			if(model != null){
				model.init();
				// A distributed tracked model is given the same DirectoryPath that it was loaded
				// from.
				if(model is DistributedTrackedModuleModel){
					(model as DistributedTrackedModuleModel).DirectoryPath = DirectoryPath;
				}
		  	}else{
		  		// A null model is logged rather than thrown, and null is returned to the caller.
		  		Debug.LogError("Module [" + Name + "] could not be deserialized from directory: " + cPath.Join(DirectoryPath, PathToModelXML));
		  	}
					
		  	return model;
		}
		
		[XmlIgnore]
		public string DirectoryPath{
			get { return _DirectoryPath; }
			set { _DirectoryPath = value; }
		}
		
		/// <summary>
		/// Does nothing until a model has been loaded. The cast in each branch requires model to
		/// still be the class chosen by deserializeModel, so Type must not change between loading
		/// and saving. The v3 Guide and Case models save through their own serialize method, which
		/// takes DirectoryPath and PathToModelXML separately instead of one joined path.
		/// </summary>
		public void serializeModel(){
			if(model != null){
				
		    	if(Type == ModuleType.GuideModule){
		    		cauSerializer.serializeToFile((cGuide)(model), cPath.Join(DirectoryPath, PathToModelXML));
		    	}else if(Type == ModuleType.GuideModule_v2){
		    		cauSerializer.serializeToFile((cGuide_v2)(model), cPath.Join(DirectoryPath, PathToModelXML));
		    	}else if(Type == ModuleType.GuideModule_v3){
		    		((cGuide_v3)(model)).serialize<cGuide_v3>(DirectoryPath, PathToModelXML);
				}else if(Type == ModuleType.SimModule){
		    		cauSerializer.serializeToFile((cSim)(model), cPath.Join(DirectoryPath, PathToModelXML));
					
	        	}else if(Type == ModuleType.CaseModule){
	        		cauSerializer.serializeToFile((cCase)(model), cPath.Join(DirectoryPath, PathToModelXML));
				}else if(Type == ModuleType.CaseModule_v2){
	        		cauSerializer.serializeToFile((cCase_v2)(model), cPath.Join(DirectoryPath, PathToModelXML));
				}else if(Type == ModuleType.CaseModule_v3){
	        		((cCase_v3)(model)).serialize<cCase_v3>(DirectoryPath, PathToModelXML);
				}else if(Type == ModuleType.GlossaryModule){
	        		cauSerializer.serializeToFile((cGlossary)(model), cPath.Join(DirectoryPath, PathToModelXML));
				}else if(Type == ModuleType.PeriodicTableModule){
		        	cauSerializer.serializeToFile((cPeriodicTable)(model), cPath.Join(DirectoryPath, PathToModelXML));
				}else if(Type == ModuleType.BookModule){
		        	cauSerializer.serializeToFile((cBookModel)(model), cPath.Join(DirectoryPath, PathToModelXML));
				}
		    }
		}
   	}
}
