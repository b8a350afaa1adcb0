/*
 * Binds a styler to a second window, its source, besides the window it styles, and finds that
 * source lazily from a stored name or path. Serialized data feeds findSourceWindow_ByName or
 * findSourceWindow_ByPath. If the window cannot be reached yet, searchForSource tries again when
 * the target's window manager changes. When SearchSourcePath_UntilFound is set, it also re-queues
 * itself for the next frame while a path stays unresolved. Once a source is set, the path to it
 * relative to the target is recorded and the name is cleared, and subclasses hook source changes
 * through addSourceEvents and removeSourceEvents.
 */
using System.Collections.Generic;
using UnityEngine;

using Castle.Units;

namespace Castle
{
    public class cuiStyler_Sourced : cuiStyler_Base
    {
        bool firstSearch = true;
        bool secondSearch = true;
        cuiWindow source;
        public bool SearchSourcePath_UntilFound;
        string sourcePath = string.Empty;
        string sourceName = string.Empty;


        protected cuiStyler_Sourced() : base()
        {

        }

        protected cuiStyler_Sourced(cuiStyler_Sourced copy) : base(copy)
        {
            SearchSourcePath_UntilFound = copy.SearchSourcePath_UntilFound;
            Source = copy.Source;
            sourcePath = copy.sourcePath;
            sourceName = copy.sourceName;
        }

        public override void destroy()
        {
            if (Target != null && Target.WindowManager != null)
                Target.WindowManager.OnNextFrameUpdate -= searchForSource;
            base.destroy();
        }

        public virtual cuiWindow Source
        {
            get
            {
                return source;
            }

            set
            {
                // Assigning the current source again does nothing, so events are not hooked twice
                // and autoApply does not run again.
                if (value != source)
                {
                    //============ REMOVE PREVIOUS SOURCE
                    if (Source != null)
                    {
                        // Events are detached from the old window before it drops this styler, and
                        // the field is cleared before any new source is attached.
                        removeSourceEvents(source);

                        Source.removeStyler(this);
                        source = null;
                    }
                    //============ ADD NEW SOURCE
                    if (value != null)
                    {
                        addSourceEvents(value);

                        source = value;
                        // A newly set source replaces any pending name or path: the path is
                        // recomputed relative to Target, or left empty with no Target, and the
                        // name is cleared so serialization records the path instead.
                        sourcePath = string.Empty;
                        firstSearch = true;
                        if (Target != null)
                            sourcePath = Target.getPathToAnyRelative(source);
                        sourceName = string.Empty;

                        autoApply();
                    }
                }
            }
        }

        public override void remove()
        {
            // Clearing Source first detaches events and unregisters from the source window before
            // the base removal runs.
            Source = null;
            base.remove();
        }

        protected virtual void removeSourceEvents(cuiWindow win)
        {

        }
        protected virtual void addSourceEvents(cuiWindow win)
        {

        }

        public override cuiStyler copy()
        {
            return new cuiStyler_Sourced(this);
        }


        //EVENT CALLBACKS AND METHODS
        protected override void HandleWinOnWindowManagerChange(cuiManagedObject sender)
        {
            // A target that has just joined a window manager may now reach a source that could not
            // be found earlier.
            searchForSource();
            base.HandleWinOnWindowManagerChange(sender);
        }

        protected void searchForSource()
        {
            // A name takes priority over a path, and nothing is searched while the target has no
            // window manager or a source is already set.
            if (Target != null &&
                 Target.WindowManager != null &&
                 Source == null)
            {
                if (sourceName != string.Empty)
                {
                    findSourceWindow_ByName(sourceName);
                }
                else if (sourcePath != string.Empty)
                {
                    findSourceWindow_ByPath(sourcePath);
                }
            }

            if (Target != null &&
                Target.WindowManager != null &&
                Source == null &&
                sourcePath != string.Empty &&
                SearchSourcePath_UntilFound)
            {
                // Removing before adding keeps this styler subscribed at most once, so repeated
                // misses do not pile up handlers.
                Target.WindowManager.OnNextFrameUpdate -= searchForSource;
                Target.WindowManager.OnNextFrameUpdate += searchForSource;
            }
        }

        void findSourceWindow_ByName(string name)
        {
            sourceName = name;
            if (Target != null)
            {
                // The result is assigned even when the lookup fails; with no current source a null
                // assignment changes nothing, so sourceName stays for a later search.
                Source = Target.getWindowByName(sourceName);
            }
            else if (cuiWindowManager_Unity.get() != null &&
                    cuiWindowManager_Unity.get().getTopWindow() != null)
            {
                // Without a target, the name is looked up from the window manager's top window
                // instead.
                Source = cuiWindowManager_Unity.get().getTopWindow().getWindowByName(sourceName);
            }
        }

        void findSourceWindow_ByPath(string path)
        {
            sourcePath = path;
            cuiWindow foundSource = null;
            if (Target != null)
            {
                foundSource = Target.getWindowByPath(sourcePath, false, true);
            }
            else if (cuiWindowManager_Unity.get() != null &&
                    cuiWindowManager_Unity.get().getTopWindow() != null)
            {
                foundSource = cuiWindowManager_Unity.get().getTopWindow().getWindowByPath(sourcePath, false, false);
            }
            // Only a hit is assigned, so a failed lookup never clears an existing source, and
            // sourcePath keeps the requested path for later retries.
            if (foundSource != null)
                Source = foundSource;
        }

        public override List<cuiAttributePair> getSerialAttributes()
        {
            var attrList = base.getSerialAttributes();
            // Only one source reference is written, in this order of preference: the live path
            // from Target to the found source, then an unresolved path, then an unresolved name.
            if (Target != null && Source != null)
            {
                attrList.Add(new cuiAttributePair("SourcePath", Target.getPathToAnyRelative(Source)));
            }
            else if (sourcePath != string.Empty)
            {
                attrList.Add(new cuiAttributePair("SourcePath", sourcePath));
            }
            else if (sourceName != string.Empty)
            {
                attrList.Add(new cuiAttributePair("Source", sourceName));
            }
            attrList.Add(new cuiAttributePair("SearchSourcePath_UntilFound", SearchSourcePath_UntilFound.ToString()));
            return attrList;
        }

        public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
        {
            base.setSerialAttributes(attrList, relativeTo);

            // Entries are handled in list order, and each SourcePath or Source entry triggers an
            // immediate lookup; SearchSourcePath_UntilFound only affects later retries from
            // searchForSource.
            foreach (var pair in attrList)
            {
                switch (pair.Key)
                {
                    case "SourcePath":
                        findSourceWindow_ByPath(pair.Value);
                        break;
                    case "Source":
                        findSourceWindow_ByName(pair.value);
                        break;
                    case "SearchSourcePath_UntilFound":
                        // bool.Parse accepts True or False in any letter case and throws
                        // FormatException on anything else.
                        SearchSourcePath_UntilFound = bool.Parse(pair.Value);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
