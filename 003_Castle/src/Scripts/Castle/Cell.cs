/*
 * Places a window at a grid position inside a parent Table and keeps it registered there. Setting
 * CellIndex or TableParent stores the cell in the table's CellArray and takes its size from the
 * table's column and row sizes and its position from CalcCellPos. When the parent is a
 * cuiRadioButtonTable, radio buttons added to or removed from the cell are joined to or detached
 * from that table's group. The index is saved and loaded as an "x,y" attribute.
 */
using System;
using System.Collections.Generic;
using Castle.Units;
using Castle.Generics;

namespace Castle
{
    public class Cell : cuiWindow_Unity3D
    {
        public Cell(cuiWindow parent, string name) : base(parent, name)
        {}

        public static void registerFactoryMethod()
        {
            // Lets the factory build a Cell for window data whose type name is "Cell".
            cuiFactory.addMakeTypeFunction("Cell", new cuiFactory.MakeWindowType(makeCell));
        }

        public static Cell makeCell(string name = "", List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {  
            Cell newtable = new Cell(parent, name);
            // Attributes are applied after construction, so the CellIndex setter sees the parent
            // passed to the constructor.
            if(attributes != null)
                newtable.setWindowDataAttributes(attributes);
            return newtable;
        }

        public Table TableParent
        {
            get
            {
                // Yields null for any non-Table parent, which makes updateCellIndex do nothing.
                if(parent is Table)
                    return (Table)parent;
                return null;
            }
            set
            {
                parent = value;
                // Re-placing after the parent changes registers the cell in the new table's grid.
                updateCellIndex();
            }
        }

        public override Type getUnityType()
        {
            return typeof(Cell);
        }

        public override bool addSubWindow(cuiWindow window)
        {
            if(base.addSubWindow(window))
            {
                // Wiring happens only after the base add succeeds, so a rejected window never
                // joins the radio group.
                if(TableParent is cuiRadioButtonTable && window is cuiRadioButton)
                {
                    cuiRadioButtonTable p = (cuiRadioButtonTable)TableParent;
                    cuiRadioButton b = (cuiRadioButton)window;

                    p.RadioButtonWindows.Add(b);
                    b.RadioButtonGroup = p;
                    b.onClickDelegate += p.handleButtonClick;
                    b.onReleaseDelegate += p.handleButtonRelease;
                    b.ValidateNextStateSource += p.validateClick;
                }
                return true;
            }
            return false;
        }

        public override bool removeSubWindow(cuiWindow window)
        {
            if(base.removeSubWindow(window))
            {
                if(TableParent is cuiRadioButtonTable && window is cuiRadioButton)
                {
                    cuiRadioButtonTable p = (cuiRadioButtonTable)TableParent;
                    cuiRadioButton b = (cuiRadioButton)window;

                    // Detaches the same list entry and three handlers that addSubWindow attached.
                    p.RadioButtonWindows.Remove(b);
                    b.onClickDelegate -= p.handleButtonClick;
                    b.onReleaseDelegate -= p.handleButtonRelease;
                    b.ValidateNextStateSource -= p.validateClick;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// (-1,-1) marks an unplaced cell; updateCellIndex skips it until both components are set.
        /// </summary>
        protected Vector2i cellIndex = new Vector2i(-1,-1);

        public Vector2i CellIndex
        {
            get
            {
                return cellIndex;
            }
            set
            {
                cellIndex = value;
                updateCellIndex();
            }
        }
        
        protected void updateCellIndex()
        {
            // For index (2,1) the cell becomes CellArray[2,1] with size (ColumnSizes[2],
            // RowSizes[1]).
            if(TableParent != null && cellIndex.x != -1 && cellIndex.y != -1 )
            {
                TableParent.CellArray[cellIndex.x,cellIndex.y] = this;
                RelativeSize = new Vector2f(TableParent.ColumnSizes[cellIndex.x],TableParent.RowSizes[cellIndex.y]);
                RelativePos = TableParent.CalcCellPos(cellIndex);
            }
        }


        /////////////////////////  IO ////////////////////////////

        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> RetList = base.getWindowDataAttributes();

            // Stored as text such as "2,1", the form setWindowDataAttributes splits on the comma.
            RetList.Add(cuiFactory.makeAttr("CellIndex", cellIndex.x.ToString() + "," + cellIndex.y.ToString()));
            return RetList;
        }
       
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);
            
            cuiAttributePair ap = null;
            for(int index = 0; index < attributes.Count; index++)
            {
                ap = attributes[index];
                if(ap.Key == "CellIndex")
                {
                   string[] split = ap.value.Split(new char[]{','});
                   // Assigning through the CellIndex setter makes a loaded cell register itself in
                   // its table.
                   CellIndex = new Vector2i(Convert.ToInt32(split[0]),Convert.ToInt32(split[1]));
                }
            }
        }

    }
}
