using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security;
using Castle;
using Castle.Utilities;

using UnityEngine;

/*!
 * \addtogroup dynamic_text
 * @{
 */

namespace Castle
{
    /// <summary>
    /// Dynamically font referencing text object.
    /// 
    /// Holds information about a header and collection of strings stored under a unique identifier uid. Internal and external text referencing is also handled.
    /// <c>A $uid</c> - renders the value stored in the location "uid"
    /// <c>$$</c> - renders a single "$" character
    /// 
    /// Example:
    /// dtText obj = dtText.makeText(manager, "txt_main_title_screen");
    /// obj.rawValue = "~RFont1 this is the main title~CFont1";
    /// 
    /// Above text will render as:
    /// RenderedDOM{
    ///     FontTag{ RenderedDOM{
    ///           CharacterTags[]}}
    ///     FontTag{ RenderedDOM{
    ///          CharacterTags[]}}}
    /// </summary>
    public class dtText : dtManagedObject, dtAliasable, dtTextInterface
    {
        public event Defines.SetStringDelegate OnValueChange;

        protected List<dtTextInterface> references = new List<dtTextInterface>();
        protected TextDOM dom;
        protected bool allowReferences = true;
        protected string rawValue = String.Empty;
        private string cachedValue = String.Empty;
        private bool recursedInterpretation;

        private bool initRemove;

        /// <summary>Default constructor. </summary>
        public dtText() : base(dtManager.getDTManager(), String.Empty) {}

        protected dtText(dtManager manager, string uid) : base(manager, uid)
        {
            if (manager != null) { manager.addText(this); }
        }
        
        #region factory methods
        public static dtText makeText(dtManager manager, string uid, string rawValue = "")
        {
            //Check if the manager or the singleton have a dtText by uid.
            dtTextInterface obj = null;

            uid = uid.Replace(' ', '\0');
            if ((manager != null && uid != System.String.Empty) && manager.hasText(uid)) { obj = manager.getText(uid); } 
            else { obj = new dtText(manager, uid); }
            obj.RawValue = rawValue;
            return (dtText)obj;
        }

        public static dtText makeText(string uid, string rawValue)
        {
             return makeText(dtManager.getDTManager(), uid, rawValue);
        }
        #endregion
        
        ~dtText() { }

        #region specific public methods

        public void addOnValueChangeDelegate(Defines.SetStringDelegate func) { this.OnValueChange += func; }

        public bool isValid() { return (this.interpret()); }

        [XmlIgnore]
        public bool AllowReferences { get { return allowReferences; } set { allowReferences = value; } }

        #endregion

        #region referencing methods

