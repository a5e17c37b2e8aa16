/*
 * Edits one Office for a dialog. An existing office is edited through a clone made by
 * InitOfficeEdit: while the clone exists, property reads, writes and validation all go to it. Save
 * commits the clone to the repository and copies it back only if the repository accepts it. A new
 * office, one the repository doesn't contain yet, is edited in place and added on Save.
 * ClearOfficeEdit drops the clone without saving.
 */
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    /// <summary>
    /// Creates the office viewmodel.
    /// </summary>
    public class OfficeViewModel : DialogViewModelBase, IDataErrorInfo
    {
        #region Private Members
        /// <summary>
        /// The original office; it is only changed in place when no clone is open, or after a
        /// successful edit.
        /// </summary>
        private readonly Office _office;
        /// <summary>
        /// The clone, non-null only between InitOfficeEdit and Save or ClearOfficeEdit.
        /// </summary>
        private Office _officeEdit;
        private bool _isSelected;
        private RelayCommand _saveCommand;
        #endregion

        #region Constructors
        public OfficeViewModel(Office office)
            : base(GlobalSettings.Instance.ClientLogger)
        {
            if (office == null)
                throw new ArgumentNullException("office");

            _office = office;
        }
        #endregion

        #region Public Properties

        public int WindowWidth
        {
            get
            {
                return 400;
            }
        }
        /// <summary>
        /// OK is accepted only when the office being edited is valid, which is the clone while
        /// an edit is open.
        /// </summary>
        protected override bool OnOk
        {
            get
            {
                return CanSave;
            }
        }
        public int WindowHeight
        {
            get
            {
                return 250;
            }
        }

        public long ID
        {
            get
            {
                return _office.ID;
            }
        }

        public string OfficeName
        {
            // Reads prefer the clone, so the dialog shows pending edits while the original stays
            // unchanged.
            get { 
                if (_officeEdit != null)
                {
                    return _officeEdit.OfficeName;
                }
                return _office.OfficeName; 
            }
            set
            {
                // Writes to the clone raise no change notification; only writes to the original
                // office do. Equal values are ignored on both paths.
                if (_officeEdit != null)
                {
                    if (value == _officeEdit.OfficeName)
                        return;

                    _officeEdit.OfficeName = value;
                }
                else
                {
                    if (value == _office.OfficeName)
                        return;

                    _office.OfficeName = value;
                    base.OnPropertyChanged("OfficeName");
                }
            }
        }

        public string Detail
        {
            get {
                // Follows the same clone-or-original rule as OfficeName.
                if (_officeEdit != null)
                {
                    return _officeEdit.Detail;
                }
                return _office.Detail; 
            }
            set
            {
                if (_officeEdit != null)
                {
                    if (value == _officeEdit.Detail)
                        return;

                    _officeEdit.Detail = value;
                }
                else
                {
                    if (value == _office.Detail)
                        return;

                    _office.Detail = value;
                    base.OnPropertyChanged("Detail");
                }
            }
        }
        public override string DisplayName
        {
            get
            {
                // The title depends on whether the repository already holds the original office,
                // so it switches after a new office is added by Save.
                if (GlobalSettings.Instance.OfficeRepo.ContainsOffice(_office))
                {
                    return UIStrings.OfficeID_EditOfficeID;
                }
                return UIStrings.OfficeID_NewOfficeID;
            }
        }
        /// <summary>
        /// Gets/Sets whether this office is selected.
        /// This is bound to the TreeViewItem's IsSelected property.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value == _isSelected)
                    return;

                _isSelected = value;
                base.OnPropertyChanged("IsSelected");
            }
        }
        #endregion Public Properties

        #region Public Commands

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                    _saveCommand = new RelayCommand(
                      param => Save(),
                      param => CanSave
                    );
                return _saveCommand;
            }
        }
        #endregion // Public Commands

        #region Public Methods
        public void InitOfficeEdit()
        {
            // Must be called before an existing office is edited, or edits go straight to the
            // original and Save throws.
            _officeEdit = (Office)_office.Clone();
        }

        /// <summary>
        /// Call this when the user closes the office dialog
        /// </summary>
        public void Save()
        {
            // A new office is validated and added as is; any open clone is ignored on this path.
            if (IsNewOffice)
            {
                if (!_office.IsValid)
                    throw new InvalidOperationException("Unable to save");

                GlobalSettings.Instance.OfficeRepo.AddOffice(_office);
            }
            else
            {
                // An existing office can only be saved through an open, valid clone; otherwise
                // InvalidOperationException is thrown.
                if(_officeEdit == null || !_officeEdit.IsValid)
                    throw new InvalidOperationException("Unable to save");

                bool success = GlobalSettings.Instance.OfficeRepo.EditOffice(_officeEdit);
                if (_officeEdit != null)
                {
                    // The clone's name and detail are copied to the original only when the
                    // repository reports success.
                    if (success)
                    {
                        _office.OfficeName = _officeEdit.OfficeName;
                        _office.Detail = _officeEdit.Detail;
                    }
                }
                // The clone is discarded whether or not the edit succeeded.
                _officeEdit = null;
            }

            // Notifies DisplayName because a newly added office now switches the title from new to
            // edit.
            base.OnPropertyChanged("DisplayName");
        }
        public void ClearOfficeEdit()
        {
            _officeEdit = null;
        }
        #endregion // Public Methods

        #region Private Helpers
        private bool IsNewOffice
        {
            // Decided by the repository's ContainsOffice, checked on each read.
            get { return !GlobalSettings.Instance.OfficeRepo.ContainsOffice(_office); }
        }

        private bool CanSave
        {
            // Validity of the clone when one is open, else of the original; both OnOk and
            // SaveCommand use it.
            get { return (_officeEdit ?? _office).IsValid; }
        }
        #endregion // Private Helpers

        #region IDataErrorInfo Members

        string IDataErrorInfo.Error
        {
            // Follows the same clone-or-original choice as CanSave.
            get { return ((_officeEdit ?? _office) as IDataErrorInfo).Error; }
        }

        /// <summary>
        /// Validation reads the clone being edited when one is open, else the original office.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                string error = null;

                error = ((_officeEdit ?? _office) as IDataErrorInfo)[propertyName];

                // Allow the view to update its CommandBindings, if appropriate.
                CommandManager.InvalidateRequerySuggested();

                return error;
            }
        }
        #endregion // IDataErrorInfo Members

    }
}
