/*
 * Data message with two guide flags, both true by default and serialized as public fields; the
 * constructor only sets Name.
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
    [XmlType("CyleTia.GuideStartMessage")]
    public class GuideStartMessage : BlockConditionMessage
    {
        public bool LockGuideOpen = true;
        public bool EnableGuideOpen = true;

        public GuideStartMessage() : base()
        {
            this.Name = "Guide Start Message";
        }
    }
}
