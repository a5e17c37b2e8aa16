/*
 * Keeps the options as plain settable properties. Only the graph selection and the two message
 * visibilities raise change notifications here; the rest raise none of their own.
 * SelectedGraphParameterIndex picks the entry of AllParameters that CurrentGraphParameter exposes.
 * ParametersToGraph counts the DisplayOnGraph flags again on each read.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// The real-time view options popup (RealtimeViewOptionsPopup): layout, update interval, line
    /// and text sizes, and per parameter the table/graph flags and the graph scaling. The
    /// RealtimeViewModel fills it before showing it and reads it back after OK.
    /// </summary>
    public class RealtimeViewOptionsViewModel : DialogViewModelBase
    {
        /// <summary>
        /// The two message visibilities are independent; setting one does not change the other.
        /// </summary>
        private Visibility _defaultMsgVisibility = Visibility.Visible;
        private Visibility _errorMsgVisibility = Visibility.Hidden;
        private int _selectedGraphParameterIndex;

        public RealtimeViewOptionsViewModel()
            : base(GlobalSettings.Instance.RealtimeLogger)
        {
            DisplayName = UIStrings.ViewOptionsPopup_ViewOptions;
        }

        /// <summary>
        /// Fixed sizes for the popup window, not derived from its content.
        /// </summary>
        public int WindowWidth { get { return 720; } }

        public int WindowHeight { get { return 500; } }

        /// <summary>
        /// Replacing the collection raises no notification. CurrentGraphParameter and
        /// ParametersToGraph read it afresh on each access, and both handle null.
        /// </summary>
        public ObservableCollection<OptionsParameterViewModel> AllParameters { get; set; }

        public bool SplitView { get; set; }

        public bool GraphView { get; set; }

        public bool GridView { get; set; }

        public bool ShowGrid { get; set; }

        public bool ShowSymbols { get; set; }

        /// <summary>
        /// Seconds between the rows added to the table.
        /// </summary>
        public int UpdateInterval { get; set; }

        public MonitoringViewModel.LineThicknessEnum LineThickness { get; set; }

        public MonitoringViewModel.TextSizeEnum TextSize { get; set; }

        public int SelectedGraphParameterIndex
        {
            get { return _selectedGraphParameterIndex; }
            set
            {
                _selectedGraphParameterIndex = value;
                OnPropertyChanged("SelectedGraphParameterIndex");
                // CurrentGraphParameter depends only on this index, so its change is raised here
                // as well.
                OnPropertyChanged("CurrentGraphParameter");
            }
        }

        /// <summary>
        /// The parameter whose graph settings are shown; null when the index is out of range.
        /// </summary>
        public OptionsParameterViewModel CurrentGraphParameter
        {
            get
            {
                // With three parameters, an index of -1 or 3 gives null rather than an exception.
                if (AllParameters == null || _selectedGraphParameterIndex < 0 || _selectedGraphParameterIndex >= AllParameters.Count)
                {
                    return null;
                }
                return AllParameters[_selectedGraphParameterIndex];
            }
        }

        /// <summary>
        /// No change notification is raised for this count here, so a binding is refreshed only
        /// when it reads the value again.
        /// </summary>
        public int ParametersToGraph
        {
            get
            {
                int count = 0;
                // A null collection counts as zero parameters.
                if (AllParameters != null)
                {
                    foreach (OptionsParameterViewModel param in AllParameters)
                    {
                        if (param.DisplayOnGraph)
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
        }

        public Visibility DefaultMsgVisibility
        {
            get { return _defaultMsgVisibility; }
            set
            {
                _defaultMsgVisibility = value;
                OnPropertyChanged("DefaultMsgVisibility");
            }
        }

        public Visibility ErrorMsgVisibility
        {
            get { return _errorMsgVisibility; }
            set
            {
                _errorMsgVisibility = value;
                OnPropertyChanged("ErrorMsgVisibility");
            }
        }
    }
}
