/*
 * Builds a Border subtype that the cuiFactory can create by the name "HighlightBorder", and reads
 * and writes its attributes through Border unchanged. Its constructor hooks a show handler whose
 * only work is to unhook itself on the first show.
 */
using System;
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using Castle.Units;


    public class HighlightBorder : Border
    {
        protected HighlightBorder( cuiWindow parent, string name ) : base( parent, name )
        {
            onWindowShowEvent += onFirstShow;
        }
        
        public static void registerFactoryMethod()
        {
            cuiFactory.addMakeTypeFunction("HighlightBorder", new cuiFactory.MakeWindowType(makeHighlightBorder));
        }
        
        public static HighlightBorder makeHighlightBorder(string name="", List<cuiAttributePair> attributes=null, List<cuiWindowDataType> children=null, cuiWindow parent=null)
        {
            HighlightBorder hb = new HighlightBorder(parent, name);
            	
            // A null list becomes an empty one, so setWindowDataAttributes always gets a list;
            // children are ignored.
            hb.setWindowDataAttributes(attributes ?? new List<cuiAttributePair>());
            
            return hb;
        }

        protected void onFirstShow( cuiWindow sender, bool windowShow )
        {
            if( windowShow == true )
            {
                // Unsubscribing here detaches the handler after the first show; hide events
                // (windowShow false) leave it attached.
                onWindowShowEvent -= onFirstShow;
            }//end if
        }//end onFirstShow
        
        //////////
        // I/O Methods
        //////////
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> RetList = base.getWindowDataAttributes();
            // Nothing is added to the base list, so the saved data matches Border's.
            return RetList;
        }//end getWindowDataAttributes
        
        
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);
        }//end setWindowAttributes
        
        public override Type getUnityType()
        {
            // Returns this fixed type, not GetType(), so a subclass reports HighlightBorder unless
            // it overrides this.
            return typeof(HighlightBorder);
        }//end getUnityType
    }//end HighlightBorder
