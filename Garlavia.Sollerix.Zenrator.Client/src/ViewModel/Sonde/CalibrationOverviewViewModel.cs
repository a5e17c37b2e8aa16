/*
 * Backs the calibration overview screen. It exposes the shared sensor list from global settings,
 * tracks the selected sensor, and offers commands to check, start or reset a calibration, view
 * history and log in. Check, start and reset are handed to the parent
 * MainCalibrationWorkspaceViewModel together with the current sensor; start and reset first pass a
 * login access check. A cached external value, together with each external parameter's live value
 * and validation flag, decides whether calibrating is allowed. A static reference to the latest
 * instance lets login-status events refresh its login-related bindings.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using log4net;
using MadWizard.WinUSBNet;

#endregion

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
	public class CalibrationOverviewViewModel : WorkspaceViewModel
	{
		#region fields

		/// <summary>
		/// Shared list taken from global settings; its CurrentSensor is the selection that this
		/// view model both reads and writes.
		/// </summary>
		private SensorListViewModel _sensors;
        private readonly IDialogService _dialogService;
		/// <summary>
		/// Set by each constructor call to the newest instance, so the static login handlers notify
		/// only that one.
		/// </summary>
		private static CalibrationOverviewViewModel _calibrationOverviewVM;
		private RelayCommand _showCalibrationHistory;
		private RelayCommand _checkCalibration;
		private RelayCommand _calibrateCmd;
        private RelayCommand _loginCmd;
		private RelayCommand _resetCmd;

		/// <summary>
		/// Cached external value; NaN means none is known yet, which keeps EnableCalibrateButton
		/// false for a sensor with external dependencies. It is filled lazily by
		/// CanStartCalibration or set by ExternalDependancyChanged.
		/// </summary>
		private float _currentExternalValue = Single.NaN;

		#endregion // Fields

		#region Constructor

		public CalibrationOverviewViewModel():base(GlobalSettings.Instance.CalibrationLogger)
		{
			_sensors = GlobalSettings.Instance.SensorsList;
			// Makes this instance the list's parent, replacing whatever parent was set before.
			_sensors.ParentVM = this;
            _dialogService = ServiceLocator.Resolve<IDialogService>();
			PromptOnExit = false;
			PromptOnTabChange = false;
			// Registers this instance for UpdateLoginProperties.
			_calibrationOverviewVM = this;
		}
		
        #endregion // Constructor

		#region Clean up

		protected override void OnDispose()
		{
			base.OnDispose();
		}

		#endregion

        public override void Activated()
        {
            base.Activated();
            // Refreshes external dependency values each time the workspace is activated, after the
            // base handling.
            UpdateExternalDependancies();
        }

		public ICommand LoginCmd
		{
			get 
			{
                if (_loginCmd == null)
                {
                    _loginCmd = new RelayCommand(param => Login());
                }
                return _loginCmd;
			}
		}

		public ICommand ShowCalibrationHistoryCmd
        {
            get
            {
                if (_showCalibrationHistory == null)
                {
                    // Enabled through CanShowCalHistory, which needs a selected sensor that is not
                    // in bootloader and has parameters.
                    _showCalibrationHistory = new RelayCommand(param => ShowCalibrationHistory(),
                                                               parame => CanShowCalHistory);
                }
                return _showCalibrationHistory;
            }
        }

		public ICommand CheckCalibrationCmd
		{
			get 
			{
				if (_checkCalibration == null)
				{
					// Check and calibrate share one CanExecute predicate, so they are always
					// enabled and disabled together.
					_checkCalibration = new RelayCommand(param => ShowCalibrationCheck(),
														param => CanStartCalibration());
				}
				return _checkCalibration;
			}
		}

		public ICommand CalibrateCmd
		{
			get 
			{
				if (_calibrateCmd == null)
				{
					_calibrateCmd = new RelayCommand(param => StartCalibrating(),
														param => CanStartCalibration());
				}
				return _calibrateCmd;
			}
		}

		public ICommand ResetCmd
		{
			get 
			{
				if (_resetCmd == null)
				{
					_resetCmd = new RelayCommand(param => ResetCalibration(),
														param => CanResetCalibration());
				}
				return _resetCmd;
			}
		}

		public void ExternalValueChanged()
		{
			// Raises only CalibrationsVisibility; the calibrate button state is refreshed
			// separately by ExternalDependancyChanged.
			OnPropertyChanged("CalibrationsVisibility");
		}

		/// <summary>
		/// The cast requires ParentVM to be a MainCalibrationWorkspaceViewModel; any other parent
		/// throws InvalidCastException.
		/// </summary>
		private void ShowCalibrationCheck()
		{
			((MainCalibrationWorkspaceViewModel)ParentVM).ShowCalibrationCheck(CurrentSensor);
		}

		private void StartCalibrating()
		{
            // Without access, the command does nothing and gives no feedback here.
            if (UserLogin.GetAccess(ProtectedFeatureEnum.SensorCalibration))
            {
                ((MainCalibrationWorkspaceViewModel) ParentVM).StartCalibrating(CurrentSensor);
            }
		}

		/// <summary>
		/// Returns false while the sensor is in bootloader or a different device is enumerated.
		/// Otherwise it seeds the cached external value, if it is still NaN, from the first
		/// external dependency, then defers to EnableCalibrateButton. Because the predicate runs on
		/// every CanExecute query, this seeding happens as a side effect of command requery.
		/// </summary>
		private bool CanStartCalibration()
		{
			try
			{
				if (CurrentSensor.IsInBootLoader)
				{
					return false;
				}
			
				if(!GlobalSettings.Instance.IsCurrentDevice) // A different device was enumerated, so can't start calibrating
				{
					return false;
				}

				if (float.IsNaN(_currentExternalValue) && CurrentSensor.ExternalDependencies.Count > 0)
				{
					_currentExternalValue = CurrentSensor.ExternalDependencies[0].LiveValue;
				}

				return EnableCalibrateButton;
			}
			catch (USBException)
			{
				// A USB failure sends the whole application back to the start screen, and the
				// method then falls through to return false.
				GlobalSettings.Instance.MasterViewModel.RestartFromStartScreen();
			}
            catch (Exception)
			{
				return false;
			}
			return false;
		}

		private void ResetCalibration()
		{
            if (UserLogin.GetAccess(ProtectedFeatureEnum.SensorCalibration))
            {
                ((MainCalibrationWorkspaceViewModel) ParentVM).ResetCalibration(CurrentSensor);
			}
		}
		/// <summary>
		/// Reset is always enabled; access is checked only when it runs.
		/// </summary>
		private bool CanResetCalibration()
		{
			return true;
		}

		/// <summary>
		/// True unless some non-null entry in AllDependencies has a NaN live value; no sensor or an
		/// empty list also gives true. Example: live values 4.1 and NaN give false.
		/// </summary>
		private bool ExternalDataValid()
		{
			bool isValid = true;
			ParameterViewModel parameter = null;
			if (CurrentSensor != null && CurrentSensor.AllDependencies != null && CurrentSensor.AllDependencies.Count > 0)
			{
				for (int param = 0; param <= CurrentSensor.AllDependencies.Count - 1; param++)
				{
					parameter = CurrentSensor.AllDependencies[param];
					if (parameter != null && Single.IsNaN(parameter.LiveValue)) {
						isValid = false;
					}
				}
			}
			return isValid;
		}

		public override void ChildPropertyChanged(string property)
		{
			OnPropertyChanged(property);
		}

		public ObservableCollection<ParameterViewModel> ExternalDependencies
		{
			get
			{
				// Requires a selected sensor; with none, reading this throws.
				return CurrentSensor.ExternalDependencies; 
			}
		}

		public void UpdateExternalDependancies()
		{
			if (CurrentSensor != null)
			{
				try
				{
					// Failures are only logged at debug level with the stack trace; finally still
					// raises AllSensors so the list rebinds.
					CurrentSensor.UpdateExternalDependencyValues(); ;
				}
				catch (Exception e)
				{
					Logger.Debug(String.Format("Unable To Update External Dependencies. \nException: {0}", e.StackTrace));        
				}
				finally
				{
					OnPropertyChanged("AllSensors");
				}
			}
		}

		public ObservableCollection<SensorViewModel> AllSensors
        {
            get
            {
                return _sensors.AllSensors;
            }
        }

		/// <summary>
		/// The getter has side effects: with nothing selected it selects the first sensor, and a
		/// sensor with no parent adopts this instance as parent.
		/// </summary>
		public SensorViewModel CurrentSensor
		{ 
			get 
			{
				if (_sensors.CurrentSensor == null && _sensors.AllSensors.Count > 0)
				{
					_sensors.CurrentSensor = _sensors.AllSensors[0];
				}
				if(_sensors.CurrentSensor != null && _sensors.CurrentSensor.ParentVM == null)
				{
					_sensors.CurrentSensor.ParentVM = this;
				}
				return _sensors.CurrentSensor;  
			} 
			set
			{
				// On a real change, CurrentSensor still returns the outgoing sensor here, so its
				// external dependencies are cleared before the new one is stored and loads its
				// own.
				if(_sensors.CurrentSensor != value)
				{
					CurrentSensor.ExternalDependencies = null;
				}
				value.ParentVM = this;
				_sensors.CurrentSensor = value;
				CurrentSensor.LoadExternalDependencies();
			}
		}

		/// <summary>
		/// Visible only when a sensor is selected and it has at least one external dependency;
		/// Hidden otherwise.
		/// </summary>
		public Visibility SensorHasExternalDependancies
		{
			get
			{
				if (CurrentSensor != null)
				{
					if (CurrentSensor.ExternalDependencies.Count > 0)
					{
						return Visibility.Visible;
					}
					return Visibility.Hidden;
				}
				return Visibility.Hidden;
			}
		}

		public void SelectedSensorChanged()
		{
			try
			{
				if (CurrentSensor != null)
				{
					// Reloads calibrations from the sonde first, then external values, then
					// calibration data, and this order is kept.
					UIServices.SetBusyState();
					CurrentSensor.ReloadCalibrationsFromSonde();
					CurrentSensor.UpdateExternalDependencyValues();
					CurrentSensor.ReloadCalibrationData();
				}
				foreach (ParameterViewModel parameter in CurrentSensor.ExternalDependencies)
				{
					parameter.UpdateUI();
				}
			}
			catch (Exception e)
			{
				Logger.Debug(String.Format("Error loading calibration info \nException: {0}", e.StackTrace));
			}
			finally
			{
				// Raised in finally so that every dependent binding refreshes even when loading
				// failed partway.
				OnPropertyChanged("CurrentSensor");
				OnPropertyChanged("SensorHasExternalDependancies");
				OnPropertyChanged("ExternalDependencies");
				OnPropertyChanged("CalibrationsVisibility");
				OnPropertyChanged("NoCalibrationsVisibility");
				OnPropertyChanged("EnableCalibrateButton");
                
                OnPropertyChanged("LoginVisibility");
                OnPropertyChanged("CanChange");
			}
		}

		/// <summary>
		/// Visible only for a selected sensor with at least one calibration;
		/// NoCalibrationsVisibility is its complement, except that both are Hidden with no sensor.
		/// </summary>
		public Visibility CalibrationsVisibility
		{
			get
			{
				if (CurrentSensor == null)
				{
					return Visibility.Hidden;
				}
				if (CurrentSensor.AllCalibrations == null || (CurrentSensor.AllCalibrations != null && CurrentSensor.AllCalibrations.Count == 0))
				{
					return Visibility.Hidden;
				}
				return Visibility.Visible;
			}
		}

		public Visibility NoCalibrationsVisibility
		{
			get
			{
				if (CurrentSensor == null)
				{
					return Visibility.Hidden;
				}
				if (CurrentSensor.AllCalibrations == null || (CurrentSensor.AllCalibrations != null && CurrentSensor.AllCalibrations.Count == 0))
				{
					return Visibility.Visible;
				}
				return Visibility.Hidden;
			}
		}

		/// <summary>
		/// True when there is no sensor or it has no external dependencies. Otherwise false if any
		/// external parameter's live value is NaN or not validated, or if the cached value is NaN.
		/// Example: one external parameter at 7.0 that is validated, with cache 7.0, gives true;
		/// the same with the cache at NaN gives false.
		/// </summary>
		public bool EnableCalibrateButton
		{
			get
			{
				if (_sensors.CurrentSensor != null && CurrentSensor.ExternalDependencies.Count > 0)
				{	
					bool canCalibrate = true;
					foreach (ParameterViewModel thisExtern in CurrentSensor.ExternalDependencies)
					{
						if (thisExtern.IsExternalParameter)
						{
							if (Single.IsNaN(thisExtern.LiveValue) || !thisExtern.LiveValueValidated)
							{
								canCalibrate = false;
								break;
							}
						}
					}
					if (float.IsNaN(_currentExternalValue))
					{
						canCalibrate = false;
					}
					return canCalibrate;
				}
				return true;
			}
		}

		/// <summary>
		/// Updates every dependency with a matching ID, without stopping at the first. It caches
		/// val even when no ID matches, then asks the button state to refresh.
		/// </summary>
		public void ExternalDependancyChanged(int id, float val)
		{
			foreach (ParameterViewModel thisExtern in CurrentSensor.ExternalDependencies)
			{
				if (thisExtern.ID == id)
				{
					thisExtern.LiveValue = val;
				}
			}
			_currentExternalValue = val;
			OnPropertyChanged("EnableCalibrateButton");
		}

		public void SaveExternalDependancy(int id, float val)
		{
			// NaN values are never saved; a valid value is saved on every dependency whose ID
			// matches.
			if (!float.IsNaN(val))
			{
				foreach (ParameterViewModel thisExtern in CurrentSensor.ExternalDependencies)
				{
					if (thisExtern.ID == id)
					{
						thisExtern.SaveExternalDependancy(val);
					}
				}
			}
		}
		 
		public void ShowCalibrationHistory()
        {
            // Builds history for all sensors, not only the selected one, and shows it in a popup
            // window through the dialog service with the master view model passed in.
            CalibrationHistoryOverviewViewModel hisitoryViewModel = new CalibrationHistoryOverviewViewModel(AllSensors);
            bool dialogResult = _dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, hisitoryViewModel).Value;

        }

        public bool CanShowCalHistory
        {
            get
            {
                if (CurrentSensor == null)
                {
                    return false;
                }
                if(CurrentSensor.IsInBootLoader)
                {
                    return false;
                }

                return CurrentSensor.HasParameters;
            }
        }

        /// <summary>
        /// The login button shows exactly when CanChange is false.
        /// </summary>
        public Visibility LoginVisibility
        {
            get
            {
                if (CanChange)
                {
                    return Visibility.Hidden;
                } 
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// When calibration-type login is not needed, this is always true. When it is needed, it is
        /// true only if the selected sensor's filtered calibration list has at most one entry, or
        /// if there is no sensor or list. Example: login needed and three filtered calibrations
        /// gives false, so LoginVisibility is Visible.
        /// </summary>
        public bool CanChange
        {
            get
            {
                bool loginNeeded = UserLogin.NeedsLogin(ProtectedFeatureEnum.CalibrationType);
                bool hasMultipleCalTypes = true;                               
                if (CurrentSensor != null && CurrentSensor.AllFilteredCalibrations != null)
                {
                     hasMultipleCalTypes = CurrentSensor.AllFilteredCalibrations.Count <= 1;
                }
                if (loginNeeded)
                {
                    return hasMultipleCalTypes;
                }
                return true;
            }
        }

        private void Login()
        {
            // After the login attempt, refreshes the login bindings on this instance directly.
            UserLogin.Login(false);
            OnPropertyChanged("LoginVisibility");
            OnPropertyChanged("CanChange");
        }

        /// <summary>
        /// Does nothing until an instance has been constructed.
        /// </summary>
        public static void UpdateLoginProperties()
        {
            if (_calibrationOverviewVM != null)
            {
                _calibrationOverviewVM.OnPropertyChanged("LoginVisibility");
                _calibrationOverviewVM.OnPropertyChanged("CanChange");
            }
        }

        /// <summary>
        /// Has the EventHandler signature, so it can be subscribed to a login status event and
        /// forwards to UpdateLoginProperties.
        /// </summary>
        public static void OnLoginStatusChanged(object sender, EventArgs e)
        {
            UpdateLoginProperties();
        }

   }
}
