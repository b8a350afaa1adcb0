/*
 * A property inspector that also names the type it inspects.
 */
using System;
using UnityEngine;

public interface CastlePropertyInspector : PropertyInspector {
    Type InspectsType { get; }
}
