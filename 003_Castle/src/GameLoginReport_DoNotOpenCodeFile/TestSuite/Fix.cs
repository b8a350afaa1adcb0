/*
 * Abstract base for fixes that check whether they apply to a type and then run a start, update and
 * end cycle.
 */
namespace CogentTestSuite
{

    public abstract class Fix : BaseTest
    {
        protected Fix()
        {
        }

        public bool CanApplyToObject(object obj)
        {
            // Uses the object's runtime type, not its declared type; a null obj throws
            // NullReferenceException.
            return CanApplyToType(obj.GetType());
        }

        public abstract bool CanApplyToType(System.Type type);
        public abstract void start(object obj);
        public abstract void update();
        public abstract void end();
    }
}
