/*
 * Backs the preferences dialog: language choice, calibration flags and the parameters whose units
 * can be chosen. Edits go to a clone made by InitPrefsEdit; Save copies them into Prefs and writes
 * settings out, while ClearPrefsEdit drops them. Without a clone, setters write to Prefs directly.
 * While a device is connected, parameters tied to external dependencies move to a hidden list and
 * the rest are flagged by whether the device has them; on disconnect the hidden ones return and
 * the list is sorted again. A shared dirty flag plus each parameter's own flag tells whether
 * anything changed.
 */
#region Namespace Inclusions

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Common;
using System;
using System.Linq;

#endregion

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    public class PreferencesViewModel : DialogViewModelBase
    {
        List<MergedParameters> _allMergedParameters;
        /// <summary>
        /// Parameters taken out of the visible list while connected;
        /// resetParametersForDisconnectFromDevice moves them back and empties this list.
        /// </summary>
        private List<MergedParameters> _notUsedMergedParameters;
        /// <summary>
        /// Working copy of Prefs that exists only between InitPrefsEdit and Save or ClearPrefsEdit.
        /// </summary>
        private Preferences _prefsEdit;
        /// <summary>
        /// Set by every preference setter and by SelectedParameterChanged, even when the value does
        /// not change; only Save clears it.
        /// </summary>
        private bool _isDirty;
        private RelayCommand _unitsChanged;
        private ObservableCollection<String> _langList;
        private int _selectedParameterIndex;

        public PreferencesViewModel(Preferences prefs)
            : base(GlobalSettings.Instance.ClientLogger)
        {
            Prefs = prefs;
            _notUsedMergedParameters = new List<MergedParameters>();
            _langList = new ObservableCollection<string>();
            LoadLanguageStrings();
            // A new instance has no list yet at this point, so every construction loads the merged
            // parameters from the config file and replaces the shared copy in GlobalSettings.
            if (_allMergedParameters == null)
            {
                ParameterRepository parameterRepo = new ParameterRepository();
                _allMergedParameters = parameterRepo.GetMergedParametersInConfigFile();
                //sort the allMergedParameters
                ParameterNameComparer parNameComp = new ParameterNameComparer();
                _allMergedParameters.Sort(parNameComp);
                //now remove stuff that doesn't matter
                for(int i = _allMergedParameters.Count -1; i >= 0; i--)
                {
                    // The loop walks from the end so that RemoveAt does not shift entries still to
                    // be visited. A parameter with zero or one unit offers nothing to choose and
                    // is dropped.
                    if (_allMergedParameters[i].AllUnits.Count <= 1)
                        _allMergedParameters.RemoveAt(i);
                }
                GlobalSettings.Instance.AllMergedParameters = _allMergedParameters;
                
            }

            DisplayName = UIStrings.PreferencesView_Title;
        }

        #region Properties

        public Preferences Prefs { get; set; }

        public int WindowWidth
        {
            get { return 530;  }
        }

        public int WindowHeight
        {
            get { return 360; }
        }

        public int LanguageIDX
        {
            get 
            {
                // These getters and setters use the working copy while an edit session is open and
                // Prefs itself otherwise; none of them raises a change notice.
                if (_prefsEdit != null)
                {
                    return _prefsEdit.LanguageCol;
                }
                //just return the saved value from the file
                return Prefs.LanguageCol;
            }
            set
            { 
                if (_prefsEdit != null)
                { 
                    _prefsEdit.LanguageCol = value;
                }
                else
                    Prefs.LanguageCol = value;
                _isDirty = true;
            }
        }

        public bool IsManualCalChecked
        {
            
            get
            {
                if (_prefsEdit != null)
                {
                    return _prefsEdit.IsManualCalChecked;
                }
                return Prefs.IsManualCalChecked;
            }
            set
            {
                if (_prefsEdit != null)
                {
                    _prefsEdit.IsManualCalChecked = value;
                }
                else
                    Prefs.IsManualCalChecked = value;
                _isDirty = true;
            }
        }

        public bool IsAutoCalChecked
        {
            get
            {
                if (_prefsEdit != null)
                    return _prefsEdit.IsAutoCalChecked;

                return Prefs.IsAutoCalChecked;
            }
            set
            {
                if (_prefsEdit != null)
                {
                    _prefsEdit.IsAutoCalChecked = value;
                }
                else
                    Prefs.IsAutoCalChecked = value;
                _isDirty = true;
            }
        }

        public List<MergedParameters> AllMergedParameters
        {
            get { return _allMergedParameters; }
        }

        public ObservableCollection<string> LanguageList
        {
            get { return _langList; }
        }

        public int SelectedParameterIndex
        {
            get
            {
                return _selectedParameterIndex;
            }
            set
            {
                // Notices go out only on a real change, and also cover the two properties computed
                // from the index.
                if (_selectedParameterIndex != value)
                {
                    _selectedParameterIndex = value;
                    OnPropertyChanged("SelectedParameterIndex");

                    OnPropertyChanged("SelectedParameter");
                    OnPropertyChanged("ParamNotAvailableVisibility");
                }
            }
        }

        public MergedParameters SelectedParameter
        {
            get
            {
                // Returns null unless the index is below the list count; a selection kept after
                // parameters are removed can point past the end.
                if (SelectedParameterIndex >= 0 && SelectedParameterIndex < AllMergedParameters.Count)
                    return AllMergedParameters[SelectedParameterIndex];
                
                return null;
            }
        }

        public Visibility ParamNotAvailableVisibility
        {
            get
            {
                // Hidden rather than Collapsed keeps the layout space; the notice appears only for
                // a selected parameter that the connected device lacks.
                if (SelectedParameter != null)
                {
                    if (!SelectedParameter.IsOnDevice)
                        return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }
        
        #endregion 

        #region Methods

        private void LoadLanguageStrings()
        {
            // Each string of the enumeration with this id is added in its stored order.
            TEnumeration languageEnums = GlobalSettings.Instance.ConfigParser.GetEnum(376);
            for (int i = 0; i < languageEnums.strings.Length; i++)
            {
                _langList.Add(languageEnums.strings[i]);
            }
        }        

        /// <summary>
        /// For each external dependency, the backward scan moves at most one parameter into the
        /// hidden list: the last one in list order whose category matches. A null dependency list
        /// leaves everything as it is.
        /// </summary>
        public void removeExternalDependenciesFromParameters()
        {
            var externalDependencyList = ExternalDependencyRepository.GetSystemExternalDependecies();
            if (externalDependencyList != null)
            { 
                foreach (ParameterViewModel extDepvm in externalDependencyList)
                {
                    for (int i = _allMergedParameters.Count - 1; i >= 0; i-- )
                    {
                        if (_allMergedParameters[i].HepiCategory == extDepvm.Category)
                        {
                            _notUsedMergedParameters.Add(_allMergedParameters[i]);
                            _allMergedParameters.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        private void updateIfOnSonde()
        {
            ParameterRepository rep = new ParameterRepository();
            List<Parameter> onDeviceParams = rep.GetFilteredParametersOnDevice();

            // If either list is missing, the flags keep whatever values they had.
            if ((onDeviceParams == null) || 
                (AllMergedParameters == null))
                return;

            foreach (MergedParameters mParam in AllMergedParameters)
            {
                // Each flag is cleared first, so a parameter is marked as on the device only if
                // some device parameter has the same category.
                mParam.IsOnDevice = false;
                foreach (Parameter parameter in onDeviceParams)
                {
                    if (parameter.Category == mParam.HepiCategory)
                    {
                        mParam.IsOnDevice = true;
                        break;
                    }
                }
            }
        }

        public void updateParametersForConnectedDevice()
        {
            // When not connected, the list is left alone but the visibility notice still goes out.
            if (GlobalSettings.Instance.IsConnectedToDevice)
            {
                removeExternalDependenciesFromParameters();
                updateIfOnSonde();
            }
            OnPropertyChanged("ParamNotAvailableVisibility");
        }

        public void resetParametersForDisconnectFromDevice()
        {
            /*
             * first put all the parameters that we weren't showing back in the allMergedParameters list
             * they will get resorted momentarily.
             */
            foreach (MergedParameters parameter in _notUsedMergedParameters)
            {
                _allMergedParameters.Add(parameter);
            }

            // Sorting restores name order after the hidden parameters were appended at the end.
            ParameterNameComparer parNameComp = new ParameterNameComparer();
            _allMergedParameters.Sort(parNameComp);
            _notUsedMergedParameters.Clear();

            foreach (MergedParameters parameter in _allMergedParameters)
            {
                parameter.IsOnDevice = false;
            }
            OnPropertyChanged("ParamNotAvailableVisibility");
        }

        public void SelectedParameterChanged()
        {
            _isDirty = true;
        }

        #endregion

        #region Base Class Override(s)

        /// <summary>
        /// This override always allows OK.
        /// </summary>
        protected override bool OnOk
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Public Method(s)

        public bool PreferencesChanged()
        {
            if (_isDirty)
                return true;

            // A single parameter with its own dirty flag set counts as a change.
            for(int i = 0; i < AllMergedParameters.Count; i++)
            {
                if (AllMergedParameters[i].IsDirty)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        internal void InitPrefsEdit()
        {
            // Prefs is cloned so edits can be dropped. Each parameter opens its own edit copy and
            // has its dirty flag reset, so PreferencesChanged then reports only edits made after
            // this call.
            _prefsEdit = (Preferences)Prefs.Clone();
            for (int i = 0; i < _allMergedParameters.Count;i++)
            {
                _allMergedParameters[i].InitParameterEdit();
                _allMergedParameters[i].IsDirty = false;
            }
        }

        internal void Save()
        {
            //save the allMergedParameters list, 
            if (_prefsEdit != null)
            {
                // Only these three values are copied back. The working copy is then dropped, so
                // later setters write to Prefs directly until InitPrefsEdit runs again.
                Prefs.IsManualCalChecked = _prefsEdit.IsManualCalChecked;
                Prefs.IsAutoCalChecked = _prefsEdit.IsAutoCalChecked;
                Prefs.LanguageCol = _prefsEdit.LanguageCol;
                _prefsEdit = null;
            }

            // Only the auto calibration flag and the language are written to the database; the
            // manual calibration flag stays in Prefs.
            SaveSettingToDB("AutoCalibrating", Prefs.IsAutoCalChecked);
            SaveSettingToDB("LanguageEnum", Prefs.LanguageCol);

            for (int i = 0; i < _allMergedParameters.Count; i++)
            {
                // Each parameter commits its own edit copy before the list is published again.
                _allMergedParameters[i].SaveParameterEdit();
            }
            GlobalSettings.Instance.AllMergedParameters = _allMergedParameters;
           _isDirty = false;
        }

        public void ClearPrefsEdit()
        {
            // Drops the working copy and each parameter's edit copy; the dirty flag is not cleared
            // here.
            _prefsEdit = null;
            
            for (int i = 0; i < _allMergedParameters.Count; i++)
            {
                _allMergedParameters[i].ClearParameterEdit();
            }
        }
    }
    public class ParameterNameComparer : IComparer<MergedParameters>
    {
        /// <summary>
        /// Null sorts before any parameter and two nulls compare equal; otherwise names are
        /// compared with string.CompareTo, which uses the current culture.
        /// </summary>
        public int Compare(MergedParameters x, MergedParameters y)
        {
            if (x == null)
            {
                if (y == null)
                    return 0;
                return -1;
            }
            if (y == null)
                return 1;

            return x.Name.CompareTo(y.Name);
        }
    }
}
