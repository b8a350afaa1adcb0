/*
 * Data message carrying a next-page ID, highlight and unlock flags, and popup alert settings. The
 * protected fields reach XML only through their public properties, since the serializer writes
 * only public members.
 */
using UnityEngine;
using Castle;
using Castle.Serialization;
using Castle.Generics;
using Castle.SectionBlock;
using Castle.SectionBlock.Messages;
using Castle.Serialization.Enums;
using Castle.XmlData;
using System.Xml.Serialization;
using Castle.Units;

namespace CyleTia
{
    [XmlType("CyleTia.CasePageCompletedMessage")]
    public class CasePageCompletedMessage : BlockConditionMessage
    {
        public bool ShowPopupAlert = false;
        public string PopupAlertMessage = "Click to continue.";
        public Vector2f PopupAlert_ScreenRelativeSize_Height = new Vector2f(0.3f, 0.1f);

        /// <summary>
        /// Default target used when no ID is supplied. ShowPopupAlert starts false here, unlike in
        /// GuideEndMessage.
        /// </summary>
        protected string nextPageID = "case://next";
        protected bool highlight = true;
        protected bool unlockPage = true;

		public CasePageCompletedMessage() : base ()
		{
			this.Name = "Case Page Completed Message";
		}
        /// <summary>
        /// Chains to the parameterless constructor first, so Name is set before NextPageID is
        /// assigned.
        /// </summary>
        public CasePageCompletedMessage(string _NextPageID)
            : this()
        { 
            this.NextPageID = _NextPageID;
        }

        public string NextPageID
        {
            get
            {
                return nextPageID;
            }
            set
            {
                nextPageID = value;   
            }
        }

        public bool Highlight
        {
            get
            {
                return highlight;
            }
            set
            {
                highlight = value;
            }
        }
        public bool Unlock
        {
            get
            {
                return unlockPage;
            }
            set
            {
                unlockPage = value;
            }
        }
        
    }
}
