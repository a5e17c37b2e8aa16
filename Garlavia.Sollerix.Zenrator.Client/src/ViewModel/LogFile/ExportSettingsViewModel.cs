/*
 * View model for an export-settings dialog that moves parameters between an ordered export list
 * (AllParameters) and a pool (AvailableParameters). Both collections are assigned from outside
 * through their properties. Delete, move up and move down act on the selection in the shared
 * GlobalSettings.Instance.ExportParamsListView, so that view must be set before they run. Adding
 * opens a popup over the pool, appends the items picked there and removes them from the pool.
 * Every edit keeps each exported item's IndexInExportList equal to its 1-based position, and gives
 * 255 to items that leave or stay outside the list.
 */
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile
{
    public class ExportSettingsViewModel : DialogViewModelBase
    {
        private const int PARAM_NOT_SELECTED_INDEX_VALUE = -1;

        #region Private Variables
        private RelayCommand _deleteCmd;
        private RelayCommand _addCmd;
        private RelayCommand _moveUpCmd;
        private RelayCommand _moveDownCmd;
        private RelayCommand _addParametersCmd;

        /// <summary>
        /// Created once and reused for every add; its AvailableParameters is pointed at the current
        /// pool before each showing.
        /// </summary>
        private AddParametersViewModel _addParamtersVM;
        private IDialogService _dialogService;

        #region  Popup Properties

        private bool _excludeMetaData;
        private ObservableCollection<ParameterViewModel> _allParameters;
        private List<ParameterViewModel> _availableParameters;

        #endregion Popup Properties

        #endregion Private Variables

        #region Constructors and Initialization

        /// <summary>
        /// IDialogService is resolved here, so it must already be registered with ServiceLocator
        /// when this dialog is constructed.
        /// </summary>
        public ExportSettingsViewModel()
            : base(GlobalSettings.Instance.LogFileLogger)
        {
            DisplayName = UIStrings.LogFileExport_Settings;
            _dialogService = ServiceLocator.Resolve<IDialogService>();
            _addParamtersVM = new AddParametersViewModel();
        }
        #endregion

        #region Commands

        /// <summary>
        /// Each command is built on first read and cached. DeleteCmd is the only one with a
        /// can-execute check.
        /// </summary>
        public ICommand DeleteCmd
        {
            get
            {
                return _deleteCmd ?? (_deleteCmd = new RelayCommand(param => DeleteParameter(), param => CanDeleteParameter()));
            }
        }

        /// <summary>
        /// AddCmd and AddParametersCmd run the same popup logic.
        /// </summary>
        public ICommand AddCmd
        {
            get { return _addCmd ?? (_addCmd = new RelayCommand(param => ShowAddParametersPopup())); }
        }

        public ICommand MoveUpCmd
        {
            get
            {
                return _moveUpCmd ?? (_moveUpCmd = new RelayCommand(param => MoveParameterUp()));
            }
        }

        public ICommand MoveDownCmd
        {
            get
            {
                return _moveDownCmd ?? (_moveDownCmd = new RelayCommand(param => MoveParameterDown()));
            }
        }

        public ICommand AddParametersCmd
        {
            get
            {
                return _addParametersCmd ?? (_addParametersCmd = new RelayCommand(param => ShowAddParametersPopup()));
            }
        }


        #endregion

        #region Public Properties

        public bool ExcludeMetaData
        {
            get { return _excludeMetaData; }
            set { _excludeMetaData = value; }
        }

        #endregion

        #region Overrided Functions

        public int WindowWidth
        {
            get
            {
                return 520;
            }
        }

        public int WindowHeight
        {
            get
            {
                return 500;
            }
        }

        #endregion

        #region  Popup Properties
        public ObservableCollection<ParameterViewModel> AllParameters
        {
            get { return _allParameters; }
            set { _allParameters = value; }
        }

        public List<ParameterViewModel> AvailableParameters
        {
            get { return _availableParameters; }
            set { _availableParameters = value; }
        }

        /// <summary>
        /// Returns false both when no pool has been assigned and when it is empty. Nothing raises
        /// change notification for it except the add and delete methods.
        /// </summary>
        public Boolean EnableAddButton
        {
            get
            {
                if (AvailableParameters == null)
                    return false;
                return AvailableParameters.Count > 0;
            }
        }

        #endregion Popup Properties

        #region Private Functions

        /// <summary>
        /// An item counts as chosen when its DisplayOnGrid is true after the dialog closes. Chosen
        /// items are appended in pool order, and the rest are marked 255.
        /// </summary>
        private void ShowAddParametersPopup()
        {
            if (AvailableParameters.Count > 0)
            {
                _addParamtersVM.AvailableParameters = AvailableParameters;

                bool? dialogResult = _dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, _addParamtersVM);

                byte indexInExportList = 1; //to Start '1', Magic number ''
                if (dialogResult.Value)
                {
                    foreach (ParameterViewModel parameter in AvailableParameters) //move it back to the original list
                    {
                        if (parameter.DisplayOnGrid)
                        {
                            AllParameters.Add(parameter);
                            // The new count is the appended item's 1-based position; for example,
                            // adding to a list of 3 gives 4.
                            parameter.IndexInExportList = (byte)AllParameters.Count;
                            indexInExportList++;
                        }
                        else //put them back on...
                            parameter.IndexInExportList = 255; //Magic number
                    }

                    // remove them from the Available Parameters
                    bool found;
                    // The scan restarts after every RemoveAt so that removal never shifts items
                    // under a running index, and it stops after a full pass finds nothing. For
                    // example, pool [A*, B, C*] loses A, then C, and then a third pass ends the
                    // loop.
                    do
                    {
                        found = false;
                        int listcount = AvailableParameters.Count;
                        for (int i = 0; i < listcount; i++)
                        {
                            if (AvailableParameters[i].DisplayOnGrid)
                            {
                                AvailableParameters.RemoveAt(i);
                                found = true;
                                break;
                            }
                        }
                    } while (found);
                }
            }

            // Runs even when the pool was empty or the dialog returned false.
            GlobalSettings.Instance.ExportParamsListView.Items.Refresh();
            OnPropertyChanged("EnableAddButton");
        }

        /// <summary>
        /// Each selected item returns to the pool and is marked 255. The remaining list is then
        /// renumbered to close the gaps.
        /// </summary>
        private void DeleteParameter()
        {
            if (GlobalSettings.Instance.ExportParamsListView.SelectedItems.Count <= 0)
                return;

            for (int i = GlobalSettings.Instance.ExportParamsListView.SelectedItems.Count - 1; i >= 0; i--) // Remove it back the list.
            {
                ParameterViewModel param = (ParameterViewModel)GlobalSettings.Instance.ExportParamsListView.SelectedItems[i];
                AvailableParameters.Add(param);
                AllParameters.Remove(param);
                param.IndexInExportList = 255;
            }

            // For example, deleting B from [A, B, C] leaves A at 1 and C at 2.
            for (int i = 0; i < AllParameters.Count; i++)
            {
                AllParameters[i].IndexInExportList = (byte)(i + 1);
            }

            GlobalSettings.Instance.ExportParamsListView.Items.Refresh();
            OnPropertyChanged("EnableAddButton");
        }

        /// <summary>
        /// Selected positions are sorted ascending and moved up one at a time from the top, and an
        /// item already at position 0 stays put. For example, in [A, B, C] with C selected, Move(2,
        /// 1) gives [A, C, B], then B gets 3 and C gets 2.
        /// </summary>
        private void MoveParameterUp()
        {
            List<int> indexRow = new List<int>();
            for (int i = 0; i < GlobalSettings.Instance.ExportParamsListView.SelectedItems.Count; i++)
            {
                int index = AllParameters.IndexOf((ParameterViewModel)GlobalSettings.Instance.ExportParamsListView.SelectedItems[i]);
                indexRow.Add(index);
            }
            indexRow.Sort();

            for (int i = 0; i < indexRow.Count; i++)
            {
                int index = indexRow[i];
                if (index != 0)
                {
                    AllParameters.Move(index, index - 1);
                    AllParameters[index].IndexInExportList = (byte)(index + 1);
                    AllParameters[index - 1].IndexInExportList = (byte)index;
                }
                GlobalSettings.Instance.ExportParamsListView.Items.Refresh();
            }
        }

        private void MoveParameterDown()
        {
            List<int> indexRow = new List<int>();
            for (int i = 0; i < GlobalSettings.Instance.ExportParamsListView.SelectedItems.Count; i++)
            {
                int index = AllParameters.IndexOf((ParameterViewModel)GlobalSettings.Instance.ExportParamsListView.SelectedItems[i]);
                indexRow.Add(index);
            }
            indexRow.Sort();

            // Positions are processed from highest to lowest, so a lower selected item moves only
            // after the one below it. The last item stays put.
            for (int i = indexRow.Count - 1; i >= 0; i--)
            {
                int index = indexRow[i];
                if (index != (AllParameters.Count - 1))
                {
                    AllParameters.Move(index, index + 1);
                    AllParameters[index].IndexInExportList = (byte)(index + 1);
                    AllParameters[index + 1].IndexInExportList = (byte)(index + 2);
                }
                GlobalSettings.Instance.ExportParamsListView.Items.Refresh();
            }
        }



        /// <summary>
        /// Deletion needs at least one selected row. It is refused when every exported item is
        /// selected, so one delete can never empty the export list.
        /// </summary>
        private bool CanDeleteParameter()
        {
            bool CanDelete = false;
            if (GlobalSettings.Instance.ExportParamsListView != null)
            {
                int index = GlobalSettings.Instance.ExportParamsListView.SelectedIndex;
                if (index >= 0) //at least one selected
                    CanDelete = true;
            }

            if (GlobalSettings.Instance.ExportParamsListView != null && GlobalSettings.Instance.ExportParamsListView.SelectedItems.Count == AllParameters.Count)
                CanDelete = false;

            return CanDelete;
        }
        #endregion
    }
}
