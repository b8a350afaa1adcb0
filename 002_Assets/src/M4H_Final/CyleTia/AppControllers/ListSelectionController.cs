using Castle;
using CyleTia.Configuration;

namespace CyleTia
{
    public class ListSelectionController
    {
        private ListSelectionModel _model;
        private ListSelectionView _view;

        private bool _isOpen = false;

        public event ListSelectionControllerEvent RequestBack;
        public event ListSelectionControllerEvent RequestSubmit;
        
        public delegate void ListSelectionControllerEvent(ListSelectionController sender);

        /// <summary>
        /// Gets the <code>ListSelectionModel</code> that this view is using.
        /// </summary>
        public ListSelectionModel model
        {
            get { return _model; }
        }

        /// <summary>
        /// Gets the <code>ListSelectionView</code> that this controller is managing.
        /// </summary>
        public ListSelectionView view
        {
            get { return _view; }
        }

        /// <summary>
        /// Open this view.
        /// </summary>
        public void open()
        {
            _isOpen = true;
            view.TopWindow.Show = true;
        }

        /// <summary>
        /// Called when the submit button is released. Sends the RequestSubmit event.
        /// </summary>
        /// <param name="sender"></param>
        private void view_SubmitButtonRelease(ListSelectionView sender)
        {
            if (RequestSubmit != null)
                RequestSubmit(this);
        }

        /// <summary>
        /// Called when the back button is released. Sends the RequestBack event.
        /// </summary>
        /// <param name="sender"></param>
        private void view_BackButtonRelease(ListSelectionView sender)
        {
            if (RequestBack != null)
                RequestBack(this);
        }

        /// <summary>
        /// Gets if this controller is open.
        /// </summary>
        /// <returns></returns>
        public bool isOpen()
        {
            return _isOpen;
        }

        /// <summary>
        /// Close this view.
        /// </summary>
        public void close()
        {
            _isOpen = false;
            view.TopWindow.Show = false;
        }

        /// <summary>
        /// Create a new controller for the list selection view with an instance of a model and an 
        /// instance of a view configuration. If the model is nulled, a new one is generated.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="configuration"></param>
        public ListSelectionController(ListSelectionModel model = null, CyleTia.Configuration.ListSelectionViewConfiguration configuration = null)
        {
            //Set the model, if none is defined, generate a new one
            if (model != null)
                _model = model;
            else _model = new ListSelectionModel();

            //Create the ListSelectionView based off of the view configuration
            _view = new ListSelectionView(this, configuration);
            
            //Initialize the views header title and instruction, and back button
            view.TitleLabelValue = _model.Title;
            view.InstructionLabelValue = _model.Instruction;
            view.ItemList = _model.ItemList;
            view.submitButton.Value = _model.SubmitButtonText;
            view.backButton.Show = _model.ShowBackButton;

            //Add listeners for the submit and back buttons
            view.OnSubmit += view_SubmitButtonRelease;
            view.OnBack += view_BackButtonRelease;

        }
    }
}
