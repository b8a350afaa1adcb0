using UnityEngine;
using System.Collections;
using ObjectPath = Castle.Generics.ObjectPath;

namespace CyleTia {
	public class PathUtility {
	
		public PathUtility() {
		}
		
		public static object getObject(ObjectPath objectPath, iUnitModel unit){
			if(objectPath == null || (string)objectPath == string.Empty){
				return null;
			}
			
			try{
				string[] paths = ((string)objectPath).Split(Castle.Generics.ObjectPath.DelimList);
				iUnitModel foundUnit = unit; 
				
				Castle.cuiWindow top = unit.TopWindow;
				Widget widget = null;
				BlockCondition block = null;
				ModuleData data = null;
				object result = null;
				string curPath =  string.Empty;
					
				for(int i = 0; i < paths.Length; i++){	
					curPath = paths[i];
				
					//some of these tests are suspect, but are here to parse what we know
					//will be common usages, e.g. "module://" + unit.Module.UID
					//in these cases we ASSUME the page is in this module context
					if(curPath.StartsWith("module://")){
						// Sets result only when the UID matches the calling unit's own module; a
						// different UID leaves result as it was. This check sits outside the
						// else-if chain below and does not change foundUnit.
						if(curPath.Substring("module://".Length) == unit.Module.UID){
							result = unit.Module;
						}
					}

					// Looks up the sim in the calling unit's module; this cast requires unit to be
					// a UnitModel.
					if(curPath.StartsWith("sim://")){
						result = CyleTia.Sim.SimManager.getSimByName(
							curPath.Substring("sim://".Length)
							, ((UnitModel)(unit)).Module
						);
					}else
					if(curPath.StartsWith("page://")){
						((ContainerModel)(foundUnit.Container)).Module.tryGetUnit(curPath.Substring("page://".Length), out foundUnit);
						result = foundUnit;
					}else
					if(curPath.StartsWith("widget://")){
						widget = foundUnit.getWidgetByUID(curPath.Substring("widget://".Length));
						result = widget;
					}else
					if(curPath.StartsWith("block://")){
						block = foundUnit.getBlockByUID(curPath.Substring("block://".Length));
						result = block;
					}else
					if(curPath.StartsWith("data://")){
						data = unit.Module.getModuleDataByUID(curPath.Substring("data://".Length));
						if(data == null){
							data = unit.Module.getModuleDataByName(curPath.Substring("data://".Length));
						}
						result = data;
					}else
					if(curPath.StartsWith("member://")){
						string memberStr = curPath.Substring("member://".Length);
						// A null result at this point makes GetType throw; the catch below turns
						// that into a logged error and a null return. When neither a property nor
						// a field has this name, result keeps the object it already held.
						System.Reflection.PropertyInfo member = result.GetType().GetProperty(memberStr);
						System.Reflection.FieldInfo memberF = result.GetType().GetField(memberStr);
						
						// A property takes precedence over a field of the same name.
						if (member != null) {
							result = member.GetValue(result, null as object[]);
						} else if (memberF != null) {
							result = memberF.GetValue(result);
						} else {
							UnityEngine.Debug.LogWarning(result.GetType().ToString() + " does not have an object member called: " + memberStr + " observedEventPath: " + (string)objectPath);
						}
					}else
					if(curPath.StartsWith("memberItem://")){
						string memberItemStr = curPath.Substring("memberItem://".Length);		
						object memberItemObject = null;

						// If result is not a list, this segment leaves result unchanged. For a
						// list, the first element that has a globally unique ID equal to the given
						// value is chosen, and no match sets result to null.
						if(result is System.Collections.IList){
							//we should do a shallow search
							System.Collections.IList thisList = (result as System.Collections.IList);
							for(int j = 0; j < thisList.Count; j++){
								if((thisList[j] is Castle.iGloballyUniqueID) && 
									((Castle.iGloballyUniqueID)(thisList[j])).UID == memberItemStr){
									memberItemObject = (thisList[j] as Castle.iGloballyUniqueID);
									break;
								}
							}
							result = memberItemObject;
						}
					}
					else
					//handle window as a special case where isn't a UID but instead as a path
					if(curPath.StartsWith("window://")){
						// Window paths are resolved from the parent of foundUnit's top window;
						// without a parent the method returns null before trying.
						if(foundUnit.TopWindow.Parent == null){
							Debug.LogWarning("PathUtility.getObject could not get path to object (null TopWindow.parent): " + (string)objectPath);
							return null;
						}
						top = foundUnit.TopWindow.Parent.getWindowByPath(curPath.Substring("window://".Length), true, false);
						result = top;
					}
				}
				return result;
			}catch(System.Exception e){
				Debug.LogError(objectPath.str + ": " + e.Message + "\n" + e.StackTrace);
				return null;
			}
		}
		
