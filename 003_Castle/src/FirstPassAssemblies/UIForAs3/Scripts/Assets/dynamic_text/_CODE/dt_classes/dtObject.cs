/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using System.Xml.Serialization;

using UnityEngine;
using Castle;

/*!
 * \addtogroup dynamic_text
 * @{
 */

namespace Castle
{
    public class dtObject
    {
        public dtObject()
	    {

	    }
    }
}
/*! @} */