        //PRIVATE - parse/validate/compile/reference raw string with tokenizer/lexer
        protected bool interpret()
        {
            //Text references are disabled
            if (allowReferences == false)
            {
                // With references disabled, the raw text is XML-escaped and '$' sequences are kept
                // literally.
                cachedValue = SecurityElement.Escape(rawValue);
                dom = new TextDOM(cachedValue, null, null, true);
                return true;
            }
            // This guards against a reference cycle. If a referenced text leads back here during
            // interpretation, the inner call returns false and leaves cachedValue unchanged.
            if (recursedInterpretation) { return false; }
            recursedInterpretation = true;
            //Clear existing refs
            for (int i = 0; i < references.Count; i++)
            {
                dtTextInterface obj = references[i];
                // Unsubscribing before re-parsing means references dropped from the new raw value
                // stop triggering updates.
                obj.OnValueChange -= referencesValueChange;
            }
            references.Clear();

            //Cache string
            cachedValue = String.Empty;
            string refID;
            string text = rawValue;
            // A raw value without any '$' is copied as is, skipping the lexer.
            if(rawValue != null && !rawValue.Contains("$"))
            {
                cachedValue = text;
            }
            else if(text != null)
            while (text.Length > 0)
            {
                if (text[0] == '$')
                {
                    // Escape
                    if (text.Length > 1 && text[1] == '$') { cachedValue += text[0]; text = text.Remove(0, 2); }
                    // Reference
                    else if (isReference(text, out text , out refID))
                    {
                        //lookup ref in managers
                        dtTextInterface obj = null;
                        if (Manager != null)
                        {
                            if (!Manager.existsText(refID)) 
                            { 
                                if (refID.StartsWith("Anti"))
                                    Debug.Log(getUID() + " cannot find refID:" + refID + " in Singleton?: " + dtManager.getDTManager().hasText(refID));
                                // A missing reference is taken from the singleton when it exists
                                // there. Otherwise a singleton placeholder is created with raw
                                // value "$$"+refID, which renders as "$refID", e.g. "$$name"
                                // renders "$name". A later addText of that uid on the singleton
                                // updates the placeholder, and the change event re-renders this
                                // text.
                                obj = dtManager.getDTManager().existsText(refID) ? dtManager.getDTManager().getText(refID) : makeText(dtManager.getDTManager(), refID, "$$" + refID); // a text of the singleton or of another source: use it, do not overwrite it
                            }
                            else
                            {
                                 obj = Manager.getText(refID);
                            }

                        }
                        else { obj = dtManager.getDTManager().getText(refID, false); }

                        //Does Ref Exist?
                        if (obj != null)
                        {
                            if (getUID().StartsWith("48aa8a1e"))
                                Debug.Log(getUID() + "interpret lookup Ref.DomValue:" + obj.DomValue + " RawValue:" + obj.RawValue);

                            references.Add(obj);
                            obj.OnValueChange += referencesValueChange;
                            // The referenced text's DomValue is inlined, not its Value.
                            cachedValue += obj.DomValue;
                        }
                        else
                        {   //leave something: the reference text intact if ref not found
                            // The original "$refID" is kept so an unresolved reference stays
                            // visible.
                            cachedValue += "$" + refID;
                        }
                    }
                    // Literal $, not escaped, not valid reference
                    else 
                    {
                        // A '$' not followed by a valid identifier is kept, e.g. "$ 5" stays "$
                        // 5".
                        cachedValue += text[0];
                        text = text.Remove(0, 1);
                    }
                }
                else
                {//Plainated text with '$'s in it
                    cachedValue += text[0];
                    text = text.Remove(0, 1);
                }
            }
            else
            {
                Debug.LogWarning("dtText.interpret failed on ["+this.UID+"] the RawValue is null");
            }
            // The DOM is rebuilt even when the raw value is null, from an empty cachedValue.
            dom = new TextDOM(cachedValue, null, null, true);
            recursedInterpretation = false;
            return true;
        }

        //PRIVATE - Updates State
        protected void referencesValueChange(string val)
        {
            // Any change in a referenced text re-interprets the whole raw value and then forwards
            // the new rendered value.
            interpret();
            if (OnValueChange != null) { OnValueChange(this.Value); }
        }

