using System;
using System.Collections.Generic;
using System.Globalization;
using Castle.Units;

namespace Castle
{
	/// <summary>
	/// Lays out Cell children on a grid. cellArray is indexed [column, row], matching Vector2i (x,
	/// y), and is sized columnSizes.Length by rowSizes.Length.
	/// </summary>
	public class Table : Cell
	{
		protected cuiWindow[,] cellArray;
		/// <summary>
		/// addCell loads this layout file as the template for every new cell.
		/// </summary>
		public string CellStyle = "Resources/CaseStudyResources/Layouts/Components/Instances/Tables/TiledCell.xml";
		protected float[] rowSizes = new float[0];
		protected float[] columnSizes = new float[0];
		private dtManager textManager = new dtManager();
		
		protected Table(cuiWindow parent, string name) : base(parent, name)
		{}//end constructor

		/// <summary>
		/// Registers the function that creates type Table to the cuiFactory.
		/// This will allow the Table creation in data driven scripts / files.
		/// </summary>
		public static void registerFactoryMethod()
		{
			cuiFactory.addMakeTypeFunction(
				"Table",
				new cuiFactory.MakeWindowType(makeTable)
				);
		}//end registerFactoryMethod

		/// <summary>
		/// create a Table object with the associated parent based on a WindowDataType name, attributes, and xml children.
		/// </summary>
		/// <returns>A Table object with the passed designations.</returns>
		/// <param name="name">Name you wish the Table to have.</param>
		/// <param name="attributes">
		/// the list of the key/value pairs that relate to the different xml attributes of the document.
		/// These pairs get associates as variables names and values to the window object.
		/// </param>
		/// <param name="children">a list of data types that stores the xmlchild nodes attributes.</param>
		/// <param name="parent">after the window instance is constructed, this will be its parent window.</param>
		public static Table makeTable(
			string name = ""
			, List<cuiAttributePair> attributes = null
			, List<cuiWindowDataType> children = null
			, cuiWindow parent = null
			)
		{	
			Table newtable = new Table(parent, name);
			if(attributes != null)
				newtable.setWindowDataAttributes(attributes);
			return newtable;
		}//end makeTable

		public override Type getUnityType()
		{
			return typeof(Table);
		}//end getUnityType

		//handle parent resize updates
		protected override void onParentSizeChange(cuiWindow sender)
		{
			base.onParentSizeChange(sender);
			//we must call update function because our children are not paired with callbacks when the parent is resized
			Update();
		}//end onParentSizeChange

		//table specific accessors
		public float[] RowSizes
		{
			get
			{
				return rowSizes;
			}//end get
			set
			{
				// Any size change allocates an empty cellArray; Update then re-registers each Cell
				// child at its CellIndex.
				rowSizes = value;
				if(columnSizes != null)
				{
					UnityEngine.Debug.Log ("Row");
					cellArray = new cuiWindow[columnSizes.Length,rowSizes.Length];
				}//end if
				Update();
			}//end set
		}//end RowSizes

		public float[] ColumnSizes
		{
			get
			{
				return columnSizes;
			}//end get
			set
			{
				columnSizes = value;
				if(rowSizes != null)
				{
					UnityEngine.Debug.Log ("Col");
					cellArray = new cuiWindow[columnSizes.Length,rowSizes.Length];
				}//end if
				Update();
			}//end set
		}//end ColumnSizes

		public cuiWindow[,] CellArray
		{
			get
			{
				// Every read runs Update, so reading CellArray also re-applies size and position
				// to each child cell.
				if(cellArray == null)
				{
					cellArray = new cuiWindow[columnSizes.Length,rowSizes.Length];
				}//end if
				Update();
				return cellArray;
			}//end get
			set
			{
				cellArray = value;
				Update();
			}//end set
		}//end CellArray

		//serialized accessors
		public string sRowSizes
		{
			get
			{
				// Joined with commas in the invariant culture, e.g. {0.25, 0.75} becomes
				// "0.25,0.75"; no rows gives "".
				string ret = String.Empty;
				if(rowSizes.Length > 0)
				{
					for(int i = 0; i < rowSizes.Length - 1; i++) 
						ret = ret + rowSizes[i].ToString(CultureInfo.InvariantCulture) + ",";
					ret += rowSizes[rowSizes.Length-1].ToString(CultureInfo.InvariantCulture);
				}//end if
				return ret;
			}//end get
			set
			{
				string[] strs;
				// An empty string means zero rows; a null value throws at Split.
				if(value != String.Empty)
				{
					strs = value.Split(new char[]{','});
				}//end if
				else
				{
					strs = new string[0];
				}//end else
				rowSizes = new float[strs.Length];
				for(int i = 0; i < strs.Length; i++)
				{
					try
					{
						rowSizes[i] = float.Parse(strs[i], CultureInfo.InvariantCulture);
					}//end try
					catch(Exception ex)
					{
						UnityEngine.Debug.LogError("Table cannot parse Row: " + strs[i]);
						throw ex;
					}//end catch
				}//end for
				if(columnSizes != null)
				{
					cellArray = new cuiWindow[columnSizes.Length,rowSizes.Length];
					Update();
				}//end if
			}//end set
		}//end sRowSizes

