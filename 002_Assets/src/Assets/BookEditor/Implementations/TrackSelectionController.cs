/*
 * Ties a TrackSelectionModel to a TrackSelectionView that the controller creates itself. It
 * forwards the view's submit and back actions as its own RequestSubmit and RequestBack events,
 * passing itself as sender. open and close show or hide the view's top window and record whether
 * it is open.
 */
namespace CyleTia
{
    using CyleTia.Model;
    using Castle;
    using Castle.Utilities;

    /// <summary>
    /// Assessment track selection controller.
    /// </summary>
    public class TrackSelectionController
    {
        public delegate void TrackSelectionControllerEvent(TrackSelectionController sender);

        /// <summary>
        /// Unlike the other two, this is a plain delegate field rather than an event, so outside
        /// code can assign it or invoke it directly; nothing in this class invokes it.
        /// </summary>
        public TrackSelectionControllerEvent RequestOpen;
        public event TrackSelectionControllerEvent RequestSubmit;
        public event TrackSelectionControllerEvent RequestBack;

        private TrackSelectionModel _model;
        public TrackSelectionModel model {
        	get { return _model; }
        }

        private TrackSelectionView _view;
        public TrackSelectionView view {
        	get { return _view; }
        }

        private bool _isOpen;

        public TrackSelectionController() {
            _model = new TrackSelectionModel();
            _view = new TrackSelectionView(this);
            _view.OnSubmit += TrackSelectionView_OnSubmit;
            _view.OnBack += TrackSelectionView_OnBack;
            // The back button's visibility is read from the model once, here; nothing in this
            // class updates it later.
            _view.backButton.Show = model.ShowBackButton;
        }

        public void open() {
            _isOpen = true;
            view.TopWindow.Show = true;
        }
        public bool isOpen() {
            return _isOpen;
        }
        public void close() {
            _isOpen = false;
            view.TopWindow.Show = false;
        }

        public void TrackSelectionView_OnSubmit(TrackSelectionView view) {
            // The button label changes to "Loading..." before the RequestSubmit subscribers run.
            view.submitButton.Value = "Loading...";
            RequestSubmit(this);
        }

        private void TrackSelectionView_OnBack(TrackSelectionView sender)
        {
            // Back is raised only when something has subscribed.
            if(RequestBack != null) RequestBack(this);
        }
    }
}
