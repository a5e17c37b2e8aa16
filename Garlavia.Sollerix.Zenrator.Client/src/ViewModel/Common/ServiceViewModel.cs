/*
 * Lets the user run a service offered by a device component. The constructor wraps the service
 * data in a model and copies the component's name, address and number into its own properties.
 * RunServiceCmd then sends those three values, together with the service id, to the device.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    public class ServiceViewModel : ViewModelBase
    {
        private readonly Model.Service _service;
        /// <summary>
        /// Created on the first read of RunServiceCmd and reused after that.
        /// </summary>
        private RelayCommand _runServiceCmd;

        public ServiceViewModel(TService service, Component sensor)
            : base(GlobalSettings.Instance.SensorsLogger)
        {
            _service = new Model.Service(service);
            DeviceName = sensor.Name;
            DeviceAddress = sensor.DeviceAddress;
            ComponentNumber = sensor.ComponentNumber;
        }

        #region Public Properties

        public ICommand RunServiceCmd
        {
            get { return _runServiceCmd ?? (_runServiceCmd = new RelayCommand(param => this.RunService())); }
        }

        public string Name
        {
            get
            {
                return _service.Name;
            }
        }

        public string Description
        {
            get
            {
                return _service.Description;
            }
        }

        public string DeviceName
        {
            get;
            set;
        }

        public byte DeviceAddress
        {
            get;
            set;
        }


        public byte ComponentNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Read through the model and sent with the device values when the service runs.
        /// </summary>
        public ushort ServiceID
        {
            get
            {
                return _service.ServiceID;
            }
        }


        #endregion

        #region MethodS

        /// <summary>
        /// Failures are logged at debug level with the message and stack trace, and the user is
        /// shown the error.
        /// </summary>
        private void RunService()
        {
            try
            {
                // The call runs synchronously inside the command, so the command returns only
                // after the device call finishes or throws.
                GlobalSettings.Instance.HepiCom.RunService(DeviceName, DeviceAddress, ComponentNumber, ServiceID);
            }
            catch (Exception ex)
            {                
                Logger.Debug(string.Format("Error while running service. \nException: {0}\n{1}", ex.Message, ex.StackTrace));
                // The popup shows only the message; the stack trace goes to the log alone.
                MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Error, UIStrings.ExceptionTitle_Error, ex.Message);
            }

        }

        #endregion

    }
}
