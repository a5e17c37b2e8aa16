/*
 * Builds the list of predefined setups a component offers for selection. The constructor wraps the
 * component data in a model and keeps only the setups whose access level is zero, tagging each
 * with the device address passed in. When any setup is kept, it puts an extra entry built from a
 * fresh setup structure at the front. The selection is tracked both as an index and as an item,
 * stored in separate fields.
 */
#region Namespace Inclusions

using System.Collections.Generic;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Common;

#endregion

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    public class PredefinedCompSetupViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Model over the raw component structure; the name, description and number properties read
        /// straight through to it.
        /// </summary>
        readonly PredefinedCompSetup _predefinedCompSetup;
        List<PredefinedSetupViewModel> _predefinedSetups;
        
        private int _spIndex;
        private PredefinedSetupViewModel _selectedPredefinedItem;

        #endregion

        #region Constructor(s)

        public PredefinedCompSetupViewModel(TComponentSetupPredefined compSetupPredefined,byte devAddress)
            : base(GlobalSettings.Instance.SensorsLogger)
        {            
            _predefinedCompSetup = new PredefinedCompSetup(compSetupPredefined);
            _predefinedSetups = new List<PredefinedSetupViewModel>();

            PredefinedSetupViewModel predefinedSetupVM;
            foreach (var setup in _predefinedCompSetup.PredefinedSetups)
            {
                // Setups with any access level other than zero are left out of the list.
                if (setup.AccessLevel == 0)
                {
                    predefinedSetupVM = new PredefinedSetupViewModel(setup.SetupPredefined);
                    predefinedSetupVM.DeviceAddress = devAddress;
                    _predefinedSetups.Add(predefinedSetupVM);
                }
            }

            {
                // This runs after filtering, so the extra entry lands at index 0 of a list that
                // already holds at least one real setup. When no setup is kept, the list stays
                // empty and gets no extra entry.
                if (_predefinedSetups.Count > 0)
                {
                    TSetupPredefined setupPredefined = new TSetupPredefined();
                    setupPredefined.nameStrIndex = 1;

                    PredefinedSetupViewModel predefinedSetup = new PredefinedSetupViewModel(setupPredefined);

                    if (_predefinedCompSetup.PredefinedSetups.Count > 0)
                    {
                        // The number comes from the first setup in the unfiltered model list,
                        // which may be one that the access-level check left out.
                        setupPredefined.setupNumber = _predefinedCompSetup.PredefinedSetups[0].SetupNumber;
                    }

                    _predefinedSetups.Insert(0, predefinedSetup);
                }
            }
        }

        #endregion

        #region Properties

        public string SetupName
        {
            get { return _predefinedCompSetup.SetupName; } 
        }

        public string SetupDescription
        {
            get  { return _predefinedCompSetup.SetupDescription; } 
        }

        public int SetupNumber
        {
            get  { return _predefinedCompSetup.SetupNumber;  }
        }

        public List<PredefinedSetupViewModel> PredefinedSetups
        {
            get { return _predefinedSetups; }
        }

        public int SelectedPredefinedIndex
        {
            get { return _spIndex; }
            // Neither setter touches the other field; each only raises change notices for both
            // names, so whoever sets them keeps the index and the item in step.
            set
            {
                _spIndex = value;
                OnPropertyChanged("SelectedPredefinedIndex");
                OnPropertyChanged("SelectedPredefinedItem");
            }
        }

        public PredefinedSetupViewModel SelectedPredefinedItem
        {
            get { return _selectedPredefinedItem; }
            set
            {
                _selectedPredefinedItem = value;
                OnPropertyChanged("SelectedPredefinedIndex");
                OnPropertyChanged("SelectedPredefinedItem");
            }
        }

        #endregion
    }
}
