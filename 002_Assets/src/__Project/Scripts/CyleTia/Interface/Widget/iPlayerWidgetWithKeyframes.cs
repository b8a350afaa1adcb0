/*
 * Player widget that is also a layout model, with a name and a settable list of keyframes.
 */
using System.Collections.Generic;
using Castle;
using Castle.Layouts;

namespace CyleTia.Widgets
{
	public interface iPlayerWidgetWithKeyframes : LayoutModel, iPlayerWidget_v1
	{
        List<PlayerKeyFrame> KeyFrames
        {
            get;
            set;
        }

		string Name{get;}

        
	}

}
