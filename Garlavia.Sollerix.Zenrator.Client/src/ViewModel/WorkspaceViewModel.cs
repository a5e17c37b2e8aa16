using System;
using System.Windows.Input;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    /// <summary>
    /// WorkspaceViewModel serves as the base class of all workspaces
    /// currently active and displayed by the Main Window.  Views bind to
    /// a workspace (a WorkspaceViewModel) in order to get their content.
    /// All workspaces also have a "close command".
    /// </summary>
    public abstract class WorkspaceViewModel : ViewModelBase
    {
        /// <summary>
        /// The logger is passed straight to ViewModelBase.
        /// </summary>
        protected WorkspaceViewModel(log4net.ILog log) : base(log)
        {}

        RelayCommand _closeCommand;
        /// <summary>
        /// Both prompt flags only store values here. They are virtual so a workspace can compute
        /// them instead.
        /// </summary>
        private bool _promptOnTabChange;
        private bool _promptOnExit;

        #region Public Members
        /// <summary>
        /// Gets whether the user should be prompted if this tab wants to be closed
        /// because another tab has been selected/clicked
        /// </summary>
        public virtual bool PromptOnTabChange
        {
            get { return _promptOnTabChange; }
            set { _promptOnTabChange = value; }
        }
        /// <summary>
        /// Gets whether the user should be prompted if this tab wants to be closed
        /// because the application wants to exit
        /// </summary>
        public virtual bool PromptOnExit
        {
            get { return _promptOnExit; }
            set { _promptOnExit = value; }
        }

        /// <summary>
        /// This is the ViewModels Activation handler, When a workspace gets selected this method gets called.
        /// </summary>
        public virtual void Activated() { return; }
        
        /// <summary>
        /// Created on first read, after which the same command instance is returned.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand(param => this.OnRequestClose());

                return _closeCommand;
            }
        }
        #endregion

        // --------------------------------------------------------------------

        #region RequestClose [event]
        /// <summary>
        /// Raised when this workspace should be removed from the UI.
        /// </summary>
        public event EventHandler RequestClose;

        private void OnRequestClose()
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot leave a null delegate to invoke.
            EventHandler handler = this.RequestClose;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        #endregion // RequestClose [event]
    }
}
