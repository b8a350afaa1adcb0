/*
 * Data message with a page-completion flag, page UIDs to complete and unlock, and popup settings.
 * All of these are public, so XML serialization writes them; the constructor only sets Name.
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
using CyleTia;

namespace CyleTia
{
    [XmlType("CyleTia.GuideEndMessage")]
    public class GuideEndMessage : BlockConditionMessage
    {
        public bool SetCasePageComplete;
        public string CompleteCasePageUID = string.Empty;
        public string UnlockCasePageUID = string.Empty;
        public string PopupAlertMessage = "Click to continue.";
        /// <summary>
        /// Defaults to true, unlike in CasePageCompletedMessage.
        /// </summary>
        public bool ShowPopupAlert = true;

        public GuideEndMessage() : base()
        {
            this.Name = "Guide End Message";
        }
    }
}
