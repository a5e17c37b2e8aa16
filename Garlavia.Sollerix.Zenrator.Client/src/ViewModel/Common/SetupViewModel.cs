/*
 * Edits one setup of a device component and sends changes to the device. Each input gets its own
 * view model, whose change event feeds a one-second debounce timer. When the timer fires, all
 * inputs go out in one call; for devices other than a com module, the device is then reset and
 * InputChanged listeners are told to refresh. Setups drawn as a table skip the timer, and their
 * table view model is created on first use and disposed with this object.
 */
#region Namespace Inclusions

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.UserControls.SetupRenderTypes;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.ComModule;
using Garlavia.Sollerix.Zenrator.Common;
using System.Windows.Controls;

#endregion

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    public class SetupViewModel : DialogViewModelBase
    {
        private readonly Setup _setup;
        private readonly TSetup _setupStruct;
        private DispatcherTimer _saveSetupChangesTimer;      
        /// <summary>
        /// Public delegate field, raised after a save and reset so the screen can reload what the
        /// device now holds.
        /// </summary>
        public EventHandler InputChanged;
        private CMTableSetupViewModel cmTableSetup;
        private ObservableCollection<InputStructureViewModel> _inputList;

        public SetupViewModel(TSetup setup)
            : base(GlobalSettings.Instance.SensorsLogger)
        {
            _setup = new Setup(setup);
            _setupStruct = setup;

            DisplayName = UIStrings.CommModule_AddParameter;
            // With no inputs InputList stays null.
            if (_setup.InputCount > 0)
            {
                _inputList = new ObservableCollection<InputStructureViewModel>();

                InputStructureViewModel inputStructure;
                foreach (var input in _setup.Inputs)
                {
                    inputStructure = new InputStructureViewModel(input.Input);
                    // Every input reports its edits here, which starts or restarts the save timer.
                    inputStructure.InputChanged += OnInputChanged;
                    _inputList.Add(inputStructure);
                }
            }
        }

        #region disposal

        protected override void OnDispose()
        {
            // Only a table view model that was actually created is disposed.
            if (cmTableSetup != null)
            {
                cmTableSetup.Dispose();
            }
            base.OnDispose();
        }
       

        #endregion

        #region Public Properties

        public string Name { get { return _setup.Name; } 
            set
            {
                _setup.Name = value;
                OnPropertyChanged("Name");
            } 
        }

        public string Description {get { return _setup.Description; } }

        public Visibility DescriptionVisibility
        {
            get
            {
                Visibility descriptionVisibility = Visibility.Visible;
                if (Description.Equals(""))
                    descriptionVisibility = Visibility.Collapsed;
                return descriptionVisibility;
            }
        }


        public Visibility SetupVisibility
        {
            get 
            {
                // Shown when the setup's access level is at or below the global access level; for
                // example, a level 2 setup is collapsed while the global level is 1.
                if (_setup.AccessLevel <= GlobalSettings.Instance.AccessLevel)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        #region DeviceGarbage

        /// <summary>
        /// The address, component and setup numbers are sent with each save; they stay zero until
        /// the caller sets them.
        /// </summary>
        public byte DevAddress { get; set; }

        public byte CompNum { get; set; }

        public byte SetupNum { get; set; }

        public byte DevModel { get; set; }

        public byte DevFamily { get; set; }

        #endregion

        public CMTableSetupViewModel CMTableSetup
        {
            get
            {
                // Built once, on first read, with this setup as its owner, then reused.
                if (cmTableSetup == null)
                {
                    cmTableSetup = new CMTableSetupViewModel(this);
                }
                return cmTableSetup;
            }
        }

        public RenderScreenType RenderType {get
        {
            // Only render type 1 gives the table layout; 0 and every other value give the default
            // layout.
            switch (_setup.RenderType)
            {
                case 0:
                    return RenderScreenType.Default;
                case 1:
                    return RenderScreenType.Table;
            }
            return RenderScreenType.Default;
        }}

        public UserControl RenderTypeControl
        {
            get {
                switch(RenderType)
                {
                    case RenderScreenType.Default:
                        return new DefaultRenderType();
                    case RenderScreenType.Table:
                        return new CMTableRenderType();
                }
                return new DefaultRenderType();
            }
        }

        public ObservableCollection<InputStructureViewModel> InputList { get { return _inputList; }
            set { _inputList = value; }
        }

        public TSetup SetupStruct { get { return _setupStruct; } }

        protected override bool OnOk
        {
            get { return CanSave; }
        }

        public bool CanSave
        {
            get
            {
                // Saving needs at least one input, and the first input's Value1 must be above
                // zero. With no inputs the list is null and this returns false.
                if (InputList != null && InputList.Count > 0 && InputList[0].Value1 > 0)
                    return true;

                return false;
            }
        }

        #endregion


        #region private methods

        private void OnInputChanged(object sender, EventArgs e)
        {
            if (RenderType != RenderScreenType.Table)
            {
                if (_saveSetupChangesTimer == null)
                {
                    // This DispatcherTimer constructor starts the timer at once, so the first
                    // change schedules a save one second later on the current dispatcher.
                    _saveSetupChangesTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 1), DispatcherPriority.Normal, Timer_SaveData, Dispatcher.CurrentDispatcher);
                }
                else
                {
                    // Stopping and restarting pushes the save back a full second, so a burst of
                    // edits produces a single save one second after the last one.
                    _saveSetupChangesTimer.Stop();
                    _saveSetupChangesTimer.Start();
                }
            }
        }

        private void Timer_SaveData(object sender, EventArgs a)
        {
            //stop the timer, so this happens just once!
            _saveSetupChangesTimer.Stop();

            UIServices.SetBusyState();
            try
            {
                // A new list copied from InputList is sent, not the collection the view is bound
                // to.
                GlobalSettings.Instance.HepiCom.DeviceSetup(Name, DevAddress, CompNum, SetupNum, new List<InputStructureViewModel>(InputList));

                // A com module gets only the setup. Other devices are also reset, reload the
                // warmup time of device 0 and notify listeners.
                if (GlobalSettings.Instance.ConnectedDeviceType != DeviceTypeEnum.ComModule)
                {
                    GlobalSettings.Instance.HepiCom.SystemReset();

                    GlobalSettings.Instance.SensorsList.ReloadDevice0WarmupTime();

                    //We need to update the screen we are running to reflect what is happening on the sonde.
                    EventHandler inputChanged = InputChanged;
                    // Copying the delegate to a local keeps the null check and the call on the
                    // same handlers. The timer is passed as sender and the event args are null.
                    if (inputChanged != null)
                        inputChanged(sender, null);
                }
            }
            catch (Client.DataAccess.CommErrorException ex1)
            {
                // Each error kind gets its own popup title, shown through the main window's
                // dispatcher. The general Exception catch must stay last so that the specific
                // types are caught first.
                GlobalSettings.Instance.MainWindow.Dispatcher.Invoke(new System.Action(() => MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Error, UIStrings.Communication_Error, ex1.Message)));
            }
            catch (Client.DataAccess.ParseErrorException ex2)
            {
                GlobalSettings.Instance.MainWindow.Dispatcher.Invoke(new System.Action(() => MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Error, UIStrings.Response_Parse_Error, ex2.Message)));
            }
            catch (Client.DataAccess.ResponseStatusException ex3)
            {
                GlobalSettings.Instance.MainWindow.Dispatcher.Invoke(new System.Action(() => MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Error, UIStrings.Response_Status_Error, ex3.Message)));
            }
            catch (Exception ex)
            {
                GlobalSettings.Instance.MainWindow.Dispatcher.Invoke(new System.Action(() => MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Error, UIStrings.ExceptionTitle_Error, ex.Message)));
            }
        }
        #endregion
    }
}
