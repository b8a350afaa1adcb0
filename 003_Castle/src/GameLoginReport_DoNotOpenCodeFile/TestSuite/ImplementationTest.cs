/*
 * Abstract base for implementation tests. It checks which types it can test, runs start on an
 * object, then update and end, and can clean everything up.
 */
namespace CogentTestSuite
{

    public abstract class ImplementationTest : BaseTest
    {
        protected ImplementationTest()
        {
        }

        /// <summary>
        /// can implement testing against this object
        /// </summary>
        public bool CanApplyToObject(object obj)
        {
            // Passes the runtime type of obj to CanApplyToType; a null obj throws
            // NullReferenceException.
            return CanApplyToType(obj.GetType());
        }

        public abstract bool CanApplyToType(System.Type type);
        public abstract void start(object obj);
        public abstract void update();
        public abstract void end();
        public abstract void cleanAll();
    }
}
