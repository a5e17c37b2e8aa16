/*
 * Backs the start screen by keeping an observable list of attached devices mirrored from a
 * DeviceListViewModel and handing the selected one to the master view model to open its view.
 * UpdateDeviceList refreshes that list, syncs _allDevices, raises property notifications and then
 * calls StartSondeUpdateThread. That method pings every non-Surveyor module, records the results
 * by module index in _sondesAttached and starts a one-second timer. Each tick pings again and,
 * when a result differs from the recorded one, clears the current device and refreshes the start
 * screen. Connecting stops the timer first, and most shared state lives on the
 * GlobalSettings.Instance singleton.
 */
#define TRACE

using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Security.Permissions;

using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Startup;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.MultiThreadedBinding;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Startup
{
	public class StartupViewModel : WorkspaceViewModel
	{
		private RelayCommand _ConnectToDevice;
		/// <summary>
		/// Passed to the repository as the number of recent log files to load each time
		/// RecentLogFiles is read.
		/// </summary>
		private int RECENT_FILE_COUNT = 7;

		private DeviceListViewModel _deviceListVM;
		private DispatcherTimer _deviceUpdateTimer;
		/// <summary>
		/// Ping baseline parallel to the attached module list: entry i is true only if module i is
		/// not a Surveyor and answered the ping; Surveyors are recorded as false without being
		/// pinged.
		/// </summary>
		private List<bool> _sondesAttached;

		private ObservableCollection<OpenedLogFileViewModel> _logFileList;
		private ObservableCollection<DeviceViewModel> _allDevices = new ObservableCollection<DeviceViewModel>();
		/// <summary>
		/// Rebuilt on every read of AllDevicesCollection, so this field only holds the most
		/// recently handed-out wrapper.
		/// </summary>
		private DispatchingCollection<ObservableCollection<DeviceViewModel>, DeviceViewModel> _allDevicesCollection; // hack to get around a weird BindingGroup bug in .NET 4

		public StartupViewModel()
			: base(GlobalSettings.Instance.LogFileLogger)
		{
			GlobalSettings.Instance.HandleDeviceListChange = true;

			_deviceListVM = new DeviceListViewModel();
			// Unsubscribed in OnDispose; the handler only raises property notifications on this
			// view model.
			_deviceListVM.DeviceListChanged += OnDeviceListChanged;
		}
		#region DISPOSE

		protected override void OnDispose()
		{
			_deviceListVM.DeviceListChanged -= OnDeviceListChanged;
			if (_deviceUpdateTimer != null)
			{
				_deviceUpdateTimer.Stop();
				// Nulled after stopping so the null checks elsewhere skip a timer that belongs to
				// a disposed view model.
				_deviceUpdateTimer = null;
			}
			base.OnDispose();
		}

		#endregion Dispose

		public void OpenLogFile(string logFile)
		{
			if (GlobalSettings.Instance.IsCurrentDevice)
				GlobalSettings.Instance.MasterViewModel.ShowLogFileView(logFile, GlobalSettings.Instance.CurrentDevice);
			else
				GlobalSettings.Instance.MasterViewModel.ShowLogFileView(logFile, null);
		}

		public void StartSondeUpdateThread()
		{
			List<CommunicationModule> modules = GlobalSettings.Instance.HepiCom.AllAttachedDevices;
			if (modules.Count > 0)
			{
				_sondesAttached = new List<bool>();
				bool startUpdateTimer = false;
				for (int i = 0; i < modules.Count; i++)
				{
					bool isAttached = false;
					// Expects _deviceListVM.AllDevices to hold an entry at each module index, in
					// the same order as modules.
					if (_deviceListVM.AllDevices[i].DeviceType != DeviceTypeEnum.Surveyor)
					{
						startUpdateTimer = true;
						CommunicationModule module = modules[i];
						HEPI_ErrorCodesEnum pingResult = GlobalSettings.Instance.HepiCom.PingSonde(module, 0);
						if(pingResult == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
						{
							isAttached = true;
						}
					}
					_sondesAttached.Add(isAttached);
				}
				if (startUpdateTimer)
				{
					// The old timer is stopped before being replaced so two timers never tick at
					// once.
					if (_deviceUpdateTimer != null)
					{
						_deviceUpdateTimer.Stop();
					}
					// This DispatcherTimer constructor starts the timer, so Timer_UpdateDevices
					// runs every second on the current dispatcher from here on.
					_deviceUpdateTimer = new DispatcherTimer(new TimeSpan(0, 0, 1),
														DispatcherPriority.Normal,
														Timer_UpdateDevices,
														Dispatcher.CurrentDispatcher);
				}
			}
		}

		public void UpdateDeviceList()
		{
			// Order matters: refresh the device list, mirror it into _allDevices, notify the UI,
			// then re-ping so the new baseline matches the new list.
			_deviceListVM.UpdateDevices();
			SyncToAttachedDevices();
			OnDeviceListChanged(null, null);

			if (_deviceUpdateTimer != null)
			{
				_deviceUpdateTimer.Stop();
			}
			StartSondeUpdateThread(); // this will restart the timer
		}

		public ICommand ConnectToDeviceCmd
		{
			get
			{
				// Created once; the RelayCommand asks CanConnect whether it can execute.
				if (_ConnectToDevice == null)
					_ConnectToDevice = new RelayCommand((param) => ConnectToDevice(), (param) => this.CanConnect);

				return _ConnectToDevice;
			}
		}

		public ObservableCollection<OpenedLogFileViewModel> RecentLogFiles
		{
			get
			{
				// Each read queries the repository again, so raising PropertyChanged for this
				// property reloads the list.
				_logFileList = new ObservableCollection<OpenedLogFileViewModel>(LogFileRepository.GetRecentlyOpenedLogFiles(RECENT_FILE_COUNT));
				return _logFileList;
			}
		}

		public ObservableCollection<DeviceViewModel> AllDevices
		{
			get
			{
				return _allDevices;
			}
		}

		/// <summary>
		/// Hack to get around a weird BindingGroup bug in .NET 4
		/// </summary>
		public DispatchingCollection<ObservableCollection<DeviceViewModel>, DeviceViewModel> AllDevicesCollection
		{
			get
			{
				// A new wrapper on each read, so the notification for "AllDevicesCollection" makes
				// the binding pick up a fresh wrapper around the same _allDevices.
				_allDevicesCollection = new DispatchingCollection<ObservableCollection<DeviceViewModel>, DeviceViewModel>(
					AllDevices
					, Dispatcher.CurrentDispatcher
					);
				return _allDevicesCollection;
			}
		}

		public DeviceViewModel CurrentDeviceViewModel
		{
			get
			{
				DeviceViewModel dvm;
				// Returns the first selected device, otherwise the first device, otherwise null.
				// With three devices and none selected, AllDevices[0] is returned.
				if (AllDevices != null && AllDevices.Count > 0)
				{
					foreach (DeviceViewModel d in AllDevices)
					{
						if (d.IsSelected)
						{
							dvm = d;
							return dvm;
						}
					}
					return AllDevices[0];
				}
				return null;
			}
		}

		public String AssemblyVersion
		{
			get
			{
				string v = Code.Utility.getVersion();
				return "v " + v;
			}
		}

		public Visibility DeviceListVisibility
		{
			get
			{
				// This property and NoDevicesMessageVisibility are always opposite; Hidden keeps
				// the element's layout space.
				if (AllDevices != null && AllDevices.Count > 0)
					return Visibility.Visible;
				return Visibility.Hidden;
			}
		}
		public Visibility NoDevicesMessageVisibility
		{
			get
			{
				if (AllDevices != null && AllDevices.Count > 0)
					return Visibility.Hidden;
				return Visibility.Visible;
			}
		}

		/// <summary>
		/// Returns whether a device has been selected to connect to or not.
		/// Uses the _deviceListVM.CurrentDevice instead of the CurrentDeviceViewModel as this is
		/// only set on select or error.
		/// </summary>
		public bool CanConnect
		{
			get
			{
				// True only when the list view model has a current device whose type is known.
				if (_deviceListVM.CurrentDevice == null)
					return false;

				if (_deviceListVM.CurrentDevice.DeviceType != DeviceTypeEnum.Unknown)
					return true;

				return false;
			}
		}
		
		/// <summary>
		/// Called from automation by the StartupViewModel
		/// </summary>
		public void ConnectToDevice(DeviceViewModel device)
		{
			if(AllDevices != null && AllDevices.Count > 0)
			{
				foreach(DeviceViewModel d in AllDevices)
				{
					// A device matches only on both serial number and name; all others are
					// deselected so CurrentDeviceViewModel returns the match, or falls back to the
					// first device if nothing matched.
					if(d.SerialNumber == device.SerialNumber && d.Name == device.Name)
					{
						d.IsSelected = true;
					}
					else
					{
						d.IsSelected = false;
					}
				}
			}
			if (_deviceUpdateTimer != null)
			{
				_deviceUpdateTimer.Stop();
			}
			ConnectToDevice();
		}

		public void ConnectToDevice()
		{
			if (_deviceUpdateTimer != null)
			{
				_deviceUpdateTimer.Stop();
			}

			// The busy state and flags are set, and the sensor list is cleared, before any view is
			// shown for the new device.
			UIServices.SetBusyState();
			GlobalSettings.Instance.CommunicatingWithConnectedDevice = true;

			GlobalSettings.Instance.SensorsList = null;

			// Only the current device ends up flagged as connected.
			foreach (DeviceViewModel d_vm in AllDevices)
			{
				d_vm.IsConnected = false;
			}
			// With no device (AllDevices empty) the switch below throws inside the try and the
			// start screen is restarted.
			if (CurrentDeviceViewModel != null)
			{
				CurrentDeviceViewModel.IsConnected = true;
				// The HEPI communication port is pointed at the chosen device before its view is
				// opened.
				GlobalSettings.Instance.HepiCom.USBPort = CurrentDeviceViewModel.USBPort;
				GlobalSettings.Instance.ConnectedDeviceType = CurrentDeviceViewModel.DeviceType;
			}
			try
			{
				switch (CurrentDeviceViewModel.DeviceType)
				{
					case DeviceTypeEnum.Sonde:
						UIServices.SetBusyState();
						GlobalSettings.Instance.MasterViewModel.ShowSondeView(CurrentDeviceViewModel);
						break;

					case DeviceTypeEnum.ComModule:
						GlobalSettings.Instance.MasterViewModel.ShowCommModuleView(CurrentDeviceViewModel, false);
						break;

					case DeviceTypeEnum.Surveyor:
						GlobalSettings.Instance.MasterViewModel.ShowSurveyorView(CurrentDeviceViewModel); 
						break;

					default:
						//This should not happen,so handle it as a Sonde
						UIServices.SetBusyState();
						GlobalSettings.Instance.MasterViewModel.ShowSondeView(CurrentDeviceViewModel);
						break;
				}

				// Reached only if the view opened without throwing.
				GlobalSettings.Instance.IsConnectedToDevice = true;
				GlobalSettings.Instance.CommunicatingWithConnectedDevice = false;

				// A Sonde in bootloader mode opens its settings, and the cursor is set back to the
				// arrow.
				if (CurrentDeviceViewModel.DeviceType == DeviceTypeEnum.Sonde 
					&& GlobalSettings.Instance.SondeInBootloaderMode == true)
				{
					GlobalSettings.Instance.MasterViewModel.SondeVM.ShowSettings();
					GlobalSettings.Instance.MainWindow.Cursor = Cursors.Arrow;
				}

				GlobalSettings.Instance.MasterViewModel.PreferencesVM.updateParametersForConnectedDevice();
			}
			catch (Exception)
			{
				// Any exception while opening the view clears the connected flag and returns to
				// the start screen.
				GlobalSettings.Instance.IsConnectedToDevice = false;
				GlobalSettings.Instance.MasterViewModel.RestartFromStartScreen();
			}
		}

		public void SyncDeviceLists() // called from AutomationTest
		{
			_deviceListVM.UpdateDevices();
			// Builds a fresh view model per attached module; EnsureDeviceExistsInAllDevices adds
			// it only if its port path is new.
			for (int i = 0; i < GlobalSettings.Instance.HepiCom.AllAttachedDevices.Count; i++)
			{
				CommunicationModule module = GlobalSettings.Instance.HepiCom.AllAttachedDevices[i];
				Device dev = _deviceListVM.GetDevice(module.Descriptor.PathName);

				DeviceViewModel device = new DeviceViewModel(dev, Logger);
				EnsureDeviceExistsInAllDevices(device);
			}
			RemoveUnusedDevices();
			OnDeviceListChanged(null, null);
		}

		private void EnsureDeviceExistsInAllDevices(DeviceViewModel dev)
		{
			bool addDev = true;
			for (int i = 0; i < AllDevices.Count; i++)
			{
				// Path names are compared after ToUpper, so paths differing only in letter case
				// count as the same device; the loop does not break but the result is the same.
				if (AllDevices[i].USBPort.Descriptor.PathName.ToUpper() == dev.USBPort.Descriptor.PathName.ToUpper())
					addDev = false;
			}
			if (addDev)
				AllDevices.Add(dev);
		}

		private void RemoveUnusedDevices()
		{
			// Iterates a copy so removing from AllDevices inside the loop does not break the
			// enumeration.
			ObservableCollection<DeviceViewModel> observable_list = new ObservableCollection<DeviceViewModel>(AllDevices);
			foreach (DeviceViewModel dev in observable_list)
			{
				bool removeDev = true;
				for (int i = 0; i < GlobalSettings.Instance.HepiCom.AllAttachedDevices.Count; i++)
				{
					CommunicationModule module = GlobalSettings.Instance.HepiCom.AllAttachedDevices[i];
					if (dev.USBPort.Descriptor.PathName.ToUpper() == module.Descriptor.PathName.ToUpper())
					{

						removeDev = false;
						break;
					}
				}
				if (removeDev)
				{
					_deviceListVM.RemoveDevice(dev);
					AllDevices.Remove(dev);
				}
			}
			// Publishes the synced collection itself, not a copy, to GlobalSettings.
			GlobalSettings.Instance.AttachedDevices = AllDevices;
		}

		private void SyncToAttachedDevices()
		{
			// The refresh built new view models, so the ones it dropped are removed first;
			// otherwise every refresh would list each device again.
			foreach (DeviceViewModel dev in new List<DeviceViewModel>(_allDevices))
			{
				if (_deviceListVM.AllDevices.IndexOf(dev) == -1)
					_allDevices.Remove(dev);
			}
			// New entries are appended in the order the list view model holds them.
			foreach (DeviceViewModel dev in _deviceListVM.AllDevices)
			{
				if (_allDevices.IndexOf(dev) == -1)
				{
					_allDevices.Add(dev);
				}
			}
		}

		#region Event handling

		private void OnDeviceListChanged(object sender, EventArgs e)
		{
			// Kept in the build by the TRACE define at the top of the file.
			Trace.WriteLine("Handling Device list change");

			// update the UI
			OnPropertyChanged("CanConnect");
			OnPropertyChanged("AllDevices"); // used for created automation
			OnPropertyChanged("AllDevicesCollection"); // used in the XAML
			OnPropertyChanged("DeviceListVisibility");
			OnPropertyChanged("NoDevicesMessageVisibility");
		}

		private void Timer_UpdateDevices(object sender, EventArgs a)
		{
			List<CommunicationModule> modules = GlobalSettings.Instance.HepiCom.AllAttachedDevices;
			// No pinging while the UI is updating firmware or when nothing is attached.
			if(GlobalSettings.Instance.UIUpdatingFirmware == false && modules.Count > 0)
			{
				bool deviceListChanged = false;
				for (int i = 0; i < modules.Count; i++)
				{
					// Skips indexes beyond the device list and Surveyor devices, mirroring the
					// baseline built in StartSondeUpdateThread.
					if (i < _deviceListVM.AllDevices.Count &&
						_deviceListVM.AllDevices[i].DeviceType != DeviceTypeEnum.Surveyor)
					{
						CommunicationModule module = modules[i];
						HEPI_ErrorCodesEnum pingResult = HEPI_ErrorCodesEnum.UNKNOWN_ERROR;
						try
						{
							pingResult = GlobalSettings.Instance.HepiCom.PingSonde(module, 0);
						}
						catch (Exception except)
						{
							GlobalSettings.Instance.ClientLogger.ErrorFormat("Error: Couldn't determine current device status {0}", except.Message);
						}
						// A sonde that answers the ping counts as attached; any other result,
						// including UNKNOWN_ERROR after an exception, counts as not attached.
						bool isAttached = pingResult == HEPI_ErrorCodesEnum.HEPI_NO_ERROR;

						// A change is any ping result that differs from the baseline; for a
						// baseline [true, false], module 1 now answering gives a change and ends
						// the scan.
						if (i < _sondesAttached.Count && isAttached != _sondesAttached[i])
						{
							deviceListChanged = true;
							break;
						}
					}
				}
				if (deviceListChanged)
				{
					// The timer is stopped first so no further ticks run while the screen is
					// refreshed.
					if (_deviceUpdateTimer != null)
					{
						_deviceUpdateTimer.Stop();
					}
					GlobalSettings.Instance.CurrentDevice = null;
					GlobalSettings.Instance.MasterViewModel.SlaveDisconnected(); 
					GlobalSettings.Instance.MasterViewModel.RefreshStartScreen();
				}
			}
		}
		#endregion
	}
}