		public string sColumnSizes
		{
			get
			{
				string ret = String.Empty;
				if(columnSizes.Length > 0)
				{
					for(int i = 0; i < columnSizes.Length - 1; i++) 
						ret = ret + columnSizes[i].ToString(CultureInfo.InvariantCulture) + ",";
					ret += columnSizes[columnSizes.Length-1].ToString(CultureInfo.InvariantCulture);
				}//end if
 				return ret;
			}//end get
			set
			{
				string[] strs;
				if(value != String.Empty)
				{
					strs = value.Split(new char[]{','});
				}//end if
				else
				{
					strs = new string[0];
				}//end else
				// There is no catch here, so a bad entry throws FormatException straight to the
				// caller.
				columnSizes = new float[strs.Length];
				for(int i = 0; i < strs.Length; i++)
				{
					columnSizes[i] = float.Parse(strs[i], CultureInfo.InvariantCulture);
				}//end for
				if(rowSizes != null)
				{
					cellArray = new cuiWindow[columnSizes.Length,rowSizes.Length];
					Update();
				}//end if
			}//end set
		}//end sColumnSizes

		/// <summary>
		/// Sums the widths of columns before index.x and the heights of rows before index.y. With
		/// columnSizes {0.2, 0.3, 0.5}, rowSizes {0.5, 0.5} and index (2, 1), the result is (0.5,
		/// 0.5).
		/// </summary>
		public Vector2f CalcCellPos(Vector2i index)
		{
			float x = 0;
			float y = 0;
			for(int i = 0; i < index.x; i++)
				x += columnSizes[i];
			for(int i = 0; i < index.y; i++)
				y += rowSizes[i];
			return new Vector2f(x,y);
		}//end CalcCellPos

		public override List<cuiAttributePair> getWindowDataAttributes()
		{
			List<cuiAttributePair> RetList = base.getWindowDataAttributes();
			RetList.Add(cuiFactory.makeAttr("RowSizes", sRowSizes));
			RetList.Add(cuiFactory.makeAttr("ColumnSizes", sColumnSizes));
			for(int i = 0; i < columnSizes.Length; i++)
				for(int j = 0; j < rowSizes.Length; j++)
				{
					if(cellArray[i,j] != null)
						RetList.Add(cuiFactory.makeAttr("CellWindow",i + "," + j + ":" + cellArray[i,j].Name));
				}//end for
			return RetList;
		}//end getWindowDataAttributes

		public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes(attributes);
			cuiAttributePair ap = null;
			// RowSizes and ColumnSizes each rebuild cellArray when read, so the grid has both
			// dimensions once both keys have been seen.
			for(int index = 0; index < attributes.Count; index++)
			{
				ap = attributes[index];
				if(ap.Key == "RowSizes")
				{
					sRowSizes = ap.Value;
				}//end RowSizes
				else if (ap.Key == "ColumnSizes")
				{
					sColumnSizes = ap.Value;
				}//end ColumnSizes
			}//end for
		}//end setWindowAttributes

		protected virtual void Update()
		{
			for(int i = 0; i < SubWindows.Count; i++)
			{
				// This is an exact type match, so subclasses of Cell are not laid out or entered
				// in cellArray. A CellIndex outside the current sizes throws.
				if(SubWindows[i].GetType() == typeof(Cell))
				{
					Cell o = (Cell)SubWindows[i];
					Vector2i ci = o.CellIndex;
					o.RelativeSize = new Vector2f(columnSizes[ci.x],rowSizes[ci.y]);
					o.RelativePos = CalcCellPos(ci);
					cellArray[ci.x,ci.y] = o;
				}//end if
			}//end for
		}//end update

		/// <summary>
		/// id is a row index; slots without a cell are null.
		/// </summary>
		public cuiWindow[] GetRow(int id)
		{
			cuiWindow[] ret = new cuiWindow[columnSizes.Length]; 
			for(int i = 0; i < ret.Length; i++)
			{
				ret[i] = cellArray[i,id];
			}//end for
			return ret;
		}//end GetRow

