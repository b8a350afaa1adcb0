/*
 * Implements an editor table widget that stores a grid's shape as comma-separated row heights and
 * column widths, per-row and per-column header colour names, and two row-major visibility grids
 * for cell backgrounds and cell labels. Generate or CleanGenerate turns that state into a
 * Castle.Table of Cell windows built from three XML style resources, and returns its window data
 * and label texts. start later binds to the loaded top window and pushes the visibility grids onto
 * its cells, while the layout members forward to a private LayoutModelBase. The display methods
 * toggle visibility by column, either at once or row by row on timers, and rewrite label text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using UnityEngine;

using Castle;
using Castle.Layouts;
using Castle.Serialization;
using Castle.Units;
using Castle.Utilities;

namespace CyleTia
{
	using Generics;
	using Widgets;
	namespace Widgets
	{
		[System.Xml.Serialization.XmlType("CyleTia.Widgets.TableWidget")]
		public class TableWidget : Widget, iTableWidget, LayoutModel
		{
			#region Constructor

			/// <summary>
			/// Defaults the three style properties to XML layout resources, which the generate
			/// methods load for body cells, column headers and row headers; XML deserialisation can
			/// replace these values after construction.
			/// </summary>
			public TableWidget()
			{
				CellStyle = "Resources/CaseStudyResources/Layouts/Components/Instances/Tables/TiledCell.xml";
				ColumnHeaderStyle = "Resources/CaseStudyResources/Layouts/Components/Instances/Tables/TiledCellColumnHeader.xml";
				RowHeaderStyle = "Resources/CaseStudyResources/Layouts/Components/Instances/Tables/TiledCellRowHeader.xml";
				
				// Per-instance colour table keyed by Color name; in each pair the Key paints
				// header cells and the Value paints body cells in the generate methods.
				colorSchemes = new Dictionary<string, KeyValuePair<string, string>> ();
				colorSchemes [Color.TableGrey.ToString()] = new KeyValuePair<string, string> ("dcdbdb", "f0f0f0");
				colorSchemes [Color.RiverBlue.ToString()] = new KeyValuePair<string, string> ("88afc0", "d2e1e6");
				colorSchemes [Color.RiverCyan.ToString()] = new KeyValuePair<string, string> ("88c6bb", "bfddd1");
				colorSchemes [Color.PurpleWell.ToString()] = new KeyValuePair<string, string> ("b28fb9", "d4c2d0");
				colorSchemes [Color.OrangeGround.ToString()] = new KeyValuePair<string, string> ("c9957f", "dfc4b3");
				colorSchemes [Color.ParaquatGreen.ToString()] = new KeyValuePair<string, string> ("99921d", "dedcb5");
				colorSchemes [Color.LeafGreen.ToString()] = new KeyValuePair<string, string> ("7FCE90", "b8deb5");
				colorSchemes [Color.LightGrey.ToString()] = new KeyValuePair<string, string> ("dbdbdb", "f0f0f0");
				colorSchemes [Color.LightGreyGreen.ToString ()] = new KeyValuePair<string, string> ("d3e4d8", "edf4ef");
				colorSchemes [Color.LightGreyRed.ToString ()] = new KeyValuePair<string, string> ("e4d3d5", "f4edee");
				colorSchemes [Color.LightGreyPurple.ToString ()] = new KeyValuePair<string, string> ("b7a3d2", "dbd1e8");
				colorSchemes [Color.LightGreyYellowGreen.ToString ()] = new KeyValuePair<string, string> ("dae4d3", "f1f4ed");
				colorSchemes [Color.LightGreyBlue.ToString ()] = new KeyValuePair<string, string> ("d3dfe4", "edf3f4");
				colorSchemes [Color.Blue_89c7c6.ToString ()] = new KeyValuePair<string, string> ("89c7c6", "d4eaea");
				colorSchemes [Color.Green_88c6bb.ToString ()] = new KeyValuePair<string, string> ("88c6bb", "d2e9e6");
				colorSchemes [Color.Green_89c7a8.ToString ()] = new KeyValuePair<string, string> ("89c7a8", "d3ebe3");
				colorSchemes [Color.Green_8ac7a8.ToString ()] = new KeyValuePair<string, string> ("8ac7a8", "d3eade");
				colorSchemes [Color.Red_cca9a7.ToString ()] = new KeyValuePair<string, string> ("cca9a7", "ecdede");
				colorSchemes [Color.Brown_ccb4a8.ToString ()] = new KeyValuePair<string, string> ("ccb4a8", "ece3de");
				colorSchemes [Color.Brown_ccb9a8.ToString ()] = new KeyValuePair<string, string> ("ccb9a8", "ece5de");
				colorSchemes[Color.White.ToString()] = new KeyValuePair<string, string>("000000", "000000");
				
				 // The name list is static, so it is built by the first constructed instance and
				 // shared by every later one through Colors.
				 if(_colors == null)
				 {
					 var availableColors = System.Enum.GetValues(typeof(TableWidget.Color));
					 List<string> temp = new List<string>();
					 for(int i = 0; i < availableColors.Length; i++)
					 {
						 temp.Add(availableColors.GetValue(i).ToString());
					 }
					 _colors = temp.AsReadOnly();
				 }
			}

			#endregion

			#region Fields

			/// <summary>
			/// Started with this widget in start.
			/// </summary>
			public TableController Controller = new TableController();
			protected Dictionary<string, KeyValuePair<string, string>> colorSchemes;
			/// <summary>
			/// Shared read-only list of every Color name, filled by the first constructor run and
			/// null until then.
			/// </summary>
			public static IList<string> _colors = null;
			/// <summary>
			/// Scratch buffer the ShowCells and ShowLabels getters use while resizing; it holds
			/// nothing between calls.
			/// </summary>
			private bool[][] temp0;
			/// <summary>
			/// Background visibility indexed [row][column], the opposite order to the table's
			/// CellArray, which is [column, row].
			/// </summary>
			private bool[][] showCells;
			/// <summary>
			/// Label visibility, with the same [row][column] layout as showCells.
			/// </summary>
			private bool[][] showLabels;
			/// <summary>
			/// Receives every LayoutModel member; its TopWindow is the table that start binds to.
			/// </summary>
			private LayoutModelBase layout = new LayoutModelBase();
			private iLayoutContainer layoutContainer;

			#endregion

			#region Colours

			/// <summary>
			/// The names, not the numeric values, are what the header colour lists store and what
			/// colorSchemes is keyed by.
			/// </summary>
			public enum Color
			{
				TableGrey,
				RiverBlue,
				RiverCyan,
				
				PurpleWell,
				OrangeGround,
				ParaquatGreen,
				LightGrey,
				LightGreyGreen,
				LightGreyRed,
				LightGreyPurple,
				LightGreyYellowGreen,
				LightGreyBlue,
				
				Blue_89c7c6,
				Green_88c6bb,
				Green_89c7a8,
				Green_8ac7a8,
				Red_cca9a7,
				Brown_ccb4a8,
				Brown_ccb9a8,
				
				LeafGreen,
				
				White
			}

			#endregion

			#region RevealTech

			/// <summary>
			/// AllTogether is the only member, so delayedShowMultipleContentColumns reveals the
			/// whole column range on each tick.
			/// </summary>
			public enum tableRevealTechnique
			{
				AllTogether
			}

			#endregion

			#region Properties

			[XmlIgnore]
			public IList<string> Colors
			{
				get
				{
					return _colors;
				}
			}

			/// <summary>
			/// The table the widget drives: the generate methods set it to a freshly made table and
			/// start sets it to TopWindow. The Apply methods do nothing while it is null.
			/// </summary>
			[XmlIgnore]
			public Castle.Table table;

			[Castle.Serialization.Attribute("EditorHide", "")]
			public string CellStyle { get; set; }

			[Castle.Serialization.Attribute("EditorHide", "")]
			public string ColumnHeaderStyle { get; set; }

			[Castle.Serialization.Attribute("EditorHide", "")]
			public string RowHeaderStyle { get; set; }

			/// <summary>
			/// Style choices are read from the current editor project on each access and copied
			/// into a new list every time.
			/// </summary>
			[XmlIgnore]
			public IList<string> CellStyles
			{
				get
				{
					return EditorProjectController.CurrentProject.TableWidget_CellStyles.ToList();
				}
			}

			[XmlIgnore]
			public IList<string> ColumnHeaderStyles
			{
				get
				{
					return EditorProjectController.CurrentProject.TableWidget_ColumnHeaderStyle.ToList();
				}
			}

			[XmlIgnore]
			public IList<string> RowHeaderStyles
			{
				get
				{
					return EditorProjectController.CurrentProject.TableWidget_RowHeaderStyle.ToList();
				}
			}

			/// <summary>
			/// Lazily creates or reshapes the grid so it is Rows by Columns whenever it is read,
			/// with new slots defaulting to true. For example, a stored 2x2 grid read after Rows
			/// grows to 3 keeps its four values and gains a third row of true entries, and a shrink
			/// drops the excess. The setter stores the array unchecked and pushes it to the table
			/// at once.
			/// </summary>
			[Castle.Serialization.Attribute("EditorHide", "")]
			[System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfBoolean", typeof(System.Boolean[]))]
			[System.Xml.Serialization.XmlArray("ShowCells")]
			public bool[][] ShowCells
			{
				get 
				{
					if(showCells == null)
					{
						showCells = new bool[Rows][];
						for(int i = 0; i < Rows; i++)
						{
							showCells[i] = new bool[Columns]; 
							for(int j = 0; j < Columns; j++)
							{
								showCells[i][j] = true;
							}
						}
					}
					else if(!multiArrayMatch(showCells, Rows, Columns))
					{
						temp0 = new bool[Rows][];
						for(int i = 0; i < Rows; i++)
						{
							temp0[i] = new bool[Columns]; 
							for(int j = 0; j < Columns; j++)
							{
								if(i < showCells.Length && j < showCells[i].Length)
								{
									temp0[i][j] = showCells[i][j];
								}
								else
								{
									temp0[i][j] = true;
								}
							}
						}
						showCells = temp0;
					}
					return showCells;
				}
				set 
				{
					this.showCells = value; 
					ApplyCells();
				}
			}

			/// <summary>
			/// True only when the outer length is x and every inner array has length y.
			/// </summary>
			bool multiArrayMatch<T>(T[][] array, int x, int y)
			{
				if(array.Length != x)
				{
					return false;
				}
				for(int i = 0; i < array.Length; i++)
				{
					if(array[i].Length != y)
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Copies showCells onto each existing cell of the bound table, swapping indices
			/// because CellArray is [column, row]. It reads the field directly rather than the
			/// property, so the grid is not reshaped and must be at least as large as the table.
			/// </summary>
			void ApplyCells()
			{
				if(this.table != null)
				{
					for(int i = 0; i < table.CellArray.GetLength(0); i++)
					{
						for(int j = 0; j < table.CellArray.GetLength(1); j++)
						{
							if(table.CellArray[i, j] != null)
							{
								table.CellArray[i, j].Show = showCells[j][i];
							}
						}
					}
				}
			}

			/// <summary>
			/// Same lazy creation and reshaping as ShowCells, applied to the label grid. Setting it
			/// pushes the values to each cell's child window named Label.
			/// </summary>
			[Castle.Serialization.Attribute("EditorHide", "")]
			[System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfBoolean", typeof(System.Boolean[]))]
			[System.Xml.Serialization.XmlArray("ShowLabels")]
			public bool[][] ShowLabels
			{
				get 
				{
					if(showLabels == null)
					{
						showLabels = new bool[Rows][];
						for(int i = 0; i < Rows; i++)
						{
							showLabels[i] = new bool[Columns]; 
							for(int j = 0; j < Columns; j++)
							{
								showLabels[i][j] = true;
							}
						}
					}
					else if(!multiArrayMatch(showLabels, Rows, Columns))
					{
						temp0 = new bool[Rows][];
						for(int i = 0; i < Rows; i++)
						{
							temp0[i] = new bool[Columns]; 
							for(int j = 0; j < Columns; j++)
							{
								if(i < showLabels.Length && j < showLabels[i].Length)
								{
									temp0[i][j] = showLabels[i][j];
								}
								else
								{
									temp0[i][j] = true;
								}
							}
						}
						showLabels = temp0;
					}
					return showLabels;
				}
				set 
				{
					this.showLabels = value; 
					ApplyLabels();
				}
			}

			/// <summary>
			/// Empty slots, and cells without a Label child, are skipped.
			/// </summary>
			void ApplyLabels()
			{
				if(this.table != null)
				{
					for(int i = 0; i < table.CellArray.GetLength(0); i++)
					{
						for(int j = 0; j < table.CellArray.GetLength(1); j++)
						{
							if(table.CellArray[i, j] != null && table.CellArray[i, j].getWindowByName("Label") != null)
							{
								table.CellArray[i, j].getWindowByName("Label").Show = showLabels[j][i];
							}
						}
					}
				}
			}

			/// <summary>
			/// Does the work of ApplyCells and ApplyLabels in one pass over the table.
			/// </summary>
			public void ApplyAllArrays()
			{
				if(this.table != null)
				{
					for(int i = 0; i < table.CellArray.GetLength(0); i++)
					{
						for(int j = 0; j < table.CellArray.GetLength(1); j++)
						{
							if(table.CellArray[i, j] != null)
							{
								table.CellArray[i, j].Show = showCells[j][i];
								if(table.CellArray[i, j].getWindowByName("Label") != null)
								{
									table.CellArray[i, j].getWindowByName("Label").Show = showLabels[j][i];
								}
							}
						}
					}
				}
			}

			// Row Data
			[Castle.Serialization.Attribute("EditorHide", "")]
			public List<string> RowHeaderColorScheme
			{
				get{ return _RowHeaderColorScheme; }
				set { _RowHeaderColorScheme = value; }
			}

			private List<string> _RowHeaderColorScheme = new List<string>();

			/// <summary>
			/// Setting the comma-separated string goes through RowHeightsList, which stores the
			/// rejoined string and resizes RowHeaderColorScheme. So "2,1,1" gives three rows, while
			/// an empty string gives zero rows and an empty colour list.
			/// </summary>
			[Castle.Serialization.Attribute("EditorHide", "")]
			public string RowHeights
			{
				get { return _RowHeights; } 
				set
				{
					if(value != string.Empty)
					{
						RowHeightsList = new List<string>(value.Split(','));
					}
					else
					{
						RowHeightsList = new List<string>();
					}
				}
			}
			/// <summary>
			/// One row by default, matching the one-entry _RowHeightsList below.
			/// </summary>
			private string _RowHeights = "1";

			// Columns
			[Castle.Serialization.Attribute("EditorHide", "")]
			public List<string> ColumnHeaderColorScheme
			{
				get{ return _ColumnHeaderColorScheme; }
				set { _ColumnHeaderColorScheme = value; }
			}

			private List<string> _ColumnHeaderColorScheme = new List<string>();

			/// <summary>
			/// Parsed the same way as RowHeights; the entry count sets Columns and the number of
			/// column header colours.
			/// </summary>
			[Castle.Serialization.Attribute("EditorHide", "")]
			public string ColumnWidths 
			{ 
				get { return _ColumnWidths; } 
				set
				{
					if(value != string.Empty)
					{
						ColumnWidthsList = new List<string>(value.Split(','));
					}
					else
					{
						ColumnWidthsList = new List<string>();
					}
				}
			}
			private string _ColumnWidths = "1";
			private List<string> _ColumnWidthsList = new List<string>(new string[]{"1"});
			private List<string> _RowHeightsList = new List<string>(new string[]{"1"});

			/// <summary>
			/// The setter copies the input, then pads ColumnHeaderColorScheme with TableGrey or
			/// trims it from the end until there is one name per column, and finally rewrites the
			/// ColumnWidths string. The generate methods rely on this so that
			/// ColumnHeaderColorScheme[x] is valid for every column.
			/// </summary>
			[XmlIgnore]
			public IList<string> ColumnWidthsList
			{
				get { return _ColumnWidthsList; }
				set 
				{ 
					_ColumnWidthsList = new List<string>(value);
					while(ColumnHeaderColorScheme.Count < _ColumnWidthsList.Count)
					{
						ColumnHeaderColorScheme.Add(Color.TableGrey.ToString());
					}
					while(ColumnHeaderColorScheme.Count > _ColumnWidthsList.Count)
					{
						ColumnHeaderColorScheme.RemoveAt(ColumnHeaderColorScheme.Count - 1);
					}
					_ColumnWidths = string.Join(",", new List<string>(value).ToArray());
				}
			}

			/// <summary>
			/// Row counterpart of ColumnWidthsList: it keeps RowHeights and RowHeaderColorScheme in
			/// step with the row count.
			/// </summary>
			[XmlIgnore]
			public IList<string> RowHeightsList
			{
				get { return _RowHeightsList; }
				set 
				{ 
					_RowHeights = string.Join(",", new List<string>(value).ToArray());
					_RowHeightsList = new List<string>(value);
					while(RowHeaderColorScheme.Count < _RowHeightsList.Count)
					{
						RowHeaderColorScheme.Add(Color.TableGrey.ToString());
					}
					while(RowHeaderColorScheme.Count > _RowHeightsList.Count)
					{
						RowHeaderColorScheme.RemoveAt(RowHeaderColorScheme.Count - 1);
					}
				}
			}

			// Dimensions
			[XmlIgnore]
			public int Rows
			{
				// Rows and Columns are derived from the size lists, so a dimension changes only by
				// assigning RowHeights, ColumnWidths or their list forms.
				get { return RowHeightsList.Count; }
			}
			[XmlIgnore]
			public int Columns
			{
				get { return ColumnWidthsList.Count; }
			}

			// Configuration
			[Castle.Serialization.Attribute("EditorHide", "")]
			public bool IncludeColumnHeader
			{
				get { return _IncludeColumnHeader; }
				set { _IncludeColumnHeader = value; }
			}
			/// <summary>
			/// The column header is on by default and the row header is off.
			/// </summary>
			private bool _IncludeColumnHeader = true;

			[Castle.Serialization.Attribute("EditorHide", "")]
			public bool IncludeRowHeader 
			{
				get { return _IncludeRowHeader; }
				set { _IncludeRowHeader = value; }
			}
			private bool _IncludeRowHeader;

			#endregion

			#region Layout Properties

			/// <summary>
			/// Whatever window the wrapped layout has loaded; start and Generate cast it to a
			/// table.
			/// </summary>
			[XmlIgnore]
			public cuiWindow TopWindow
			{
				get
				{
					return layout.TopWindow;
				}
			}

			[XmlIgnore]
			public bool IsLoaded
			{
				get
				{
					return layout.IsLoaded;
				}
			}

			[Castle.Serialization.Attribute("EditorHide", "")]
			public string LayoutPath
			{
				get
				{
					return layout.LayoutPath;
				}
				set
				{
					layout.LayoutPath = value;
				}
			}

			[Castle.Serialization.Attribute("EditorHide", "")]
			public string MainTextPath
			{
				get
				{
					return layout.MainTextPath;
				}
				set
				{
					layout.MainTextPath = value;
				}
			}

			[Castle.Serialization.Attribute("EditorHide", "")]
			public string EtcTextPath
			{
				get
				{
					return layout.EtcTextPath;
				}
				set
				{
					layout.EtcTextPath = value;
				}
			}

			[XmlIgnore]
			public dtSourceManager MainTextManager
			{
				get
				{
					return layout.MainTextManager;
				}
			}

			[XmlIgnore]
			public dtSourceManager EtcTextManager
			{
				get
				{
					return layout.EtcTextManager;
				}
			}

			/// <summary>
			/// Disposes only the wrapped layout; the table built by the generate methods is not
			/// released here.
			/// </summary>
			public override void Dispose()
			{
				layout.Dispose();
			}

			/// <summary>
			/// Returns a new one-element list wrapping TopWindow on each call.
			/// </summary>
			[XmlIgnore]
			public IList<cuiWindow> TopWindows
			{
				get
				{
					return new List<cuiWindow>()
					{
						TopWindow
					};
				}
			}

			/// <summary>
			/// The widget is its own only view.
			/// </summary>
			[XmlIgnore]
			public IList<LayoutModel> Views
			{
				get
				{
					List<LayoutModel> views = new List<LayoutModel>()
					{
						this
					};
					return views;
				}
			}

			public virtual void loadTextSource()
			{
				layout.loadTextSource();
			}

			public virtual void unloadTextSource()
			{
				layout.unloadTextSource();
			}

			public void destroyTopWindow()
			{
				layout.destroyTopWindow();
			}

			/// <summary>
			/// Only one top window exists, so this forwards to destroyTopWindow.
			/// </summary>
			public void destroyTopWindows()
			{
				destroyTopWindow();
			}

			#endregion

			#region Logic

			/// <summary>
			/// Call after the layout has loaded, because this casts TopWindow to a table and reads
			/// its CellArray. If no visibility grid has been set, for example by deserialisation,
			/// both grids are built from the table's own dimensions. The loop then reads through
			/// the properties, which reshape the grids to Rows by Columns before each cell's Show
			/// and its Label's Show are written.
			/// </summary>
			public override void start()
			{
				base.start ();
				Controller.start(this);
				this.table = (TopWindow as Castle.Table);
					
				if(this.showCells == null)
				{
					InitializeArrays();							
				}
				
				for(int i = 0; i < table.CellArray.GetLength(0); i++)
				{
					for(int j = 0; j < table.CellArray.GetLength(1); j++)
					{
						if(table.CellArray[i, j] != null)
						{
							table.CellArray[i, j].Show = ShowCells[j][i];
							if(table.CellArray[i, j].getWindowByName("Label") != null)
							{
								table.CellArray[i, j].getWindowByName("Label").Show = ShowLabels[j][i];
							}
						}
					}
				}
			}

			/// <summary>
			/// Builds all-true grids shaped [rows][columns], taking the row count from CellArray's
			/// second dimension; table must already be set.
			/// </summary>
			void InitializeArrays()
			{
				showCells = new bool[table.CellArray.GetLength(1)][];
				showLabels = new bool[table.CellArray.GetLength(1)][];
				for(int i = 0; i < table.CellArray.GetLength(1); i++)
				{
					showCells[i] = new bool[table.CellArray.GetLength(0)];
					showLabels[i] = new bool[table.CellArray.GetLength(0)];
					for(int j = 0; j < table.CellArray.GetLength(0); j++)
					{
						showCells[i][j] = showLabels[i][j] = true;
					}
				}
			}

			/// <summary>
			/// Builds a brand-new table from the current settings, ignoring any existing cells, and
			/// resets both visibility grids to all true before returning the table's window data.
			/// Each label gets a fresh text key in the etc text manager, made unique by a new GUID,
			/// and every label text is returned in etcText. mainText stays empty.
			/// </summary>
			public bool CleanGenerate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
			{
				Debug.Log ("CleanGenerate");
				// The self-assignment reruns the setter, so ColumnHeaderColorScheme has exactly
				// one entry per column before it is indexed below.
				ColumnWidthsList = ColumnWidthsList;
				mainText = new List<dtTextInterface>();
				etcText = new List<dtTextInterface>();

				int columns = Columns;
				int rows = Rows;
				string rowSizes = RowHeights;
				string columnSizes = ColumnWidths;


				List<cuiAttributePair> aps = new List<cuiAttributePair>();
				aps.Add(new cuiAttributePair("RowSizes", rowSizes));
				aps.Add(new cuiAttributePair("ColumnSizes", columnSizes));

				// RowSizes and ColumnSizes are passed as the comma-separated strings, so the
				// table's grid matches Rows and Columns.
				this.table = Castle.Table.makeTable("Table" + UID, aps, null, null);

				this.table.RelativeSize = new Vector2f (1f, 0.2f);
				this.table.RelativePos = new Vector2f (0f, 0.8f);

				// Each reader loads one style resource. getTopWindow is called once per cell, and
				// each result is cast to Cell and parented to the table.
				cuiLayoutReader_XML cellReader = new cuiLayoutReader_XML ();
				cellReader.loadFromResource(CellStyle);

				cuiLayoutReader_XML columnReader = new cuiLayoutReader_XML();
				columnReader.loadFromResource(ColumnHeaderStyle);

				cuiLayoutReader_XML rowReader = new cuiLayoutReader_XML();
				rowReader.loadFromResource(RowHeaderStyle);

				showCells = new bool[rows][];
				showLabels = new bool[rows][];
				for(int y = 0; y < rows; y++)
				{
					showCells[y] = new bool[columns];
					showLabels[y] = new bool[columns];
				}

				// Walks column by column. With the column header on, row 0 uses the column header
				// style and the column's Key colour. With the row header on, column 0 uses the row
				// header style and the row's Key colour. Every other cell uses the body style and
				// its column's Value colour. Cell (0,0) is left empty when either header is on.
				// For example, 3 columns by 2 rows with both headers makes (1,0) and (2,0) column
				// headers, (0,1) a row header, and (1,1) and (2,1) body cells.
				for(int x = 0; x < columns; x++)
				{
					for(int y = 0; y < rows; y++)
					{
						// The flags are set before the corner check, so even a skipped corner
						// holds true rather than a stale value.
						showCells[y][x] = showLabels[y][x] = true;
						Cell cell = null;
						cuiLabel cLabel = null;
						if(y == 0 && IncludeColumnHeader)
						{
							if(x == 0)
								continue;
							cell = (Cell)columnReader.getTopWindow();
							cLabel = cell.getWindowByType<cuiLabel>();
							// The dictionary indexer throws if a stored scheme name is not one of
							// colorSchemes' keys.
							cell.Background = cuiGraphicControl.makeGraphicControl(null, colorSchemes[ColumnHeaderColorScheme[x]].Key, "");
						}
						else if(x == 0 && IncludeRowHeader)
						{
							if(y == 0)
								continue;
							cell = (Cell)rowReader.getTopWindow();
							cLabel = cell.getWindowByType<cuiLabel>();
							cell.Background = cuiGraphicControl.makeGraphicControl(null, colorSchemes[RowHeaderColorScheme[y]].Key, "");
						}
						else 
						{
							cell = (Cell)cellReader.getTopWindow();
							cLabel = cell.getWindowByType<cuiLabel>();
							cell.Background = cuiGraphicControl.makeGraphicControl(null, colorSchemes[ColumnHeaderColorScheme[x]].Value, "");
						}
						// Name and CellIndex use (column, row), the same order as CellArray.
						cell.Name = string.Format("Cell({0},{1})", x, y);
						cell.Parent = this.table;
						cell.CellIndex = new Vector2i(x, y);
						cell.Show = showCells[y][x];
						cLabel.Text = dtText.makeText(this.EtcTextManager, string.Format("Cell({0},{1}).Label#{2}", x, y, System.Guid.NewGuid().ToString()), "Cell Text");
						etcText.Add(cLabel.Text);
					}
				}
				this.table.update();
				wdt = this.table.getWindowData();
				return true;
			}

			/// <summary>
			/// Works like CleanGenerate, but keeps any cells the loaded top window already has and
			/// builds only the missing ones, so existing label text and backgrounds survive a
			/// resize. Visibility is read through ShowCells, which keeps old flags and defaults new
			/// slots to true, instead of being reset.
			/// </summary>
			public bool Generate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
			{
				Debug.Log ("Generate");
				ColumnWidthsList = ColumnWidthsList;
				mainText = new List<dtTextInterface>();
				etcText = new List<dtTextInterface>();
				
				int columns = Columns;
				int rows = Rows;
				string rowSizes = RowHeights;
				string columnSizes = ColumnWidths;
				
				
				List<cuiAttributePair> aps = new List<cuiAttributePair>();
				aps.Add(new cuiAttributePair("RowSizes", rowSizes));
				aps.Add(new cuiAttributePair("ColumnSizes", columnSizes));
				
				
				this.table = Castle.Table.makeTable("Table" + UID, aps, null, null);
				
				this.table.RelativeSize = new Vector2f (1f, 0.2f);
				this.table.RelativePos = new Vector2f (0f, 0.8f);

				cuiLayoutReader_XML cellReader = new cuiLayoutReader_XML ();
				cellReader.loadFromResource(CellStyle);

				cuiLayoutReader_XML columnReader = new cuiLayoutReader_XML();
				columnReader.loadFromResource(ColumnHeaderStyle);

				cuiLayoutReader_XML rowReader = new cuiLayoutReader_XML();
				rowReader.loadFromResource(RowHeaderStyle);

				// This local shadows the field: it is the loaded layout's table and supplies the
				// existing cells, while this.table is the new table they are reparented into.
				Castle.Table table = TopWindow as Castle.Table;
				table.update();
				for(int x = 0; x < columns; x++)
					for(int y = 0; y < rows; y++)
					{
						
						Cell cell = null;
						cuiLabel cLabel = null;
						// Indices are checked against the old table's size lists, so a grown grid
						// falls through to creating a new cell.
						if(x < table.ColumnSizes.Length && y < table.RowSizes.Length && table.CellArray[x, y] != null)
						{
							cell = (table.CellArray[x, y] as Cell);
							cLabel = cell.getWindowByType<cuiLabel>();
						}
						// Only newly built cells get a fresh GUID-keyed label text and a
						// background from the colour table; reused cells keep theirs.
						if(cell == null)
						{
							if(y == 0 && IncludeColumnHeader)
							{
								if(x == 0)
									continue;
								cell = (Cell)columnReader.getTopWindow();
								cLabel = cell.getWindowByType<cuiLabel>();
								cLabel.Text = dtText.makeText(this.EtcTextManager, string.Format("Cell({0},{1}).Label#{2}", x, y, System.Guid.NewGuid().ToString()), "Cell Text");
								cell.Background = cuiGraphicControl.makeGraphicControl(null, colorSchemes[ColumnHeaderColorScheme[x]].Key, "");
							}
							else if(x == 0 && IncludeRowHeader)
							{
								if(y == 0)
									continue;
								cell = (Cell)rowReader.getTopWindow();
								cLabel = cell.getWindowByType<cuiLabel>();
								cLabel.Text = dtText.makeText(this.EtcTextManager, string.Format("Cell({0},{1}).Label#{2}", x, y, System.Guid.NewGuid().ToString()), "Cell Text");
								cell.Background = cuiGraphicControl.makeGraphicControl(null, colorSchemes[RowHeaderColorScheme[y]].Key, "");
								
							}
							else 
							{
								cell = (Cell)cellReader.getTopWindow();
								cLabel = cell.getWindowByType<cuiLabel>();
								cLabel.Text = dtText.makeText(this.EtcTextManager, string.Format("Cell({0},{1}).Label#{2}", x, y, System.Guid.NewGuid().ToString()), "Cell Text");
								cell.Background = cuiGraphicControl.makeGraphicControl(null, colorSchemes[ColumnHeaderColorScheme[x]].Value, "");
							}
							cell.Name = string.Format("Cell({0},{1})", x, y);
						}
						
						cell.Parent = this.table;
						cell.CellIndex = new Vector2i(x, y);
						cell.Show = ShowCells[y][x];
						// Reused cells without a label contribute no text.
						if(cLabel != null)
						{
							etcText.Add(cLabel.Text);
						}
					}
				this.table.update();
				wdt = this.table.getWindowData();
				return true;
			}

			


			[XmlIgnore]
			public iLayoutContainer LayoutContainer
			{
				get
				{
					return layoutContainer;
				}
				set
				{
					layoutContainer = value;
				}
			}

			[XmlIgnore]
			public int LayoutContainerXMLParent
			{
				get{ return 4; }
			}

			[XmlIgnore]
			public System.Type LayoutContainerType
			{
				get
				{
					return typeof(ContainerModel);
				}
			}


			#region Display Logic


			// Shows/Hides label for all items in a given column
			public void showContentColumns(int column, bool show, bool applyToHeader = false)
			{
				// Starts at row 1 unless applyToHeader is set, so the header row's label keeps its
				// state. Reading through ShowLabels reshapes the grid first, and column must be
				// below Columns.
				for(int i = applyToHeader ? 0 : 1; i < Rows; i++)
				{
					ShowLabels[i][column] = show;
				}
				ApplyLabels();
			}

			// Only works for columns currently
			public void delayedShowContentColumns(int column, bool show, float delay, bool applyToHeader = false)
			{
				// Schedules one timer per affected row, the i-th firing after delay*(i+1). Every
				// callback shares the captured lIndex, using it and then advancing it, so rows
				// change one at a time in the order the callbacks run. For example, with 4 rows, a
				// delay of 0.5 and no header, three timers fire at 0.5, 1.0 and 1.5 and change
				// rows 1, 2 and 3.
				SimpleMainThreadTimer[] timers = new SimpleMainThreadTimer[applyToHeader ? Rows : Rows - 1];
				int lIndex = applyToHeader ? 0 : 1;
				for(int i = 0; i < timers.Length; i++)
				{
					timers[i] = new SimpleMainThreadTimer(delay * (i + 1), delegate() {
						
						ShowLabels[lIndex][column] = show;
						ApplyLabels();
						lIndex++;
					}
					);
					timers[i].start();
				}
			}

			public void delayedShowMultipleContentColumns(int firstColumn, int lastColumn, bool show, float delay, TableWidget.tableRevealTechnique reveal, bool applyToHeader = false)
			{
				// Staggered like delayedShowContentColumns, but each tick sets columns firstColumn
				// through lastColumn inclusive in the current row.
				SimpleMainThreadTimer[] timers = new SimpleMainThreadTimer[applyToHeader ? Rows : Rows - 1];
				int lIndex = applyToHeader ? 0 : 1;
				for(int i = 0; i < timers.Length; i++)
				{
					timers[i] = new SimpleMainThreadTimer(delay * (i + 1), delegate() {
						
						switch(reveal)
						{
							case TableWidget.tableRevealTechnique.AllTogether:
								for(int j = firstColumn; j < lastColumn + 1; j++)
								{
									ShowLabels[lIndex][j] = show;
								}
								break;
							default:
								break;
						}
						ApplyLabels();
						lIndex++;
					}
					);
					timers[i].start();
				}
			}

			/// <summary>
			/// applyToHeader only decides whether the header row's label changes; backgrounds are
			/// set for every row, header included.
			/// </summary>
			public void showBackgroundColumns(int column, bool show, bool applyToHeader = true)
			{
				if(applyToHeader)
				{
					ShowLabels[0][column] = show;
					ApplyLabels();
				}
				for(int i = 0; i < Rows; i++)
				{
					ShowCells[i][column] = show;
				}

				ApplyCells();
			}

			public void delayedShowBackgroundColumns(int column, bool show, float delay, bool applyToHeader = true)
			{
				// Staggered like delayedShowContentColumns but for backgrounds; applyToHeader
				// defaults to true here, so row 0 is included unless the caller says otherwise.
				SimpleMainThreadTimer[] timers = new SimpleMainThreadTimer[applyToHeader ? Rows : Rows - 1];
				int lIndex = applyToHeader ? 0 : 1;
				for(int i = 0; i < timers.Length; i++)
				{
					timers[i] = new SimpleMainThreadTimer(delay * (i + 1), delegate() {
						
						ShowCells[lIndex][column] = show;
						ApplyCells();
						lIndex++;
					}
					);
					timers[i].start();
				}
			}

			/// <summary>
			/// Arguments are (column, row) in CellArray order. They are not range-checked here, so
			/// they must lie inside the table, and table must already be bound.
			/// </summary>
			public void ChangeContentValue(int xIndex, int yIndex, string newValue)
			{
				if(table.CellArray[xIndex, yIndex] != null)
				{
					cuiLabel cLabel = table.CellArray[xIndex, yIndex].getWindowByType<cuiLabel>();
					if(cLabel != null)
					{
						cLabel.Text.RawValue = newValue;
					}
				}
			}

			/// <summary>
			/// Writes newValues[i] into row i of one column. Extra values are ignored, rows beyond
			/// the array keep their text, and an out-of-range column returns without any change.
			/// </summary>
			public void ChangeContentValue(int columnIndex, string[] newValues)
			{
				if(table.CellArray.GetLength(0) <= columnIndex)
				{
					return;
				}
				for(int i = 0; i < table.CellArray.GetLength(1); i++)
				{
					if(i < newValues.Length)
					{
						ChangeContentValue(columnIndex, i, newValues[i]);
					}
				}
			}

			/// <summary>
			/// Applies only where newValues, indexed [column, row] like CellArray, overlaps the
			/// table; cells outside either range keep their text.
			/// </summary>
			public void ChangeContentValue(string[, ] newValues)
			{
				for(int i = 0; i < table.CellArray.GetLength(0); i++)
				{
					for(int j = 0; j < table.CellArray.GetLength(1); j++)
					{
						if(i < newValues.GetLength(0) && j < newValues.GetLength(1))
						{
							ChangeContentValue(i, j, newValues[i, j]);
						}
					}
				}
			}

			#endregion

			#endregion
		}
	}
}
