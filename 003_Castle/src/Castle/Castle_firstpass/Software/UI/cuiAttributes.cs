/*
 * Settings for a pooled resource: either destroyed with its window, or shared in the pool.
 */
using UnityEngine;
using Castle;
using static Castle.Defines;
using Castle.Units;

namespace Castle {
    public enum caResourcePoolSetting { DESTROY_WITH_WINDOW, SHARE_IN_POOL }
}
