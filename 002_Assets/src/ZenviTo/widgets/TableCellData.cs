/*
 * Holds one table cell's ID, value and row/column position; XML stores the position only as the
 * CellPos string, since Row and Col are ignored.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle.Units;
using Castle.Serialization;
using CyleTia;

namespace CyleTia
{
	[XmlTypeAttribute("CyleTia.Widgets.TableCellData")]
	public class TableCellData : iSerializable
	{
		private Vector2i cell = new Vector2i(0,0);
		
		[XmlIgnoreAttribute]
		public int Row { get { return cell.row; } set { cell.row = value; } }
		
		[XmlIgnoreAttribute]
		public int Col { get { return cell.col; } set { cell.col = value; } }
		
		/// <summary>
		/// Text 3,5 gives Col 3 and Row 5; text 3,x sets Col 3 and then stops, leaving Row
		/// unchanged.
		/// </summary>
		public string CellPos { get { return string.Format ("{0},{1}", Col, Row); } set { string[] splits = value.Split(','); if (splits.Length == 2) { try { Col = int.Parse (splits[0]); Row = int.Parse (splits[1]); } catch (System.Exception e) {} } } }
		public string ID = string.Empty;
		public string Value = string.Empty;		
	}
}
