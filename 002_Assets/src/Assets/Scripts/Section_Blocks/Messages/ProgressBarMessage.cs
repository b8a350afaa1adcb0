/*
 * Data message carrying a page path plus flags for progress-bar display and highlighting. The
 * protected flags are serialized through their public properties, and the constructor only sets
 * Name.
 */
using UnityEngine;
using System;
using Castle;
using Castle.Serialization;
using Castle.Generics;
using Castle.SectionBlock;
using Castle.SectionBlock.Messages;
using Castle.Serialization.Enums;
using Castle.XmlData;
using System.Xml.Serialization;

namespace CyleTia
{
    [XmlType("CyleTia.ProgressBarMessage")]
    public class ProgressBarMessage : BlockConditionMessage
	{
        /// <summary>
        /// Built from a default path string at construction, so every new message has a PagePath
        /// object rather than null.
        /// </summary>
        public ObjectPath PagePath = new ObjectPath("case://next");

        protected bool showInProgressBar = true;
        protected bool highlight = false;

        public ProgressBarMessage()
            : base()
        {
            this.Name = "Progress Message Message";
        }

        public bool ShowInProgressBar
        {
            get
            {
                return showInProgressBar;
            }
            set
            {
                showInProgressBar = value;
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
	}
}
