/*
 * Keeps an observable list of device view models in step with a device repository. UpdateDevices
 * rebuilds the list from the repository's current devices and hands it to the global settings.
 * RemoveDevice drops one entry from both. CurrentDevice resolves to the first selected entry, or
 * else the first entry. A change to any entry's IsSelected is passed on as a change notification
 * for CurrentDevice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class DeviceListViewModel : ViewModelBase
    {
        private readonly DeviceRepository _deviceRepository;

        public DeviceListViewModel() : base(GlobalSettings.Instance.DeviceLogger)
        {
            AllDevices = new ObservableCollection<DeviceViewModel>();
            _deviceRepository = new DeviceRepository();
        }

        public event EventHandler<EventArgs> DeviceListChanged;

        public void UpdateDevices()
        {
            // The list is cleared first, so a refresh that returns null leaves an empty list, and
            // that empty list is still published below.
            AllDevices.Clear();

            _deviceRepository.UpdateDeviceList();

            if (_deviceRepository.GetDevices() != null)
            {
                var devList = _deviceRepository.GetDevices().Select(devs => new DeviceViewModel(devs, Settings.GlobalSettings.Instance.DeviceLogger)).ToList();

                int count = 0;

                foreach (DeviceViewModel dev in devList)
                {
                    dev.PropertyChanged += OnDeviceViewModelPropertyChanged;
                    // IndexInList is the zero-based position in AllDevices; for example, the third
                    // device gets 2.
                    dev.IndexInList = count;
                    AllDevices.Add(dev);
                    count++;
                }
            }

            GlobalSettings.Instance.AttachedDevices = AllDevices;
        }

        public Device GetDevice(string path)
        {
            return _deviceRepository.GetDeviceByPath(path);
        }

        public void RemoveDevice(DeviceViewModel deviceVM)
        {
            _deviceRepository.RemoveAttachedDeviceFromList(deviceVM.USBPort);

            foreach (DeviceViewModel dev in AllDevices)
            {
                // Entries are matched on device type and serial number rather than by reference,
                // so an equivalent view model also removes its entry; only the first match is
                // removed.
                if (dev.DeviceType == deviceVM.DeviceType && dev.SerialNumber == deviceVM.SerialNumber)
                {
                    AllDevices.Remove(dev);
                    // Breaking right after the removal keeps the foreach from moving on through a
                    // modified collection, which would throw.
                    break;
                }
            }
        }

        protected override void OnDispose()
        {
            foreach (DeviceViewModel dev in AllDevices)
            {
                dev.Dispose();
            }

            AllDevices.Clear();
        }

        private void OnDeviceViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string property = "IsSelected";
            if (e.PropertyName == property)
                OnPropertyChanged("CurrentDevice");
        }

        public ObservableCollection<DeviceViewModel> AllDevices { get; private set; }

        public DeviceViewModel CurrentDevice
        {
            get
            {
                if (AllDevices != null && AllDevices.Count > 0)
                {
                    foreach (DeviceViewModel dev in AllDevices)
                    {
                        if (dev.IsSelected == true)
                        {
                            return dev;
                        }
                    }

                    // With nothing selected, the first device is used, so CurrentDevice is null
                    // only when the list is empty.
                    return AllDevices[0];
                }

                return null;
            }
        } 
    }

    /// <summary>
    /// Wraps one device view model, fixed at construction, for selection event handlers.
    /// </summary>
    public class DeviceSelectedEventArgs : EventArgs
    {
        public DeviceSelectedEventArgs(DeviceViewModel device)
        {
            SelectedDevice = device;
        }

        public DeviceViewModel SelectedDevice { get; private set; }
    }
}