		public static ObjectPath getPath(Castle.cuiWindow from, Castle.cuiWindow to){
			ObjectPath path = "window://" + from.getPathToAnyRelative(to).str;
			return path;
		}

		public static ObjectPath getPath(Page page){
			ObjectPath path = "page://" + page.UID;
			return path;
		}
		
		public static ObjectPath getPath(ModuleData data){
			ObjectPath path = "data://" + data.UID;
			return path;
		}

		public static ObjectPath getPath(Page page, Widget widget){
			// Builds a two-segment path in the same order getObject walks it: the page first, then
			// the widget inside it.
			ObjectPath path = "page://" + page.UID + "#widget://" + widget.UID;
			return path;
		}

		public static ObjectPath getPath(Widget widget){
			ObjectPath path = "widget://" + widget.UID;
			return path;
		}

		public static ObjectPath getPath(ModuleModel moduleModel){
			ObjectPath path = "module://" + moduleModel.UID;
			return path;
		}

		public static ObjectPath getPath(ModuleModel moduleModel, string memberName){
			ObjectPath path = "module://" + moduleModel.UID + "#member://" + memberName;
			return path;
		}
		
		public static ObjectPath getPath(ModuleModel moduleModel, string memberName, string memberItemID){
			ObjectPath path = "module://" + moduleModel.UID + "#member://" + memberName + "#memberItem://" + memberItemID;
			return path;
		}
		
		public static ObjectPath getPath(Page page, string memberName){
			ObjectPath path = "page://" + page.UID + "#member://" + memberName;
			return path;
		}
		
		public static ObjectPath getPath(Page page, string memberName, string memberItemID){
			ObjectPath path = "page://" + page.UID + "#member://" + memberName + "#memberItem://" + memberItemID;
			return path;
		}

		public static ObjectPath getPath(Widget widget, string memberName){
			ObjectPath path = "widget://" + widget.UID + "#member://" + memberName;
			return path;
		}

		public static ObjectPath getPath(Widget widget, string memberName, string memberItemID){
			ObjectPath path = "widget://" + widget.UID + "#member://" + memberName + "#memberItem://" + memberItemID;
			return path;
		}

		public static string getObservedEventPath(Page page, Widget widget, string eventMemberName){
			string path = "page://" + page.UID + "#widget://" + widget.UID + "#event://"  + eventMemberName;
			return path;
		}
		
		public static string getObservedEventPath(Page page, string eventMemberName){
			string path = "page://" + page.UID + "#event://"  + eventMemberName;
			return path;
		}
		
		public static string getObservedEventPath(ModuleModel moduleModel, string eventMemberName){
			string path = "module://" + moduleModel.UID + "#event://"  + eventMemberName;
			return path;
		}
		
		public static string getObservedEventPath(Widget widget, string eventMemberName){
			string path = "widget://" + widget.UID + "#event://"  + eventMemberName;
			return path;
		}
		
