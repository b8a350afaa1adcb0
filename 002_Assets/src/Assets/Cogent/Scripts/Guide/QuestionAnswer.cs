/*
 * Abstract module data that keeps a history of text revisions and tracks the current one. Every
 * revision added to the observed list becomes the current text through the Added handler.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

using Castle.Generics;
using Castle.Templating;
using Castle.Templating.Guide;
using Castle.Utilities;
using Castle;
using CyleTia;

namespace CyleTia {
	// this has to be public or the controller loader cant find it via reflection. 
	[XmlType("CyleTia.QuestionAnswerModuleData")]
	public abstract class QuestionAnswerModuleData : ModuleData
	{
		/// <summary>
		/// Revision history. Each entry is one version of the text, held as a list of strings.
		/// </summary>
		ObservedList<List<string>> revisions = new ObservedList<List<string>>();
		List<string> currentText = new List<string>();
		public QuestionAnswerModuleData (){
			if(revisions.Count > 0) {
				currentText = revisions[revisions.Count-1];
			}
			// After this subscription, every later Add to this list makes the added revision the
			// current text.
			revisions.Added += OnAddItem;
		}
		
		public QuestionAnswerModuleData (string name) : base(name) {
			if(revisions.Count > 0) {
				currentText = revisions[revisions.Count-1];
			}
			revisions.Added += OnAddItem;
		}

		[XmlArrayItem("Revision")]
		[XmlArray("Revisions")]
		[Castle.Serialization.Attribute("EditorHide","",(System.Type)null)]
		public ObservedList<List<string>> Revisions {
			get{
				return revisions;
			}
			set{
				revisions = value;
			}
		}
		
		[Castle.Serialization.Attribute("EditorHide","",(System.Type)null)]
		public List<string> CurrentText {
			get{
				return currentText;
			}
			set{
				currentText = value;
			}
		}

		/// <summary>
		/// The newest added revision becomes CurrentText by reference, so later edits to that list
		/// show through CurrentText.
		/// </summary>
		void OnAddItem(List<string> item)
		{
			currentText = item;
		}
	}
}
