/*
 * Backs the View Options dialog for a log file display. It holds the parameter list the caller
 * assigns, plus plain display settings: line thickness, symbols, grid and text size. Select All
 * and Clear All set DisplayOnGrid on every parameter. Index setters raise change notifications for
 * CurrentGraphParameter, which re-reads the parameter at the selected graph index. A copy of the
 * list without the notes entry is built on first read and then cached.
 */
using System.Linq;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using System.Collections.ObjectModel;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile
{
    public class ViewOptionsViewModel : ViewModel.DialogViewModelBase
    {
        /// <summary>
        /// Both command fields stay null until their property is first read; after that the same
        /// RelayCommand instance is returned on every read.
        /// </summary>
        private RelayCommand _selectAllCmd = null;
        private RelayCommand _clearAllCmd = null;
        private Visibility _defaultMsgVisibility = Visibility.Hidden;
        private Visibility _errorMsgVisibility = Visibility.Hidden;
        private int _selectedIdx = 0;
        private int _selectedGraphParameterIndex = 0;
        private ObservableCollection<ParameterViewModel> _paramList = null;
        private ObservableCollection<ParameterViewModel> _paramListNoNotes = null;
        public MonitoringViewModel.TextSizeEnum _textSize;
        /// <summary>
        /// Starts at MediumThinSolid until the caller assigns another value.
        /// </summary>
        private MonitoringViewModel.LineThicknessEnum _lineThickness = MonitoringViewModel.LineThicknessEnum.MediumThinSolid;

        public ViewOptionsViewModel()
            : base(GlobalSettings.Instance.LogFileLogger)
        {
            DisplayName = UIStrings.ViewOptionsPopup_ViewOptions;
        }

        #region Commands
        public ICommand SelectAllCmd
        {
            get
            {
                if (_selectAllCmd == null)
                {
                    _selectAllCmd = new RelayCommand(
                        param => SelectAllGridParameters()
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
                        param => ClearAllGridParameters()
                    );
                }
                return _clearAllCmd;
            }
        }
        #endregion Commands

        #region Properties
        // These values refer to the Dialog window size, not the user control size.
        // The values are not very friendly because of the custom buttons used.
        public int WindowWidth
        {
            get
            {
                return 720;
            }
        }
        public int WindowHeight
        {
            get
            {
                return 500;
            }
        }
        
        /// <summary>
        /// Setting this raises a notification for CurrentGraphParameter, not for SelectedIndex, so
        /// bindings to SelectedIndex itself are not refreshed by this setter.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _selectedIdx;
            }
            set
            {
                _selectedIdx = value;
                OnPropertyChanged("CurrentGraphParameter");
            }
        }
        public int SelectedGraphParameterIndex
        {
            get
            {
                return _selectedGraphParameterIndex;
            }
            set
            {
                _selectedGraphParameterIndex = value;
                OnPropertyChanged("CurrentGraphParameter");
            }
        }
        /// <summary>
        /// Both visibility setters raise notifications for both properties, so a view bound to
        /// either one re-reads the pair together.
        /// </summary>
        public Visibility DefaultMsgVisibility
        {
            get
            {
                return _defaultMsgVisibility;
            }
            set
            {
                _defaultMsgVisibility = value;
                OnPropertyChanged("ErrorMsgVisibility");
                OnPropertyChanged("DefaultMsgVisibility");
            }
        }
        public Visibility ErrorMsgVisibility
        {
            get
            {
                return _errorMsgVisibility;
            }
            set
            {
                _errorMsgVisibility = value;

                OnPropertyChanged("ErrorMsgVisibility");
                OnPropertyChanged("DefaultMsgVisibility");
            }
        }

        public ParameterViewModel CurrentGraphParameter
        {
            // This is a little confusing. The other CurrentParameter properties all return an index.
            // But this one returns the parameterViewModel associated with the index.
            get
            {
                // Walks AllParameters counting positions and returns the item at
                // SelectedGraphParameterIndex. With 5 parameters, index 2 returns the third one. A
                // negative index, an index of 5 or more, or a null list gives null.
                int idx = 0;
                if (AllParameters != null)
                {
                    foreach (ParameterViewModel param in AllParameters)
                    {
                        if (idx == SelectedGraphParameterIndex)
                        {
                            return param;
                        }
                        idx++;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Counts the parameters with DisplayOnGraph set. AllParameters must be assigned before
        /// this is read, or the foreach throws.
        /// </summary>
        public int ParametersToGraph
        {
            get
            {
                int numParams = 0;

                foreach (ParameterViewModel param in AllParameters)
                {
                    if (param.DisplayOnGraph) { numParams++; }
                }

                return numParams;
            }
        }
        /// <summary>
        /// The setter raises no notification, and it does not rebuild the cached no-notes copy.
        /// </summary>
        public ObservableCollection<ParameterViewModel> AllParameters
        {
            get
            {
                return _paramList;
            }
            set
            {
                _paramList = value;

            }
        }
        public ObservableCollection<ParameterViewModel> AllParametersExceptNotes
        {
            get
            {
                // Built from _paramList on the first read only, so _paramList must already be set
                // (the copy constructor rejects null), and later assignments to AllParameters
                // don't change it.
                if (_paramListNoNotes == null)
                {
                    _paramListNoNotes = new ObservableCollection<ParameterViewModel>(_paramList);

                    //Notes is the last item in the list so loop from the name backwards until notes is found.
                    if (_paramListNoNotes != null)
                    {
                        // The search runs from the end and removes only the last item with ID 0.
                        // For IDs [5, 7, 0] the copy becomes [5, 7]. If no item has ID 0, the copy
                        // equals the full list.
                        for (int i = _paramListNoNotes.Count - 1; i >= 0; i--)
                        {
                            if (_paramListNoNotes[i].ID == 0) //notes
                            {
                                _paramListNoNotes.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
                return _paramListNoNotes;
            }
        }

        /// <summary>
        /// LineThickness, ShowSymbols, ShowGrid and TextSize are plain stored values; changing them
        /// raises no notification.
        /// </summary>
        public MonitoringViewModel.LineThicknessEnum LineThickness
        {
            get
            {
                return _lineThickness;
            }
            set
            {
                _lineThickness = value;
            }
        }
        public bool ShowSymbols
        {
            get;
            set;
        }
        public bool ShowGrid
        {
            get;
            set;
        }
        public MonitoringViewModel.TextSizeEnum TextSize
        {
            get
            {
                return _textSize;
            }
            set
            {
                _textSize = value;
            }
        }
        #endregion Properties

        #region Class methods
        /// <summary>
        /// Both grid helpers set the flag on each parameter in AllParameters, which must be
        /// assigned first.
        /// </summary>
        private void ClearAllGridParameters()
        {
            foreach (ParameterViewModel param in AllParameters)
            {
                param.DisplayOnGrid = false;
            }
        }
        private void SelectAllGridParameters()
        {
            foreach (ParameterViewModel param in AllParameters)
            {
                param.DisplayOnGrid = true;
            }
        }
        #endregion Class methods
    }
}
