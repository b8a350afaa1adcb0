/*
 * Table widget contract. It holds style name lists and the selected cell, column-header and
 * row-header styles, plus per-cell visibility of cells and labels as jagged bool arrays. It also
 * keeps header colour schemes, and row heights and column widths both as a string and as a list.
 * Rows and Columns are read-only, and header inclusion is toggled by two flags.
 */
using System.Collections.Generic;
using Castle;

namespace CyleTia.Widgets
{
    public interface iTableWidget : IWidget, GeneratedLayout, WidgetWithViews
    {
        IList<string> Colors { get; }

        IList<string> CellStyles { get; }

        IList<string> ColumnHeaderStyles { get; }

        IList<string> RowHeaderStyles { get; }

        string CellStyle { get; set; }

        string ColumnHeaderStyle { get; set; }

        string RowHeaderStyle { get; set; }

        bool[][] ShowCells { get; set; }

        bool[][] ShowLabels { get; set; }

        List<string> RowHeaderColorScheme { get; set; }

        string RowHeights { get; set; }

        List<string> ColumnHeaderColorScheme { get; set; }

        string ColumnWidths { get; set; }

        IList<string> ColumnWidthsList { get; set; }

        IList<string> RowHeightsList { get; set; }

        int Rows { get; }

        int Columns { get; }

        bool IncludeColumnHeader { get; set; }

        bool IncludeRowHeader { get; set; }

        void ApplyAllArrays();
    }
}
