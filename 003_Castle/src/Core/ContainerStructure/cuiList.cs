/*
 * Holds an ordered list of label/value pairs and one selected index; a line's index is its
 * insertion position. Subclasses draw the lines and call sendLineSelected to notify listeners. The
 * selected label and value fall back to an empty string or null while no valid line is selected.
 */
using System;
using System.Collections.Generic;
using Castle.Units;
using UnityEngine;

namespace Castle {
	/*
	 * Description: Most abstract cuiList you will ever see.
	 */
	public class cuiList : cuiWindow
	{
		/*
		 * Source dealer
		 */
		public static cuiList makeList(cuiWindow parent = null, string name = "")
		{
			return null;
		}
		
		/// <summary>
		/// -1 means no selection, and the SelectedLine setter cannot set it back to -1.
		/// </summary>
		protected int selectedLine = -1;
		protected List<KeyValuePair<dtTextInterface, object>> list = new List<KeyValuePair<dtTextInterface, object>>();
		
		/*
		 * Ctor
		 */
		protected cuiList(cuiWindow parent = null, string name = "") : base (parent, name)
		{
		}
		
		/*
		 * Redefined functions
		 */
		// Every list should have their own Draw method and define here
		public void draw (int id) {
			// The id argument is ignored.
			draw ();
		}
		
		/*
		 * Add Line event
		 */
		public void addLine(dtTextInterface label, object val)
		{
			list.Add (new KeyValuePair<dtTextInterface, object>(label, val));
		}
		public void addLine(string label, object val) 
		{
			// The string overload wraps the label in a new dtText before storing it.
			dtTextInterface lab = dtText.makeText(null, string.Empty, label);
			list.Add (new KeyValuePair<dtTextInterface, object>(lab, val));
		}
		
		/*
		 * Callbacks
		 */
		public delegate void OnLineSelected();
		public event OnLineSelected LineSelected;
		protected void sendLineSelected()
		{
			if(LineSelected != null) {
				LineSelected();
			}
		}
		
		/*
		 * cuiList Getters/Setters
		 */
		public int SelectedLine {
			get {
				return selectedLine;
			}
			set {
				// Out-of-range values, including -1, are ignored and the previous selection is
				// kept.
				if( value >= 0 && value < list.Count) {
					selectedLine = value;
				}
			}
		}
		
		public string SelectedLabel {
			get {
				// With selectedLine at -1 the indexer throws, and the catch turns that into
				// string.Empty; a null label ends up here too.
				try {
					KeyValuePair<dtTextInterface, object> line = list[SelectedLine];
					return line.Key.Value;
				}
				catch(Exception) {
					return string.Empty;
				}
			}
		}
		
		public object SelectedValue {
			get {
				try {
					KeyValuePair<dtTextInterface, object> line = list[SelectedLine];
					return line.Value;
				}
				catch(Exception) {
					return null;
				}
			}
		}
	}
}
