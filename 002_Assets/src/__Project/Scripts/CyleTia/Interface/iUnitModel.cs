/*
 * Unit model contract for a named, read-only layout model linked to a module and a container. It
 * holds widgets and block conditions, found by widget UID and by block name or UID.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Castle;
using Castle.Layouts;
using CyleTia.Sim;

namespace CyleTia
{
    public interface iUnitModel : iNamed, LayoutModelReadonly
    {
        ModuleModel Module
        {
            get;
            set;
        }
       
        iContainer Container
        {
            get;
            set;
        }

        Widget getWidgetByUID(string uid);
        List<Widget> Widgets
        {
            get;
        }
        List<BlockCondition> Block
        {
            get;
        }

        BlockCondition getBlock(string name);
        BlockCondition getBlockByUID(string uid);

    }
}
