using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Common;
using System.Windows;
using DataType = Garlavia.Sollerix.Zenrator.Client.Model.DataType;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.ComModule
{
    /// <summary>
    /// Edits the parameter table of one communication module setup. The parameters are stored flat
    /// in _setup.InputList. The group size is the number of meta-setup inputs after index 0 (the
    /// register index), up to three.
    /// </summary>
    public class CMTableSetupViewModel : ViewModelBase
    {
        #region Visible Properties

        /// <summary>
        /// Gets the ICommand for the add command.
        /// </summary>
        public ICommand AddCmd
        {
            get
            {
                return _addCommand ?? (_addCommand = new RelayCommand(param => ShowAdd(), param => CanAdd()));
            }
        }

        /// <summary>
        /// Gets the ICommand for the delete command.
        /// </summary>
        public ICommand DeleteCmd
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(param => DeleteParameter(), param => IsParamSelected()));
            }
        }


        /// <summary>
        /// Gets the ICommand for the save command.
        /// </summary>
        public ICommand SaveCmd
        {
            get
            {
                // Save is available only while there are unsaved changes.
                return _saveCommand ?? (_saveCommand = new RelayCommand(param => SaveParameters(), param => IsDirty));
            }
        }


        /// <summary>
        /// Gets the ICommand for the move up command.
        /// </summary>
        public ICommand MoveUpCmd
        {
            get
            {
                return _moveUpCommand ?? (_moveUpCommand = new RelayCommand(param => MoveParameterUp(), param => CanMoveUp()));
            }
        }

        /// <summary>
        /// Gets the ICommand for the move down command.
        /// </summary>
        public ICommand MoveDownCmd
        {
            get
            {
                return _moveDownCommand ?? (_moveDownCommand = new RelayCommand(param => MoveParameterDown(), param => CanMoveDown()));
            }
        }

        /// <summary>
        /// Gets and sets if the setup is dirty or not. A dirty setup is saved automatically after two seconds.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return isDirty;
            }
            set
            {
                // The guard means only the change from clean to dirty starts the countdown.
                // Further edits while already dirty do not restart it.
                if (isDirty != value)
                {
                    isDirty = value;
                    if (isDirty)
                    {
                        // Marks unsaved state in the name, for example "Setup A" becomes "Setup
                        // A*".
                        this._setup.Name = string.Format("{0}*", _originalSetupName);
                        if (this._saveParameterChangesTimer == null)
                        {
                            // This DispatcherTimer constructor also starts the timer. It runs on
                            // the dispatcher of the thread that first sets IsDirty to true.
                            this._saveParameterChangesTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 2), DispatcherPriority.Normal, Timer_SaveData, Dispatcher.CurrentDispatcher);
                        }
                        else
                        {
                            this._saveParameterChangesTimer.Stop();
                            this._saveParameterChangesTimer.Start();
                        }
                    }
                    else
                    {
                        // Clearing the flag restores the name captured in the constructor.
                        this._setup.Name = _originalSetupName;
                    }
                }
            }
        }

        /// <summary>
        /// Gets string for first column header
        /// </summary>

        public string Header1
        {
            // Index 0 of the meta-setup is the register index, so column headers start at index 1.
            get
            {
                //if MetaSetup's InputList has more than one element then, then it has a first header.
                if (OriginalSetupDefinition.InputList.Count > 1)
                    return OriginalSetupDefinition.InputList[1].Name;
                return string.Empty;
            }
        }
        /// <summary>
        /// Gets string for second column header
        /// </summary>

        public string Header2
        {
            get
            {
                //if MetaSetup's InputList has more than two elements then, then it has a second header.
                if (OriginalSetupDefinition.InputList.Count > 2)
                    return OriginalSetupDefinition.InputList[2].Name;
                return string.Empty;
            }
        }
        /// <summary>
        /// Gets string for third column header
        /// </summary>

        public string Header3
        {
            get
            {
                //if MetaSetup's InputList has more than three elements then, then it has a third header.
                if (OriginalSetupDefinition.InputList.Count > 3)
                    return OriginalSetupDefinition.InputList[3].Name;
                return string.Empty;
            }
        }
        #endregion

        #region internal Properties.
        /// <summary>
        /// Gets or sets the originalsetup definition for this C.M. The Meta-Setup.
        /// </summary>
        public SetupViewModel OriginalSetupDefinition { get; set; }
        /// <summary>
        /// Gets the collections of parameters for this setup. 
        /// </summary>
        public ObservableCollection<CMSetupParameter> AllParameters
        {
            get
            {
                // Built once, on first read. For example, a meta-setup with three entries
                // (register plus two inputs) splits a flat list of six inputs into three two-input
                // parameters.
                if (this.allParameters == null)
                {
                    this.allParameters = new ObservableCollection<CMSetupParameter>();
                    if (this._setup.InputList != null)
                    {
                        int i = 0;
                        while (i < _setup.InputList.Count)
                        {
                            //are we finished with the set of inputs in this parameter.
                            if(_setup.InputList[i].Value1<=0f)
                                break;

                            //get the number of inputs per paramter.
                            if (OriginalSetupDefinition.InputList.Count > 3)
                            {
                                // Needs the flat list length to be a multiple of the group size.
                                // Otherwise InputList[i + 1] or [i + 2] throws
                                // ArgumentOutOfRangeException.
                                this.allParameters.Add(CMSetupParameter.Create(_setup.InputList[i], _setup.InputList[i + 1], _setup.InputList[i + 2]));
                                i = i + 3;
                            }
                            else if (OriginalSetupDefinition.InputList.Count > 2)
                            {
                                this.allParameters.Add(CMSetupParameter.Create(_setup.InputList[i], _setup.InputList[i + 1], null));
                                i = i + 2;
                            }
                            else
                            {
                                this.allParameters.Add(CMSetupParameter.Create(_setup.InputList[i], null, null));
                                i = i+1; //only one iput in this parameter.
                            }
                        }
                    }
                }
                return this.allParameters;
                
            }
        }
        /// <summary>
        /// Get the selected parameter.
        /// </summary>
        public CMSetupParameter SelectedParameter
        {
            // Reading this also updates SelectedParameterIndex (-1 when nothing is selected). The
            // move methods and their can-execute checks read this getter before the index for that
            // reason.
            get
            {
                int i = 0;
                foreach (CMSetupParameter param in this.AllParameters)
                {
                    if (param.IsSelected)
                    {
                        this.SelectedParameterIndex = i;
                        return param;
                    }
                    i++;
                }
                this.SelectedParameterIndex = -1;
                return null;
            }
        }
        /// <summary>
        /// Gets and sets the selected parameter's index.        
        /// </summary>
        public int SelectedParameterIndex { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for this viewmodel
        /// </summary>
        /// <param name="setup">The setup instance that sets this CM up</param>
        public CMTableSetupViewModel(SetupViewModel setup) 
            : base(GlobalSettings.Instance.SensorsLogger)
        {
            // _setup must be set before GetOriginalSetup, which reads it. The name is captured
            // before any dirty marking can add "*". OriginalSetupDefinition may be null when no
            // matching setup is found.
            _setup = setup;
            this.IsDirty = false;
            _originalSetupName = _setup.Name;
            this.OriginalSetupDefinition = GetOriginalSetup();
        }
        #endregion

        #region base Class overrides
        protected override void OnDispose()
        {
            // Stopping the timer keeps a pending auto-save from firing after disposal.
            if (this._saveParameterChangesTimer != null)
            {
                this._saveParameterChangesTimer.Stop();
            }
            base.OnDispose();
        }
        #endregion

        #region private helper methods.
        private void Timer_SaveData(object sender, EventArgs a)
        {
            // Stopping first makes each countdown produce at most one save.
            this._saveParameterChangesTimer.Stop();
            if (this.IsDirty)
            {
                try
                {
                    // IsDirty is cleared only at the end of SaveParameters. A send that throws
                    // therefore leaves the table dirty and Save still enabled.
                    this.SaveParameters();
                }
                catch (CommErrorException ceex)
                {
                    // The error popup is shown through the main window's dispatcher.
                    GlobalSettings.Instance.MainWindow.Dispatcher.Invoke(
                        new Action(() =>
                            MainWindowViewModel.ShowBlockingPopupMessage(
                                ExceptionTypes.Error,
                                UIStrings.Communication_Error,
                                ceex.Message)));
                }
                catch (ParseErrorException ceex)
                {
                    GlobalSettings.Instance.MainWindow.Dispatcher.Invoke(
                        new Action(() =>
                            MainWindowViewModel.ShowBlockingPopupMessage(
                                ExceptionTypes.Error,
                                UIStrings.Response_Parse_Error,
                                ceex.Message)));
                }
                catch (ResponseStatusException ceex)
                {
                    GlobalSettings.Instance.MainWindow.Dispatcher.Invoke(
                        new Action(() =>
                            MainWindowViewModel.ShowBlockingPopupMessage(
                                ExceptionTypes.Error,
                                UIStrings.Response_Status_Error,
                                ceex.Message)));
                }
                catch (Exception ceex)
                {
                    GlobalSettings.Instance.MainWindow.Dispatcher.Invoke(
                        new Action(() =>
                            MainWindowViewModel.ShowBlockingPopupMessage(
                                ExceptionTypes.Error,
                                UIStrings.ExceptionTitle_Error,
                                ceex.Message)));
                }
            }
        }

        private void ShowAdd()
        {
            IDialogService dialogService = ServiceLocator.Resolve<IDialogService>();

            // Each meta-setup input is copied into a new TInput, so editing the dialog does not
            // change the meta-setup's own inputs.
            SetupViewModel editModel = new SetupViewModel(this.OriginalSetupDefinition.SetupStruct);
            editModel.InputList = new ObservableCollection<InputStructureViewModel>();

            //loop through the meta-setup and only add the inputs. Ignore the register id (index 0)
            //This method is called only after the register with index 0 is evaluated.
            for (int i = 1; i < this.OriginalSetupDefinition.InputList.Count; i++)
            {
                InputStructureViewModel inputVM = this.OriginalSetupDefinition.InputList[i];
                InputStructureViewModel editInputVM = new InputStructureViewModel(new TInput
                {
                    dataType = inputVM.Input.dataType,
                    inputDescStrIndex = inputVM.Input.inputDescStrIndex,
                    inputUnitStrIndex = inputVM.Input.inputUnitStrIndex,
                    maxVal = inputVM.Input.maxVal,
                    minVal = inputVM.Input.minVal
                });
                // Each new input starts at its minimum value.
                editInputVM.Value1 = (float)inputVM.Input.minVal;
                
                editModel.InputList.Add(editInputVM);

            }
                                    
            //show the dialog
            bool? result = dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, editModel);
            // The table is marked dirty only when the dialog returns true.
            if (result.Value)
            {
                //the changes to a cm Parameter are never saved until the save parameter button is clicked.
                this.IsDirty = true;

                //get the ViewModel that was edited and display it on the menu.
                if (editModel.InputList.Count > 2)
                {
                    CMSetupParameter param = CMSetupParameter.Create(editModel.InputList[0], editModel.InputList[1], editModel.InputList[2]);
                    this.allParameters.Add(param);
                }
                else if (editModel.InputList.Count > 1)
                {
                    // Only two-input parameters are checked for duplicates. A row matching an
                    // existing row on both Field1 and Field2 is not added, even though IsDirty is
                    // already set.
                    CMSetupParameter param = CMSetupParameter.Create(editModel.InputList[0], editModel.InputList[1], null);
                    //check if we have two inputs such that the first one exactly matches. aka Add 1a:b 1a:c
                    bool duplicate = false;
                    foreach (CMSetupParameter search in this.allParameters)
                    {
                        if (search.Field1.Equals(param.Field1) && search.Field2.Equals(param.Field2))
                        {
                            duplicate = true;
                            break;
                        }
                    }
                    if(!duplicate)
                        this.allParameters.Add(param);
                }
                else
                {
                    CMSetupParameter param = CMSetupParameter.Create(editModel.InputList[0], null, null);
                    this.allParameters.Add(param);
                }
            }
        }

        /// <summary>
        /// This method removes any parameter that is selected in the UI.
        /// </summary>
        private void DeleteParameter()
        {
            // Walks backwards so RemoveAt does not shift indices that have not been visited yet.
            for (int i = AllParameters.Count; i >0; i--)
            {
                
                if (AllParameters[i-1].IsSelected)
                {
                    AllParameters.RemoveAt(i-1);
                    this.IsDirty = true;
                }
                
            }
        }
        /// <summary>
        /// This method does the following
        /// 1. sends the setup (META) with register index 0 to the CM.
        /// 2. sends each parameter's inputs with register index 1 to the CM.
        /// 3. sends the setup (META) with register index 2 to the CM.
        /// 4. clears the dirty flag.
        /// </summary>
        private void SaveParameters()
        {
            // Sends in a fixed order: the full meta-setup with register index 0, then each
            // parameter with register index 1, then the meta-setup with register index 2. IsDirty
            // is cleared only after all sends succeed.
            if (this.IsDirty)
            {
                //1
                //copy the original setup
                List<InputStructureViewModel> newSetup = new List<InputStructureViewModel>(this.OriginalSetupDefinition.InputList);
                //set the register index to 0
                newSetup[0].Value1 = 0;
                // The list copy shares its elements, so these writes change
                // OriginalSetupDefinition.InputList[0] itself. Each step sets that entry's
                // register index again before sending.
                newSetup[0].DataType = DataType.UnSignedInt32;
                GlobalSettings.Instance.HepiCom.DeviceSetup(_setup.Name, _setup.DevAddress, _setup.CompNum, _setup.SetupNum, newSetup);

                //2 send each parameter with register index 1
                foreach (CMSetupParameter parameter in this.AllParameters)
                {
                    // Parameters without inputs are not sent.
                    if (parameter.InputCount > 0)
                    {
                        List<InputStructureViewModel> parameterInputsOnly = new List<InputStructureViewModel>();
                        //add the register index for this setup's register block
                        parameterInputsOnly.Add(this.OriginalSetupDefinition.InputList[0]);
                        // This is the same shared meta-setup entry, set to 1 for every parameter.
                        parameterInputsOnly[0].Value1 = 1;
                        parameterInputsOnly[0].DataType = DataType.UnSignedInt32;
                        parameterInputsOnly.Add(parameter.Input1);
                        if (parameter.InputCount > 1)
                            parameterInputsOnly.Add(parameter.Input2);
                        if (parameter.InputCount > 2)
                            parameterInputsOnly.Add(parameter.Input3);
                        GlobalSettings.Instance.HepiCom.DeviceSetup(_setup.Name, _setup.DevAddress, _setup.CompNum, _setup.SetupNum, parameterInputsOnly);
                    }
                }
                //3 send the setup with register index 2 and clear the dirty flag.
                List<InputStructureViewModel> newSetup0 = new List<InputStructureViewModel>(this.OriginalSetupDefinition.InputList);
                newSetup0[0].Value1 = 2;
                newSetup0[0].DataType = DataType.UnSignedInt32;
                GlobalSettings.Instance.HepiCom.DeviceSetup(_setup.Name, _setup.DevAddress, _setup.CompNum, _setup.SetupNum, newSetup0);
                this.IsDirty = false;
            }
        }

        private void MoveParameterUp()
        {
            if (this.SelectedParameter != null && this.SelectedParameterIndex != -1)
            {
                this.IsDirty = true;
                // The first argument is evaluated before the assignment, so the selected index
                // follows the moved item. For example, index 3 gives Move(3, 2) and the index
                // becomes 2.
                this.AllParameters.Move(this.SelectedParameterIndex, this.SelectedParameterIndex = this.SelectedParameterIndex - 1);
                OnPropertyChanged("AllParameters");
            }
        }

        private void MoveParameterDown()
        {
            if (this.SelectedParameter != null && this.SelectedParameterIndex != -1)
            {
                this.IsDirty = true;
                // The same evaluation order applies. For example, index 1 gives Move(1, 2) and the
                // index becomes 2.
                this.AllParameters.Move(this.SelectedParameterIndex, this.SelectedParameterIndex = this.SelectedParameterIndex + 1);
                OnPropertyChanged("AllParameters");
            }
        }

        /// <summary>
        /// Can we add a parameter to the CMSetup based on the upper limit of the registers...
        /// </summary>
        /// <returns></returns>
        private bool CanAdd()
        {
            // Adding is disabled once the count reaches CommModuleMaxParameters. For example, with
            // a limit of 10, a table of 10 rows cannot grow.
            if (this.AllParameters.Count < GlobalSettings.Instance.CommModuleMaxParameters)
                return true;

            return false;
        }
        private bool CanMoveUp()
        {
            if (this.SelectedParameter != null && this.SelectedParameterIndex > 0)
                return true;
            return false;
        }
        private bool CanMoveDown()
        {
            // The last row cannot move down.
            if (this.SelectedParameter != null && this.SelectedParameterIndex < this.AllParameters.Count - 1)
                return true;
            return false;
        }

        private bool IsParamSelected()
        {
            for (int i = 0; i < this.AllParameters.Count; i++)
            {
                if (this.AllParameters[i].IsSelected)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the Original COmponent Setup that this component reading uses.
        /// </summary>
        /// <returns></returns>
        private SetupViewModel GetOriginalSetup()
        {
            TSetup[] AllSetups = null;
            GlobalSettings.Instance.ConfigParser.RetSetupsOfComponent(_setup.DevFamily, _setup.DevModel, _setup.CompNum, ref AllSetups);
            // SetupNum is 1-based: SetupNum 2 selects AllSetups[1]. The check allows SetupNum up
            // to AllSetups.Length.
            if (AllSetups != null && AllSetups.Length >= _setup.SetupNum)
            {
                return new SetupViewModel(AllSetups[_setup.SetupNum - 1]);
            }
            return null;

        }
        #endregion

        #region Member variables.
        private readonly SetupViewModel _setup;
        public ObservableCollection<CMSetupParameter> allParameters;
        private DispatcherTimer _saveParameterChangesTimer;
        private RelayCommand _addCommand;

        private RelayCommand _deleteCommand;

        private RelayCommand _saveCommand;

        private RelayCommand _moveUpCommand;
        
        private RelayCommand _moveDownCommand;

        private bool isDirty;
        private readonly string _originalSetupName;
        #endregion
    }
}
