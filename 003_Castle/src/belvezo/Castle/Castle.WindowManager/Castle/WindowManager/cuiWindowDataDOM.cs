namespace Castle {

    /// <summary>
    /// the window data document of one window, listed by cuiWindowDataDOMManager.
    /// </summary>
    public class cuiWindowDataDOM {

        protected cuiWindow target = null;

        public cuiWindow Target {
            get {
                return target;
            }
        }
    }
}