        private bool isReference(string input, out string remainder, out string refID)
        {
            bool result = true;
            refID = String.Empty;
            remainder = input;

            // A reference needs at least "$" plus one character.
            if (input.Length < 2) { return false; }
            if (input[0] == '$') { result &= midCharacter(input.Substring(1), out remainder, ref refID); }
            else { result = false; }

            if (!result) { remainder = input; }
            return result;
        }
        // PRIVATE - lexer helper method
        private bool midCharacter(string input, out string remainder, ref string refID)
        {
            string prefix = System.String.Empty;
            string postfix = System.String.Empty;
            remainder = input;

            if (input.Length == 0) {return false;}
            // The match is greedy and recursive, one call per character. Identifier characters are
            // letters, digits, '.' and '_', but the last character must be alphanumeric. So
            // "$a.b." yields refID "a.b" with remainder ".", and "$user!" yields "user" with
            // remainder "!".
            if (System.Text.RegularExpressions.Regex.IsMatch(input.Substring(0, 1), "[a-zA-Z0-9\\._]") && midCharacter(input.Substring(1), out prefix, ref postfix)) 
            {
                refID += input[0];
                refID += postfix;
                remainder = prefix;
                return true;
            }
            if (finalCharacter(input, out prefix, ref postfix))
            {
                refID += postfix;
                remainder = prefix;
                return true;
            }
            return false;
        }
        // PRIVATE - lexer helper method
        private bool finalCharacter(string input, out string remainder, ref string refID)
        {
            remainder = input;
            if (System.Text.RegularExpressions.Regex.IsMatch(input.Substring(0, 1), "[a-zA-Z0-9]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                refID += input[0];
                remainder = input.Remove(0, 1);
                return true;
            }
            return false;
        }

        #endregion

        #region general methods and properties

        /// <summary> A locally unique id used to identify this dynamic string data</summary>
        public override String UID
        {
            get 
            {
                return uid;
            }
            set
            {
                // removeText clears this text's manager, so the manager is saved and restored
                // before re-adding the text under the new uid.
                if (value != uid)
                {
                    dtManager manager = this.manager;
                    if (manager != null) { manager.removeText(this); }//Remove from current index
                    uid = value;
                    this.manager = manager;
                    if (manager != null) { manager.addText(this); }//Add to new index
                }
            }
        }

        /// <summary>Returns the fully parsed and rendered text.</summary>
        [XmlIgnore]
        public string Value
        {
            get
            {
                if (dom != null) { return dom.TopNode.ToString();}
                return cachedValue;
            }
        }

        /// <summary>Returns the TextDOMs CSharpXML string</summary>
        [XmlIgnore]
        public string DomValue
        {
            get
            {
                if (dom != null) { return dom.DomValue; }
                return cachedValue;
            }
        }

        /// <summary> The raw, uninterpreted text; setting it re-interprets the text and raises OnValueChange.</summary>
        public virtual string RawValue
        {
            get { return rawValue; }
            set
            {
                // Assigning an unchanged value neither reinterprets nor raises OnValueChange.
                if (value != rawValue)
                {
                    rawValue = value;
                    this.interpret();
                    if(this.getUID().StartsWith("Sodium"))
                        Debug.Log(string.Format("rawValue = value? {0} = {1}",rawValue,value));

                    if (OnValueChange != null) { OnValueChange(this.Value); }
                }
            }
        }

        [XmlIgnore]
        public TextDOM Dom
        {
            get
            {
                if (dom == null) { dom = new TextDOM(cachedValue, null, null, true); }
                return dom;
            }
        }
        #endregion

        #region serialization methods
        /// <summary> The shell xml object representing a static instance of a dt_text</summary>
        public virtual dtTextData getTextData()
        {
            dtTextData data = new dtTextData();
            data._uid = this.UID;
            data._value = this.RawValue;
            return data;
        }

        /// <returns>True if this object has no manager.</returns>
        public bool isLocal() { return this.Manager == null; }

        #endregion

        #region events
        /// <summary>
        /// Constructs a <c>cmEvent</c> carrying this text's raw value
        /// and queues it on the <c>cmManager</c>.
        /// </summary>
        /// <param name="prio">(OPTIONAL; Default = VERBOSE) The <c>dt_text</c> event priority. <see cref = "Castle.cmEvent.EventPriority">Event Priority Levels</see></param>
        public void fileEvent(cmEvent.EventPriority prio = cmEvent.EventPriority.VERBOSE)
        {
            // The event carries the raw value, not the rendered text.
            cmEvent eve = cmEvent.makeEvent(this.getUID(), cmEvent.EventClass.DATA, prio, cmEvent.EventInstance.INSTANCE, "dtText.setRawValue",rawValue, cmEvent.EventAccess.PUBLIC);

            // Queue the event to be dispatched
            cmManager.get().addEvent(eve);
        }
        #endregion

        public void setManager(dtManager mgr)
        {
            dtManager prevManager = this.manager;
            // Clearing the manager first matters because removeText calls setManager(null) on
            // texts it owns, which would otherwise recurse back here.
            this.manager = null; // necessary to stop infinite recursion - removeText sets the object manager causing a loop;
            if (prevManager != null) { prevManager.removeText(this); }
            this.manager = mgr;
            if (this.manager != null)
            {
                // addText sees that Manager already equals mgr and stores the text without calling
                // setManager again.
                this.manager.addText(this);
            }
        }

        String dtTextInterface.getUID() { return this.getUID(); }
        dtManager dtTextInterface.Manager { get { return this.Manager; } }

    }// end dtText
}//end nameSpace castle 
/*! @} */
