/*
 * Page type used inside case sections. Both constructors set the same default BackgroundColor,
 * start and end only defer to the base page, and completion is signalled through the OnComplete
 * event raised from the overridable Completed method.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using Castle;
using Castle.UI;
using Castle.Serialization;
using Castle.Generics;
using Castle.Audio;
using CyleTia;

namespace CyleTia
{
	namespace Case
	{
        [XmlType("CyleTia.Case.Page")]
        public class Page : CyleTia.Page
        {
            /// <summary>
            /// goToPageUID carries the UID passed to Completed.
            /// </summary>
            public delegate void Finished( Page sender, string goToPageUID );
            public event Finished OnComplete;

            public Page()
            { 
                BackgroundColor = "0xFFFFFF";
            }
            public Page(string name, string _defaultLayout, string _defaultMainText, string _defaultEtcText) : base(name, _defaultLayout, _defaultMainText, _defaultEtcText)
            {
                BackgroundColor = "0xFFFFFF";
            }

            public override void start()
            {
                base.start();
            }
            public override void end()
            {
                base.end();
            }

            protected virtual void Completed(Page sender, string UID)
            {
                // Skipped when nobody has subscribed, so calling Completed without listeners does
                // nothing.
                if (OnComplete != null)
                {
                    OnComplete(sender, UID);
                }
            }

            [XmlIgnore]
            public override System.Type ContainerType
            {
                get
                {
                    // The container type is Section, not Chapter as in the book page type.
                    return typeof(Section);

                }
            }

        }
	}
}