		public cuiWindow[] GetColumn(int id)
		{
			cuiWindow[] ret = new cuiWindow[rowSizes.Length]; 
			for(int i = 0; i < ret.Length; i++)
			{
				ret[i] = cellArray[id,i];
			}//end for
			return ret;
		}//end GetColumn

		public void addCell(int x, int y)
		{
			UnityEngine.Debug.Log(String.Format("Adding Cell({0},{1})", x,y));
			cuiLayoutReader_XML layoutReader = new cuiLayoutReader_XML();
			layoutReader.loadFromResource(CellStyle);
			Cell root = layoutReader.getTopWindow() as Cell;
			root.Name = String.Format("Cell({0},{1})", x,y);
			List<cuiWindowDataType> children = new List<cuiWindowDataType>();

			foreach(cuiWindow win in root.SubWindows)
			{
				children.Add(win.getWindowData());
			}//end foreach

			Cell newRoot = Cell.makeCell(
				String.Format("Cell({0},{1})", x,y),
				root.getWindowDataAttributes(),
				children,
				this);

			cuiLabel cl = root.getWindowByType<cuiLabel>();
			cuiLabel lab = cuiLabel.makeLabel(newRoot,cl.Text,cl.Name);
			lab.setWindowDataAttributes(cl.getWindowDataAttributes());

			// The Guid makes each label's text key unique, so cells do not share one text entry.
			lab.Text = dtText.makeText(String.Format("Cell({0},{1}).Label#{2}",x,y,Guid.NewGuid().ToString()),"Cell Text");

			newRoot.Background = cuiGraphicControl.makeGraphicControl(
				newRoot,
				new KeyValuePair<string, string>("dcdbdb","f0f0f0").Value,
				String.Empty);
			newRoot.addSubWindow(newRoot.Background);

			cuiWindow wmLabel = cuiWindow.makeWindow(newRoot, "Label");
			wmLabel.setWindowDataAttributes(root.getWindowByName("Label").getWindowDataAttributes());
			wmLabel.addSubWindow(lab);

			Border border = Border.makeBorder("Border", root.getWindowByName("Border").getWindowDataAttributes(), null, newRoot);
			newRoot.addSubWindow(border);
			// CellIndex must be set before Update below, which uses it to size, place and record
			// the cell.
			newRoot.CellIndex = new Vector2i(x,y);
			newRoot.TableParent = this;

			newRoot.update();
			newRoot.Show = true;

			update();
			// Runs after the base update so the table's layout is applied last.
			Update();
		}//end addCell

		public void addColumn()
		{
			// Needs at least one column, because the new column copies the last one's width, e.g.
			// "0.5,0.5" becomes "0.5,0.5,0.5". Setting sColumnSizes rebuilds cellArray before
			// cells are added at index length.
			int length = columnSizes.Length;
			sColumnSizes = sColumnSizes + "," + columnSizes[length-1].ToString(CultureInfo.InvariantCulture);
			for(int i = 0; i < rowSizes.Length; i++)
			{
				addCell(length,i);
			}//end for
		}//end addColumn

		public void addRow()
		{
			int length = rowSizes.Length;
			sRowSizes = sRowSizes + "," + rowSizes[length-1].ToString(CultureInfo.InvariantCulture);
			for(int i = 0; i < columnSizes.Length; i++)
			{
				addCell(i,length);
			}//end for
		}//end addRow

		public void removeColumn()
		{
			// Keeps at least one column; the last column's cells are destroyed and its width
			// dropped.
			if(columnSizes.Length - 1 > 0)
			{
				cuiWindow[] windows = GetColumn(columnSizes.Length-1);
				foreach(cuiWindow win in windows)
				{
					win.destroy();
				}//end foreach
				float[] temp = new float[columnSizes.Length-1];
				for(int i = 0; i < temp.Length; i++)
				{	
					temp[i] = columnSizes[i];
				}//end for
				columnSizes = temp;
			}//end if
			else
			{
				UnityEngine.Debug.Log("Cannot have a table with 0 columns");
			}//end else
		}//end removeColumn
		
		public void removeRow()
		{
			// Keeps at least one row; the last row's cells are destroyed and its height dropped.
			if(rowSizes.Length - 1 > 0)
			{
				cuiWindow[] windows = GetRow(rowSizes.Length-1);
				foreach(cuiWindow win in windows)
				{
					win.destroy();
				}//end foreach
				float[] temp = new float[rowSizes.Length-1];
				for(int i = 0; i < temp.Length; i++)
				{	
					temp[i] = rowSizes[i];
				}//end for
				rowSizes = temp;
			}//end if
			else
			{
				UnityEngine.Debug.Log("Cannot have a table with 0 rows");
			}//end else
		}//end removeRow
	}//end Table
}//end Castle
