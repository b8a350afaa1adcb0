/*
 * Configures and builds a grid-style table widget for an editor project. Comma-separated row
 * heights and column widths set the grid size, and per-row and per-column color scheme names pick
 * the header and content backgrounds. Two row-by-column boolean arrays record which cells and
 * which cell labels are shown. Generate and CleanGenerate turn these settings into a new Table of
 * Cell windows and return its window data plus the label texts they created. start attaches to the
 * built table and pushes the visibility arrays onto its cells, and the show and ChangeContentValue
 * methods then change visibility or label text, some of them row by row on timers. The visibility
 * arrays are indexed [row][column], while the table's CellArray is indexed [column, row].
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Castle.Utilities;
using Castle;
using Castle.Generics;
using Castle.Serialization;
using Castle.Units;
using System.Xml.Serialization;
using Castle.ObjectExtension;
using Castle.AttributeExtension;
//using Attribute = Castle.Serialization.Attribute;
using Delegate = Castle.Generics.Delegate;

namespace CyleTia.Widgets
{
    /// <summary>
    /// Serialized under this fixed XML type name; members marked XmlIgnore are not written and are
    /// rebuilt from the serialized strings and arrays.
    /// </summary>
    [XmlType("CyleTia.Widgets.TableWidget_v2")]
    public class TableWidget_v2 : PopUpWidget_v2
    {
        /// <summary>
        /// Shared by all instances and filled once, by the first constructor call that finds it
        /// null. It maps each color name to its primary and secondary color: Key (primary) colors
        /// header cells and Value (secondary) colors content cells in the generate methods.
        /// </summary>
        protected static Dictionary<string, KeyValuePair<string, string>> colorSchemes = null;
        /// <summary>
        /// Color names in load order, filled together with the dictionary; a name defined in two
        /// schemes appears twice here, while the dictionary keeps only the later definition.
        /// </summary>
        public static List<string> _colors;

        /// <summary>
        /// Returns the shared static list itself, so every widget instance sees the same names.
        /// </summary>
        [XmlIgnore]
        public IList<string> Colors { get { return _colors; } }

        /// <summary>
        /// Used to change the Style that is attached to each Content cell that is generated
        /// </summary>
        [Attribute("EditorHide","",null)]
        public string CellStyle { get; set; }

        /// <summary>
        /// Used to change the Style that is attached to each Column Header cell that is generated
        /// </summary>
        [Attribute("EditorHide", "", null)]
        public string ColumnHeaderStyle { get; set; }

        /// <summary>
        /// Used to change the Style that is attached to each Row Header cell that is generated
        /// </summary>
        [Attribute("EditorHide", "", null)]
        public string RowHeaderStyle { get; set; }

        /// <summary>
        /// Each of these three getters builds a new list from the current project's style names on
        /// every call, so changes to the returned list do not reach the project.
        /// </summary>
        [XmlIgnore]
        public IList<string> CellStyles { get { return EditorProjectController.CurrentProject.TableWidget_CellStyles.ToList(); } }

        [XmlIgnore]
        public IList<string> ColumnHeaderStyles { get { return EditorProjectController.CurrentProject.TableWidget_ColumnHeaderStyle.ToList(); } }

        [XmlIgnore]
        public IList<string> RowHeaderStyles { get { return EditorProjectController.CurrentProject.TableWidget_RowHeaderStyle.ToList(); } }

        

        /// <summary>
        /// Scratch array shared by the ShowCells and ShowLabels getters while they rebuild a
        /// mismatched array; afterwards it refers to whichever array was resized last.
        /// </summary>
        private bool[][] temp0;
        /// <summary>
        /// Backing field indexed [row][column]; ApplyCells, ApplyAllArrays and start read it
        /// directly and so skip the resizing done by the property getter.
        /// </summary>
        private bool[][] showCells;
        /// <summary>
        /// This is a array of bool which tell which cells are rendered.  This dynamially infers
        /// the size of the array based on the RowHeights and ColumnWidths parameters.  New
        /// entries default to true.
        /// </summary>
        [XmlArray("ShowCells"), XmlArrayItem("ArrayOfBoolean", typeof(bool[]))]
        [Attribute("EditorHide", "", null)]
        public bool[][] ShowCells
        {
            // Lazily fits the array to Rows by Columns, which come from RowHeightsList and
            // ColumnWidthsList, so callers using the property get an array of that shape.
            get
            {
                // Nothing stored yet: every cell starts visible.
                if (showCells == null)
                {
                    showCells = new bool[Rows][];
                    for (int i = 0; i < Rows; i++)
                    {
                        showCells[i] = new bool[Columns];
                        for (int j = 0; j < Columns; j++)
                        {
                            showCells[i][j] = true;
                        }
                    }
                }
                else if (!multiArrayMatch(showCells, Rows, Columns))
                {
                    // The shape no longer matches, e.g. RowHeights went from "1,1" to "1,1,1": a
                    // new 3-row array copies the overlapping flags and fills row 2 with true, so
                    // flags set earlier survive a grow, and a shrink drops the extra rows or
                    // columns.
                    temp0 = new bool[Rows][];
                    for (int i = 0; i < Rows; i++)
                    {
                        temp0[i] = new bool[Columns];
                        for (int j = 0; j < Columns; j++)
                        {
                            // Checks against the old array, including each old row's own length,
                            // because the old array may be smaller in either direction.
                            if (i < showCells.Length && j < showCells[i].Length)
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
            // Storing a new array pushes it onto the table's cells at once when a table exists;
            // with no table it is only kept. The value is not resized here; the next getter call
            // reshapes it.
            set
            {
                showCells = value;
                ApplyCells();
            }
        }

        /// <summary>
        /// True only when the outer array has exactly x entries and every inner array has exactly
        /// y; an empty outer array matches x of zero whatever y is.
        /// </summary>
        bool multiArrayMatch<T>(T[][] array, int x, int y)
        {
            if (array.Length != x)
            {
                return false;
            }
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].Length != y)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the cell flags onto the built table. CellArray's first dimension is the column
        /// and its second the row, hence showCells[i][j] for CellArray[j, i]; null slots are passed
        /// over.
        /// </summary>
        void ApplyCells()
        {
            if (table != null)
            {
                for (int j = 0; j < table.CellArray.GetLength(0); j++)
                {
                    for (int i = 0; i < table.CellArray.GetLength(1); i++)
                    {
                        if (table.CellArray[j, i] != null)
                        {
                            table.CellArray[j, i].Show = showCells[i][j];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Label flags, created, resized and serialized exactly like showCells.
        /// </summary>
        private bool[][] showLabels;
        /// <summary>
        /// This is a array of bool which tell which cell labels are rendered.  This dynamially
        /// infers the size of the array based on the RowHeights and ColumnWidths parameters.
        /// New entries default to true.
        /// </summary>
        [XmlArray("ShowLabels"), XmlArrayItem("ArrayOfBoolean", typeof(bool[]))]
        [Attribute("EditorHide", "", null)]
        public bool[][] ShowLabels
        {
            get
            {
                if (showLabels == null)
                {
                    showLabels = new bool[Rows][];
                    for (int i = 0; i < Rows; i++)
                    {
                        showLabels[i] = new bool[Columns];
                        for (int j = 0; j < Columns; j++)
                        {
                            showLabels[i][j] = true;
                        }
                    }
                }
                else if (!multiArrayMatch(showLabels, Rows, Columns))
                {
                    temp0 = new bool[Rows][];
                    for (int i = 0; i < Rows; i++)
                    {
                        temp0[i] = new bool[Columns];
                        for (int j = 0; j < Columns; j++)
                        {
                            if (i < showLabels.Length && j < showLabels[i].Length)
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
                showLabels = value;
                ApplyLabels();
            }
        }

        /// <summary>
        /// Same walk as ApplyCells, but it sets the child window named "Label" of each cell; cells
        /// without such a child are left as they are.
        /// </summary>
        void ApplyLabels()
        {
            if (table != null)
            {
                for (int j = 0; j < table.CellArray.GetLength(0); j++)
                {
                    for (int i = 0; i < table.CellArray.GetLength(1); i++)
                    {
                        if (table.CellArray[j, i] != null && table.CellArray[j, i].getWindowByName("Label") != null)
                        {
                            table.CellArray[j, i].getWindowByName("Label").Show = showLabels[i][j];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ApplyCells and ApplyLabels in a single pass over the table; does nothing while no table
        /// is set.
        /// </summary>
        public void ApplyAllArrays()
        {
            if (table != null)
            {
                for (int j = 0; j < table.CellArray.GetLength(0); j++)
                {
                    for (int i = 0; i < table.CellArray.GetLength(1); i++)
                    {
                        if (table.CellArray[j, i] != null)
                        {
                            table.CellArray[j, i].Show = showCells[i][j];
                            if (table.CellArray[j, i].getWindowByName("Label") != null)
                            {
                                table.CellArray[j, i].getWindowByName("Label").Show = showLabels[i][j];
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// One scheme name per row, kept at the same length as RowHeightsList by that list's
        /// setter; a row header cell uses the primary color of its row's entry.
        /// </summary>
        List<string> _RowHeaderColorScheme = new List<string>();
        [Attribute("EditorHide", "", null)]
        public List<string> RowHeaderColorScheme { get { return _RowHeaderColorScheme; } set { _RowHeaderColorScheme = value; } }

        /// <summary>
        /// Comma-separated row sizes whose count is Rows. The setter writes only through
        /// RowHeightsList, which rebuilds this string: "2,1,1" gives three rows, and an empty
        /// string gives zero rows.
        /// </summary>
        string _RowHeights = "1";
        [Attribute("EditorHide", "", null)]
        public string RowHeights
        {
            get { return _RowHeights; }
            set
            {
                if (value != string.Empty)
                    RowHeightsList = new List<string>(value.Split(','));
                else
                    RowHeightsList = new List<string>();
            }
        }

        /// <summary>
        /// One scheme name per column, synced to ColumnWidthsList; a column header uses the primary
        /// color of its entry, and the content cells of that column use its secondary color.
        /// </summary>
        List<string> _ColumnHeaderColorScheme = new List<string>();
        [Attribute("EditorHide", "", null)]
        public List<string> ColumnHeaderColorScheme { get { return _ColumnHeaderColorScheme; } set { _ColumnHeaderColorScheme = value; } }

        /// <summary>
        /// Comma-separated column sizes, handled like RowHeights: "1,2" makes Columns 2.
        /// </summary>
        string _ColumnWidths = "1";
        [Attribute("EditorHide", "", null)]
        public string ColumnWidths
        {
            get { return _ColumnWidths; }
            set
            {
                if (value != string.Empty)
                    ColumnWidthsList = new List<string>(value.Split(','));
                else
                    ColumnWidthsList = new List<string>();
            }
        }

        /// <summary>
        /// The setter copies the given list and pads ColumnHeaderColorScheme with "TableGrey" or
        /// trims entries from its end until the counts match, then rebuilds ColumnWidths. Going
        /// from 2 to 4 columns appends two "TableGrey" entries; going back to 1 removes the last
        /// three.
        /// </summary>
        List<string> _ColumnWidthsList = new List<string>(new string[] { "1" });
        [XmlIgnore]
        public IList<string> ColumnWidthsList
        {
            get { return _ColumnWidthsList; }
            set
            {
                _ColumnWidthsList = new List<string>(value);
                while (ColumnHeaderColorScheme.Count < _ColumnWidthsList.Count)
                {
                    ColumnHeaderColorScheme.Add("TableGrey");
                }
                while (ColumnHeaderColorScheme.Count > _ColumnWidthsList.Count)
                {
                    ColumnHeaderColorScheme.RemoveAt(ColumnHeaderColorScheme.Count - 1);
                }
                _ColumnWidths = string.Join(",", (new List<string>(value)).ToArray());
            }
        }

        /// <summary>
        /// Mirrors ColumnWidthsList for rows: the string is rebuilt first, then
        /// RowHeaderColorScheme is padded with "TableGrey" or trimmed to one entry per row.
        /// </summary>
        List<string> _RowHeightsList = new List<string>(new string[] { "1" });
        [XmlIgnore]
        public IList<string> RowHeightsList
        {
            get { return _RowHeightsList; }
            set
            {
                _RowHeights = string.Join(",", (new List<string>(value)).ToArray());
                _RowHeightsList = new List<string>(value);
                while (RowHeaderColorScheme.Count < _RowHeightsList.Count)
                {
                    RowHeaderColorScheme.Add("TableGrey");
                }
                while (RowHeaderColorScheme.Count > _RowHeightsList.Count)
                {
                    RowHeaderColorScheme.RemoveAt(RowHeaderColorScheme.Count - 1);
                }
            }
        }

        /// <summary>
        /// Grid size is derived from the size lists and never stored, so changing RowHeights or
        /// ColumnWidths changes Rows, Columns and the next shape of both visibility arrays.
        /// </summary>
        [XmlIgnore]
        public int Rows { get { return RowHeightsList.Count; } }

        [XmlIgnore]
        public int Columns { get { return ColumnWidthsList.Count; } }

        /// <summary>
        /// When on, row 0 holds column header cells; IncludeRowHeader does the same for column 0.
        /// Either one leaves cell (0,0) without a cell in the generate methods.
        /// </summary>
        bool _IncludeColumnHeader = true;
        [Attribute("EditorHide", "", null)]
        public bool IncludeColumnHeader { get { return _IncludeColumnHeader; } set { _IncludeColumnHeader = value; } }

        bool _IncludeRowHeader = false;
        [Attribute("EditorHide", "", null)]
        public bool IncludeRowHeader { get { return _IncludeRowHeader; } set { _IncludeRowHeader = value; } }        

        /// <summary>
        /// The built Table: the generate methods set it to their new table and start sets it from
        /// TopWindow; the Apply methods skip their work while it is null.
        /// </summary>
        [XmlIgnore]
        public Table table;

        /// <summary>
        /// Started in start with this widget, before the table is read from TopWindow.
        /// </summary>
        public TableController Controller = new TableController();

        /// <summary>
        /// Takes the first entry of each project style list as the default, so the project has to
        /// define at least one style of each kind. The color schemes are loaded only while the
        /// shared dictionary is still null, so later instances reuse them.
        /// </summary>
        public TableWidget_v2()
        {
            CellStyle = EditorProjectController.CurrentProject.TableWidget_CellStyles[0];
            ColumnHeaderStyle = EditorProjectController.CurrentProject.TableWidget_ColumnHeaderStyle[0];
            RowHeaderStyle = EditorProjectController.CurrentProject.TableWidget_RowHeaderStyle[0];

            if(colorSchemes == null)
            {
                colorSchemes = new Dictionary<string, KeyValuePair<string, string>>();
                _colors = new List<string>();
                for (int j = 0; j < EditorProjectController.CurrentProject.TableWidget_ColorSchemes.Length; j++)
                {
                    // Each scheme resource is deserialized on its own; an exception is logged and
                    // that scheme skipped, while the other schemes still load.
                    try
                    {
                        ColorScheme colors = cauSerializer.deserializeFromResources<ColorScheme>(EditorProjectController.CurrentProject.TableWidget_ColorSchemes[j], null);
                        for (int i = 0; i < colors.Colors.Count; i++)
                        {
                            // A later scheme overwrites an earlier entry with the same name.
                            colorSchemes[colors.Colors[i].name] = new KeyValuePair<string, string>(colors.Colors[i].primary_color, colors.Colors[i].secondary_color);
                            _colors.Add(colors.Colors[i].name);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        /// <summary>
        /// How delayedShowMultipleContentColumns sets flags on each firing; AllTogether sets the
        /// whole column range of one row at once.
        /// </summary>
        public enum tableRevealTechnique
        {
            AllTogether
        }

        /// <summary>
        /// This will start when we transition to the widget, allowing us
        /// to configure ourselves with the correct numbers of rows and columns
        /// </summary>
        public override void start()
        {
            // The Table is taken from TopWindow only after the base and controller have started;
            // the as cast yields null if TopWindow is not a Table.
            base.start();
            Controller.start(this);
            table = TopWindow as Table;

            // No cell flags yet: both arrays are sized from the table itself, with all entries
            // true.
            if (showCells == null)
            {
                InitializeArrays();
            }

            // Same as ApplyAllArrays: CellArray[column, row] takes its flags from [row][column].
            for (int j = 0; j < table.CellArray.GetLength(0); j++)
            {
                for (int i = 0; i < table.CellArray.GetLength(1); i++)
                {
                    if (table.CellArray[j, i] != null)
                    {
                        table.CellArray[j, i].Show = showCells[i][j];
                        if (table.CellArray[j, i].getWindowByName("Label") != null)
                        {
                            table.CellArray[j, i].getWindowByName("Label").Show = showLabels[i][j];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rows come from CellArray's second dimension and columns from its first, matching the
        /// [row][column] layout; a table 3 columns wide and 2 rows high gives two rows of three
        /// true flags.
        /// </summary>
        void InitializeArrays()
        {
            showCells = new bool[table.CellArray.GetLength(1)][];
            showLabels = new bool[table.CellArray.GetLength(1)][];
            for (int i = 0; i < table.CellArray.GetLength(1); i++)
            {
                showCells[i] = new bool[table.CellArray.GetLength(0)];
                showLabels[i] = new bool[table.CellArray.GetLength(0)];
                for (int j = 0; j < table.CellArray.GetLength(0); j++)
                {
                    showCells[i][j] = showLabels[i][j] = true;
                }
            }
        }

        /// <summary>
        /// This will create the actual LayoutString that will be used to actually
        /// create our widget
        /// </summary>
        public bool CleanGenerate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
        {
            Debug.Log("CleanGenerate");
            // Reassigning the list runs its setter, which brings ColumnHeaderColorScheme to one
            // entry per column before it is indexed below; the row schemes are synced only when
            // RowHeightsList itself is set.
            ColumnWidthsList = ColumnWidthsList;
            mainText = new List<dtTextInterface>();
            etcText = new List<dtTextInterface>();
            int numCol = Columns;
            int numRow = Rows;
            string rowSizes = RowHeights;
            string colSizes = ColumnWidths;
            List<cuiAttributePair> atts = new List<cuiAttributePair>();
            atts.Add(new cuiAttributePair("RowSizes", rowSizes));
            atts.Add(new cuiAttributePair("ColumnSizes", colSizes));
            // The new table takes its grid from the two comma-separated size strings and replaces
            // any previous table reference.
            table = Table.makeTable("Table" + UID, atts);

            // Fixed placement in relative units: full width, 0.2 high, placed at 0.8 on the y
            // axis.
            table.RelativeSize = new Vector2f(1, 0.2f);
            table.RelativePos = new Vector2f(0, 0.8f);

            // One layout reader per style; each loop step takes its cell template from the
            // matching reader.
            cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
            reader.loadFromResource(CellStyle);

            cuiLayoutReader_XML readerColumnHeader = new cuiLayoutReader_XML();
            readerColumnHeader.loadFromResource(ColumnHeaderStyle);

            cuiLayoutReader_XML readerRowHeader = new cuiLayoutReader_XML();
            readerRowHeader.loadFromResource(RowHeaderStyle);
            
            // Unlike Generate, all earlier flags are discarded: both arrays are rebuilt at Rows by
            // Columns and set true below.
            showCells = new bool[numRow][];
            showLabels = new bool[numRow][];

            for (int i = 0; i < numRow; i++)
            {
                showCells[i] = new bool[numCol];
                showLabels[i] = new bool[numCol];
            }

            // Column-major walk: i is the column and j the row.
            for (int i = 0; i < numCol; i++)
            {
                for (int j = 0; j < numRow; j++)
                {
                    showCells[j][i] = showLabels[j][i] = true;
                    Cell cell = null;
                    cuiLabel label = null;
                    // Row 0 becomes a column header colored with the primary color of its column's
                    // scheme. With both headers on and a 3x3 grid, (0,0) is skipped, (1,0) and
                    // (2,0) are column headers, (0,1) and (0,2) are row headers, and the other
                    // four are content cells.
                    if (j == 0 && IncludeColumnHeader)
                    {
                        if (i == 0)
                        {
                            // The corner gets no cell, but its flags were already set true above.
                            continue;
                        }

                        cell = readerColumnHeader.getTopWindow() as Cell;
                        label = cell.getWindowByType<cuiLabel>();
                        cell.Background = cuiGraphicControl.makeGraphicControl(null, colorSchemes[ColumnHeaderColorScheme[i]].Key, string.Empty);
                    }
                    else if(i == 0 && IncludeRowHeader)
                    {
                        // Reached with j of 0 only when the column header is off, so the corner
                        // stays empty whenever either header is on.
                        if (j == 0)
                        {
                            continue;
                        }
                        cell = readerRowHeader.getTopWindow() as Cell;
                        label = cell.getWindowByType<cuiLabel>();
                        cell.Background = cuiGraphicControl.makeGraphicControl(null, colorSchemes[RowHeaderColorScheme[j]].Key, string.Empty);
                    }
                    else
                    {
                        // Content cells use the secondary color of their column's scheme, so
                        // columns, not rows, decide content coloring.
                        cell = reader.getTopWindow() as Cell;
                        label = cell.getWindowByType<cuiLabel>();
                        cell.Background = cuiGraphicControl.makeGraphicControl(null, colorSchemes[ColumnHeaderColorScheme[i]].Value, string.Empty);
                    }
                    // Name and CellIndex both use (column, row).
                    cell.Name = "Cell(" + i + "," + j + ")";
                    cell.Parent = table;
                    cell.CellIndex = new Vector2i(i, j);
                    cell.Show = showCells[j][i];
                    // Each label gets a new text entry in EtcTextManager with a key made unique by
                    // a fresh GUID and the default value "Cell Text". These are returned through
                    // etcText, while mainText stays empty.
                    label.Text = dtText.makeText(EtcTextManager, string.Format("Cell({0},{1}).Label#{2}", i, j, Guid.NewGuid().ToString()), "Cell Text");
                    etcText.Add(label.Text);
                }
            }

            // The table is updated after all cells are parented and before its window data is
            // taken.
            table.update();
            wdt = table.getWindowData();
            return true;
        }

        /// <summary>
        /// This will create the actual LayoutString that will be used to actually
        /// create our widget
        /// </summary>
        public bool Generate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
        {
            Debug.Log("Generate");
            // Same column scheme sync as in CleanGenerate.
            ColumnWidthsList = ColumnWidthsList;
            mainText = new List<dtTextInterface>();
            etcText = new List<dtTextInterface>();

            int numCol = Columns;
            int numRow = Rows;
            string rowSizes = RowHeights;
            string colSizes = ColumnWidths;
            List<cuiAttributePair> atts = new List<cuiAttributePair>();
            atts.Add(new cuiAttributePair("RowSizes", rowSizes));
            atts.Add(new cuiAttributePair("ColumnSizes", colSizes));
            table = Table.makeTable("Table" + UID, atts);

            table.RelativeSize = new Vector2f(1, 0.2f);
            table.RelativePos = new Vector2f(0, 0.8f);

            cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
            reader.loadFromResource(CellStyle);

            cuiLayoutReader_XML readerColumnHeader = new cuiLayoutReader_XML();
            readerColumnHeader.loadFromResource(ColumnHeaderStyle);

            cuiLayoutReader_XML readerRowHeader = new cuiLayoutReader_XML();
            readerRowHeader.loadFromResource(RowHeaderStyle);
            // The table built earlier; its cells are reused where they still fit, so their names,
            // labels and backgrounds carry over to the new grid.
            Table originalTable = TopWindow as Table;
            originalTable.update();
            
            for (int i = 0; i < numCol; i++)
            {
                for (int j = 0; j < numRow; j++)
                {
                    Cell cell = null;
                    cuiLabel label = null;
                    // A cell is reused only if (column i, row j) lies inside the old table's
                    // ColumnSizes and RowSizes and the slot holds a cell; growing from 2 to 3
                    // columns reuses columns 0 and 1 and builds column 2 fresh.
                    if (i < originalTable.ColumnSizes.Length && j < originalTable.RowSizes.Length && originalTable.CellArray[i, j] != null)
                    {
                        cell = originalTable.CellArray[i, j] as Cell;
                        label = cell.getWindowByType<cuiLabel>();
                    }

                    // New cells are built as in CleanGenerate, including the corner skip, and only
                    // they get a new label text, background and name.
                    if (cell == null)
                    {
                        if (j == 0 && IncludeColumnHeader)
                        {
                            if (i == 0)
                            {
                                continue;
                            }

                            cell = readerColumnHeader.getTopWindow() as Cell;
                            label = cell.getWindowByType<cuiLabel>();
                            label.Text = dtText.makeText(EtcTextManager, string.Format("Cell({0},{1}).Label#{2}", i, j, Guid.NewGuid().ToString()), "Cell Text");
                            cell.Background = cuiGraphicControl.makeGraphicControl(null, colorSchemes[ColumnHeaderColorScheme[i]].Key, string.Empty);
                        }
                        else if (i == 0 && IncludeRowHeader)
                        {
                            if (j == 0)
                            {
                                continue;
                            }
                            cell = readerRowHeader.getTopWindow() as Cell;
                            label = cell.getWindowByType<cuiLabel>();
                            label.Text = dtText.makeText(EtcTextManager, string.Format("Cell({0},{1}).Label#{2}", i, j, Guid.NewGuid().ToString()), "Cell Text");
                            cell.Background = cuiGraphicControl.makeGraphicControl(null, colorSchemes[RowHeaderColorScheme[j]].Key, string.Empty);
                        }
                        else
                        {
                            cell = reader.getTopWindow() as Cell;
                            label = cell.getWindowByType<cuiLabel>();
                            label.Text = dtText.makeText(EtcTextManager, string.Format("Cell({0},{1}).Label#{2}", i, j, Guid.NewGuid().ToString()), "Cell Text");
                            cell.Background = cuiGraphicControl.makeGraphicControl(null, colorSchemes[ColumnHeaderColorScheme[i]].Value, string.Empty);
                        }

                        cell.Name = "Cell(" + i + "," + j + ")";
                    }

                    // Reused and new cells alike move to the new table and take their current
                    // (column, row) index.
                    cell.Parent = table;
                    cell.CellIndex = new Vector2i(i, j);
                    // Read through the ShowCells property, which first fits the flags to the new
                    // Rows by Columns: existing flags persist and new positions default to true.
                    // ShowLabels is not changed here.
                    cell.Show = ShowCells[j][i];

                    // A reused cell may have no cuiLabel, so its text is collected only when one
                    // exists.
                    if (label != null)
                    {
                        etcText.Add(label.Text);
                    }
                }
            }

            table.update();
            wdt = table.getWindowData();
            return true;
        }

        #region APIs

        /// <summary>
        /// This will show or hide all the items in a particular column
        /// </summary>
        public void showContentColumns(int column, bool show, bool applyToHeader = false)
        {
            // Row 0 is skipped unless applyToHeader is set, so the header label keeps its state;
            // the ShowLabels property keeps the array sized to the grid.
            for (int i = applyToHeader?0:1; i < Rows; i++)
            {
                ShowLabels[i][column] = show;
            }
            ApplyLabels();
        }

        /// <summary>
        /// This is a delayed version of showColumn.  this is mostly used for animated
        /// reveal techniques
        /// </summary>
        public void delayedShowContentColumns(int column, bool show, float delay, bool applyToHeader = false)
        {
            // One timer per affected row: Rows - 1 without the header, Rows with it. Timer i fires
            // after delay*(i+1), so delay 0.5 and 4 rows without the header give timers at 0.5,
            // 1.0 and 1.5.
            SimpleMainThreadTimer[] timers = new SimpleMainThreadTimer[applyToHeader?Rows:Rows - 1];
            // All closures capture this one variable, and each firing uses it and then increments
            // it. The row a firing changes therefore follows the order in which the timers fire,
            // starting at row 1 (row 0 with the header), not the loop index i.
            int _index = applyToHeader ? 0 : 1;
            for (int i = 0; i < timers.Length; i++)
            {
                timers[i] = new SimpleMainThreadTimer(delay * (i+1), new Delegate(() =>
                    {
                        ShowLabels[_index][column] = show;
                        ApplyLabels();
                        _index++;
                        return;
                    }));
                timers[i].start();
            }
        }

        /// <summary>
        /// Does the same as delayedShowContentColumns, however it does it over a range instead of a single column
        /// </summary>
        public void delayedShowMultipleContentColumns(int firstColumn, int lastColumn, bool show, float delay, tableRevealTechnique reveal, bool applyToHeader = false)
        {
            // Same staggered timer scheme as delayedShowContentColumns, with one timer per row and
            // the shared row index.
            SimpleMainThreadTimer[] timers = new SimpleMainThreadTimer[applyToHeader ? Rows : Rows - 1];
            int _index = applyToHeader ? 0 : 1;
            for (int i = 0; i < timers.Length; i++)
            {
                timers[i] = new SimpleMainThreadTimer(delay * (i + 1), new Delegate(() =>
                    {
                        switch (reveal)
                        {
                            case tableRevealTechnique.AllTogether:
                                {
                                    // The range is inclusive: firstColumn 1 and lastColumn 3 set
                                    // columns 1, 2 and 3 of the current row.
                                    for (int j = firstColumn; j < lastColumn + 1; j++)
                                    {
                                        ShowLabels[_index][j] = show;
                                    }
                                } break;
                        }
                        // Labels are applied and the row index advanced on every firing, whatever
                        // the reveal value.
                        ApplyLabels();
                        _index++;
                        return;
                    }));
                timers[i].start();
            }
        }
        /// <summary>
        /// This will show or hide all the items in a particular column
        /// </summary>
        public void showBackgroundColumns(int column, bool show, bool applyToHeader = true)
        {
            // Here applyToHeader affects only the column's header label; the cell flags below
            // cover every row, row 0 included, either way.
            if (applyToHeader)
            {
                ShowLabels[0][column] = show;
                ApplyLabels();
            }
            for (int i = 0; i < Rows; i++)
            {
                ShowCells[i][column] = show;
            }
            ApplyCells();
        }

        /// <summary>
        /// This is a delayed version of showBackgroundCol. this time it will change the background
        /// </summary>
        public void delayedShowBackgroundColumns(int column, bool show, float delay, bool applyToHeader = true)
        {
            // Staggered like delayedShowContentColumns but on the cell flags; with applyToHeader
            // false, row 0's cell keeps its state.
            SimpleMainThreadTimer[] timers = new SimpleMainThreadTimer[applyToHeader ? Rows : Rows - 1];
            int _index = applyToHeader ? 0 : 1;
            for (int i = 0; i < timers.Length; i++)
            {
                timers[i] = new SimpleMainThreadTimer(delay * (i+1), new Delegate(() =>
                    {
                        ShowCells[_index][column] = show;
                        ApplyCells();
                        _index++;
                        return;
                    }));
                timers[i].start();
            }
        }


        /// <summary>
        /// Change the text contained in the cell at the specified index into the 
        /// new Value
        /// </summary>
        public void ChangeContentValue(int xIndex, int yIndex, string newValue)
        {
            // x is the column and y the row, as in CellArray; an empty slot or a cell without a
            // cuiLabel is ignored.
            if (table.CellArray[xIndex, yIndex] != null)
            {
                cuiLabel label = table.CellArray[xIndex, yIndex].getWindowByType<cuiLabel>();
                if (label != null)
                {
                    // Changes the raw value of the label's existing text entry rather than giving
                    // the label a new text object.
                    label.Text.RawValue = newValue;
                }
            }
        }

        /// <summary>
        /// Changes the contents of a column at columnIndex to the string array given
        /// </summary>
        public void ChangeContentValue(int columnIndex, string[] newValues)
        {
            // A column index at or past the table's width is ignored.
            if (table.CellArray.GetLength(0) <= columnIndex)
            {
                return;
            }
            // Rows run over the table's height: values in newValues beyond it are dropped, and
            // rows beyond the end of newValues keep their text.
            for (int i = 0; i < table.CellArray.GetLength(1); i++)
            {
                if (i < newValues.Length)
                {
                    ChangeContentValue(columnIndex, i, newValues[i]);
                }
            }
        }

        /// <summary>
        /// Changes the contents of the table based on a 2d array of strings, with the first index the x, and the second index the y
        /// </summary>
        public void ChangeContentValue(string[,] newValues)
        {
            // Only the overlap of the two grids is written; a table 3 columns by 4 rows given a
            // 2x5 array updates columns 0 and 1, rows 0 to 3.
            for (int i = 0; i < table.CellArray.GetLength(0); i++)
            {
                for (int j = 0; j < table.CellArray.GetLength(1); j++)
                {
                    if (i < newValues.GetLength(0) && j < newValues.GetLength(1))
                    {
                        ChangeContentValue(i, j, newValues[i, j]);
                    }
                }
            }
        }

        #endregion
        
    }
}
