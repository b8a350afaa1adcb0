/*
 * Binds a sourced styler to a single text control as its target. Assigning TargetText unhooks
 * events and the styler registration from the old control, then hooks the new one, registers with
 * it and runs autoApply. The Target and Source setters route text controls into that same path.
 * Serialization adds no attributes of its own beyond the base class.
 */
using System.Collections.Generic;
using UnityEngine;

using Castle.Units;

namespace Castle
{
    public class cuiStyler_TextControlTarget : cuiStyler_Sourced
    {
        /// <summary>
        /// Current target, or null when detached; it is written only through the TargetText setter,
        /// since Target and Source both go through it.
        /// </summary>
        cuiTextControl targetTextControl;


        protected cuiStyler_TextControlTarget() : base()
        {

        }

        protected cuiStyler_TextControlTarget(cuiStyler_TextControlTarget copy) : base(copy)
        {

        }

        public cuiTextControl TargetText
        {
            get
            {
                return targetTextControl;
            }

            set
            {
                // Assigning the control that is already the target does nothing, so it is not
                // registered or applied a second time.
                if (value != targetTextControl)
                {
                    //============ REMOVE PREVIOUS Target
                    if (targetTextControl != null)
                    {
                        // Both the base-class hooks and this class's hooks come off, and the
                        // styler unregisters, before the field changes, so the old control stops
                        // driving this styler.
                        base.removeTargetEvents(targetTextControl);
                        removeTargetEvents(targetTextControl);
                        targetTextControl.removeStyler(this);
                        targetTextControl = null;
                    }
                    targetTextControl = value;
                    //============ ADD NEW Target
                    if(value != null)
                    {
                        base.addTargetEvents(value);
                        addTargetEvents(value);
                        targetTextControl = value;
                        targetTextControl.addStyler(this);
                        // Runs only after the hooks and the registration are in place, so it acts
                        // on the new target.
                        autoApply();
                    }
                }
            }
        }

        public override cuiWindow Target
        {
            get
            {
                return TargetText;
            }
            set
            {
                // Any window that isn't a text control is ignored and the current target is kept.
                if (value is cuiTextControl)
                {
                    TargetText = ((cuiTextControl)value);
                }
            }
        }

        public override cuiWindow Source
        {
            set
            {
                // A text control given as source also becomes the target, but only when no target
                // is set yet; the base stores the source in either case.
                if (value is cuiTextControl && TargetText == null)
                    TargetText = ((cuiTextControl)value);
                base.Source = value;
            }
        }

        /// <summary>
        /// Hook for subclasses to remove extra events from the text control; this version only
        /// forwards to the base.
        /// </summary>
        protected virtual void removeTargetEvents(cuiTextControl target)
        {
            base.removeTargetEvents(target);
        }


        protected virtual void addTargetEvents(cuiTextControl target)
        {
            base.addTargetEvents(target);
        }

        //EVENT CALLBACKS AND METHODS


        public override List<cuiAttributePair> getSerialAttributes()
        {
            var attrList = base.getSerialAttributes();
            return attrList;
        }

        public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
        {
            base.setSerialAttributes(attrList, relativeTo);

            // No keys are handled here; every pair falls to the default case.
            foreach (var pair in attrList)
            {
                switch (pair.Key)
                {
                    default:
                        break;
                }
            }
        }
    }
}
