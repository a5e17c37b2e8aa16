/*
 * Backs a dialog where the user chooses which log-file parameters are shown on a grid. The caller
 * supplies the list of ParameterViewModel items, and two commands set DisplayOnGrid to true or to
 * false on every item in it. The view model only flips flags on the shared items; it keeps no
 * separate selection of its own.
 */
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using System.Collections.Generic;
using System.Windows.Input;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile
{
    public class AddParametersViewModel : DialogViewModelBase
    {
        #region Constructor
        public AddParametersViewModel()
            : base(GlobalSettings.Instance.LogFileLogger)
        {
            DisplayName = UIStrings.CommModule_AddParameters;
        }
        #endregion // Constructor

        #region Commands
        /// <summary>
        /// Both commands are created once on first access and pass no can-execute check of their
        /// own.
        /// </summary>
        public ICommand SelectAllCmd
        {
            get
            {
                if (_selectAllCmd == null)
                {
                    _selectAllCmd = new RelayCommand(
                        param => this.SelectAllGridParameters()
                        );
                }
                return _selectAllCmd;
            }
        }

        public ICommand ClearAllCmd
        {
            get
            {
                if (_clearAllCmd == null)
                {
                    _clearAllCmd = new RelayCommand(
                        param => this.ClearAllGridParameters()
                        );
                }
                return _clearAllCmd;
            }
        }
        #endregion // Commands

        /// <summary>
        /// Must be assigned before either command runs, since the loops enumerate it directly.
        /// Assigning it raises no property-change notification.
        /// </summary>
        public List<ParameterViewModel> AvailableParameters
        {
            get { return _availableParameters; }
            set
            {
                _availableParameters = value;
            }
        }

        /// <summary>
        /// Changes the flag on the caller's item objects, so any other holder of the same items
        /// sees the new value.
        /// </summary>
        private void ClearAllGridParameters()
        {
            foreach (ParameterViewModel vwModelParam in AvailableParameters)
            {
                vwModelParam.DisplayOnGrid = false;
            }
        }

        private void SelectAllGridParameters()
        {
            foreach (ParameterViewModel vwModelParam in AvailableParameters)
            {
                vwModelParam.DisplayOnGrid = true;
            }
        }

        #region Fields
        RelayCommand _selectAllCmd;
        RelayCommand _clearAllCmd;
        #endregion

        private List<ParameterViewModel> _availableParameters;
    }
}
