/*
 * Base for design tests whose start, update and end do nothing but log a message until a subclass
 * overrides them.
 */
using UnityEngine;

namespace CogentTestSuite
{
    public abstract class DesignTest : BaseTest
    {
        protected DesignTest()
        {
        }

        /// <summary>
        /// Each default logs a message, so a subclass that did not override a step shows up in the
        /// log.
        /// </summary>
        public virtual void start()
        {
            Debug.Log("why are we running this?");
        }

        public virtual void update()
        {
            Debug.Log("why are we running this?");
        }

        public virtual void end()
        {
            Debug.Log("why are we running this?");

        }


    }
}