		public static string getObservedEventPath(Page page, string memberName, string eventMemberName){
			string path = "page://" + page.UID + "#member://" + memberName + "#event://"  + eventMemberName;
			return path;
		}
		
		public static string getObservedEventPath(Page page, string memberName, string memberItemID, string eventMemberName){
			string path = "page://" + page.UID + "#member://" + memberName + "#memberItem://" + memberItemID + "#event://"  + eventMemberName;
			return path;
		}
		
		public static string getObservedEventPath(Widget widget, string memberName, string eventMemberName){
			string path = "widget://" + widget.UID + "#member://" + memberName + "#event://"  + eventMemberName;
			return path;
		}
		
		public static string getObservedEventPath(Widget widget, string memberName, string memberItemID, string eventMemberName){
			string path = "widget://" + widget.UID + "#member://" + memberName + "#memberItem://" + memberItemID + "#event://"  + eventMemberName;
			return path;
		}
		
		public static string getObservedEventPath(BlockCondition block, string eventMemberName){
			string path = "block://" + block.UID + "#event://"  + eventMemberName;
			return path;
		}
		
		public static Castle.Generics.ObservableEventBase getEvent(string observedEventPath, iUnitModel unit){

			// A string without "://" cannot hold a segment prefix and returns null before any
			// lookup.
			if(observedEventPath == null || observedEventPath == string.Empty || !observedEventPath.Contains("://")){
				return null;
			}
		
			Castle.Generics.ObservableEventBase observable = null;

			// Any path with this prefix returns one shared static event, whatever the rest of the
			// path holds.
			if(observedEventPath.StartsWith("simclickable://")){
				observable = CyleTia.SimClickable.OnSimActionEvent;
				return observable;
			}
			
			// Splits on '#' only to find the event segment; the object itself is resolved from the
			// whole path by getObject.
			string[] paths = observedEventPath.Split('#');
			
			object orphan = getObject((ObjectPath)observedEventPath, unit);
			
			string eventPath = string.Empty;
			int memberItemIndex = -1;
			for(int i = paths.Length-1; i >= 0; i--){
				if(paths[i].StartsWith("event://")){
					eventPath = paths[i].Substring("event://".Length);
					
					//check for member item
					if(i != paths.Length-1){
						memberItemIndex = System.Convert.ToInt32(paths[i+1]);
					}
					
					break;
				}
			}
		
			if(orphan != null){
				System.Reflection.PropertyInfo memberProp = orphan.GetType().GetProperty(eventPath);
				System.Reflection.FieldInfo memberField = orphan.GetType().GetField(eventPath);
				
				if(memberProp != null){
					if(memberItemIndex != -1){						
						System.Collections.IList collection = (System.Collections.IList)memberProp.GetValue(orphan, null);
						
						observable = (Castle.Generics.ObservableEventBase)((System.Collections.IList)collection)[memberItemIndex]; 
					}else{
						// Without an index, a property whose type implements IList yields null
						// with no warning. A non-list value must be an ObservableEventBase or the
						// cast throws.
						if(memberProp.PropertyType.GetInterface("IList") == null){
							observable = (Castle.Generics.ObservableEventBase)memberProp.GetValue(orphan, null);
						}
					}
				}else if(memberField != null){
					if(memberItemIndex != -1){						
						System.Collections.IList collection = (System.Collections.IList)memberField.GetValue(orphan);
						
						observable = (Castle.Generics.ObservableEventBase)collection[memberItemIndex]; 
					}else{
						// The field branch does no IList check, so the field's value must itself
						// be an ObservableEventBase.
						observable = (Castle.Generics.ObservableEventBase)memberField.GetValue(orphan);
					}
				}else{
					Debug.LogWarning(orphan.GetType().ToString() + " does not have an observable event called: " + eventPath + " observedEventPath: " + observedEventPath);
				}
			}else{
				Debug.LogError("CyleTia.PathUtility.getEvent could not complete path to object: " + observedEventPath);
			}
			return observable;
		}
	}
}
