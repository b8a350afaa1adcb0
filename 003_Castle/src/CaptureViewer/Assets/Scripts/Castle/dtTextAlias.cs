/*
 * A text object that stands in for another text, identified by UID, and forwards reads and writes
 * of RawValue to it. The target is set directly through makeTextAlias, or resolved through the
 * owning manager's getText when AliasedTextUID is assigned, as happens during XML loading. Until a
 * target is resolved, RawValue falls back to a locally stored copy. makeAlias builds the
 * "$"-prefixed reference string for a UID.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Schema;
using System;
using Castle.Serialization;

namespace Castle
{
    public class dtTextAlias : dtText, iSerializable, iGloballyUniqueID
    {
        private dtTextInterface aliasedText;
        //new managers use this - for xml serialization
        private string _AliasedTextUID = string.Empty;
        //old managers that don't even know of text alias used this
        private string tempRawValue = string.Empty;

        /// <summary>
        /// Both public constructors give the alias a fresh GUID. Because UID is excluded from XML,
        /// an alias loaded from XML keeps the GUID generated here.
        /// </summary>
        public dtTextAlias()
            : base(dtManager.getDTManager(), string.Empty)
        {
            generateGUID();
        }

        public dtTextAlias(string aliasedTextUID)
            : base(dtManager.getDTManager(), string.Empty)
        {
            generateGUID();
            AliasedTextUID = aliasedTextUID;
        }

        /// <summary>
        /// Keeps the caller's uid and does not generate a GUID.
        /// </summary>
        protected dtTextAlias(dtManager manager, string uid)
            : base(manager, uid)
        {
        }

        [XmlIgnore]
        public override string UID
        {
            get
            {
                return base.UID;
            }
            set
            {
                base.UID = value;
            }
        }


        public void generateGUID()
        {
            UID = System.Guid.NewGuid().ToString();
        }

        public static dtTextAlias makeTextAlias(dtManager manager, string uid, dtTextInterface aliasedText)
        {
            dtTextAlias newAlias = new dtTextAlias(manager, uid);
            newAlias.setAlias(aliasedText);
            return newAlias;
        }

        public string AliasedTextUID
        {
            get
            {
                return _AliasedTextUID;
            }
            set
            {
                setAlias(value);
            }
        }

        public override string RawValue
        {
            get
            {
                if (aliasedText != null)
                {
                    return aliasedText.RawValue;
                }
                else
                {
                    return tempRawValue;
                }
            }
            set
            {
                // The local copy is written even when a target exists, so the value remains if the
                // alias later loses its target.
                tempRawValue = value;
                if (aliasedText != null)
                {
                    aliasedText.RawValue = value;
                }
            }
        }

        private void setAlias(string aliasedTextUID)
        {
            _AliasedTextUID = aliasedTextUID;
            // Without a manager only the UID is stored and the alias stays unresolved, so RawValue
            // keeps reading tempRawValue.
            if (manager != null)
            {
                aliasedText = manager.getText(_AliasedTextUID, true);
            }
        }

        private void setAlias(dtTextInterface text)
        {
            aliasedText = text;
            // A null target resets the stored UID to an empty string.
            _AliasedTextUID = text != null ? text.getUID() : string.Empty;
        }

        public static string makeAlias(dtTextInterface text)
        {
            return "$" + text.getUID();
        }

        public static string makeAlias(string uid)
        {
            // The uid abc gives "$abc". The text overload needs a non-null text, because it calls
            // getUID on it.
            return "$" + uid;
        }        
    }
}
