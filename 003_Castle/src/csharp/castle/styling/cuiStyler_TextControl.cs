/*
 * Positions a text control relative to a source text control, using either a fixed pixel offset or
 * an offset scaled by the target's width and the source's required text height. The base styler's
 * generic source is redirected to a typed field, so Source accepts only text controls or null. A
 * text-control target becomes its own source when none is set. Setting either offset switches the
 * active mode and reapplies; AppliableOffset turns the mode into a pixel offset, and serialization
 * writes only the active mode.
 */
using System.Collections.Generic;
using UnityEngine;

using Castle.Units;

namespace Castle
{
    public class cuiStyler_TextControl : cuiStyler_Sourced
    {
        Vector2i offset = new Vector2i(0, 0);
        Vector2f relativeOffset = new Vector2f(0, 0);
        cuiTextControl sourceTextControl;
        /// <summary>
        /// Chooses which of offset and relativeOffset AppliableOffset uses, following whichever
        /// property was set last.
        /// </summary>
        bool useRelativeOffset = false;

        protected cuiStyler_TextControl() : base()
        {

        }

        protected cuiStyler_TextControl(cuiStyler_TextControl copy) : base(copy)
        {

        }

        public cuiTextControl SourceText
        {
            get
            {
                return sourceTextControl;
            }

            set
            {
                if (sourceTextControl != value)
                {
                    //============ REMOVE PREVIOUS Source
                    if (sourceTextControl != null)
                    {
                        // Both the base hook and the text-control overload run, and events are
                        // detached before the field is cleared; attaching mirrors this order and
                        // then reapplies.
                        base.removeSourceEvents(sourceTextControl);
                        removeSourceEvents(sourceTextControl);
                        sourceTextControl = null;
                    }
                    //============ ADD NEW Source
                    if (value != null)
                    {
                        base.addSourceEvents(value);
                        addSourceEvents(value);
                        sourceTextControl = value;
                        autoApply();
                    }
                }
            }
        }

        public override cuiWindow Source
        {
            get
            {
                // Reads and writes go to sourceTextControl rather than the base class's own source
                // field.
                return SourceText;
            }
            set
            {
                // A window that is not a text control is ignored and the current source stays in
                // place, while null clears it.
                if (value == null || value is cuiTextControl)
                {
                    SourceText = ((cuiTextControl)value);
                }
            }
        }

        public override cuiWindow Target
        {
            set
            {
                // A text-control target with no source yet is attached as its own source before
                // the base setter runs.
                if (value is cuiTextControl && SourceText == null)
                    SourceText = ((cuiTextControl)value);
                base.Target = value;
            }
        }

        public Vector2i Offset
        {
            get
            {
                return offset;
            }

            set
            {
                offset = value;
                // Setting a fixed offset switches to fixed mode; RelativeOffset does the reverse.
                useRelativeOffset = false;
                apply();
            }
        }

        public Vector2f RelativeOffset
        {
            get
            {
                return relativeOffset;
            }
            set
            {
                relativeOffset = value;
                useRelativeOffset = true;
                apply();
            }
        }

        protected Vector2i AppliableOffset
        {
            get
            {
                if (useRelativeOffset)
                {
                    if (Target != null && SourceText != null)
                    {
                        // Example: a target 200 wide, a source needing 30 in height and
                        // relativeOffset (0.5, -1) give an offset of (100, -30).
                        return new Vector2i(Target.Size.x * relativeOffset.x, (SourceText.getRequiredHeight() * relativeOffset.y));
                    }
                    else
                    {
                        // Without both windows a relative offset cannot be resolved, so it falls
                        // back to zero.
                        Debug.Log("Application Offset is null");
                        return new Vector2i(0, 0);
                    }
                }
                return offset;
            }
        }

        protected virtual void removeSourceEvents(cuiTextControl source)
        {
            base.removeSourceEvents(source);
        }


        protected virtual void addSourceEvents(cuiTextControl source)
        {
            base.addSourceEvents(source);
        }

        //EVENT CALLBACKS AND METHODS


        public override List<cuiAttributePair> getSerialAttributes()
        {
            var attrList = base.getSerialAttributes();
            // Only the active mode is written, so reloading restores the same mode.
            if (!useRelativeOffset)
            {
                attrList.Add( cuiFactory.makeAttr("Offset", Offset) );
            }
            else
            {
                attrList.Add( cuiFactory.makeAttr("RelativeOffset", RelativeOffset) );
            }
            return attrList;
        }

        public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
        {
            base.setSerialAttributes(attrList, relativeTo);

            // If both Offset and RelativeOffset appear, the later entry decides the mode, because
            // each setter switches it and calls apply.
            foreach (var pair in attrList)
            {
                switch (pair.Key)
                {
                    case "Offset":
                        Offset = cuiFactory.parseVector2i(pair.Value);
                        break;
                    case "RelativeOffset":
                        RelativeOffset = cuiFactory.parseVector2f(pair.Value);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
