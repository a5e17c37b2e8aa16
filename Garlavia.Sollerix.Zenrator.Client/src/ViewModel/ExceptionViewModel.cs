/*
 * Backs the dialog that shows an error or a warning: a message, a title made from the type and an
 * optional location id, and an icon chosen by type. Setting ExceptionType builds the title, and
 * the LocationID setter fills a [] placeholder in it. The order in which the constructors set
 * these two therefore decides the final title.
 */
#region Namespace Inclusions

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;

#endregion


namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    class ExceptionViewModel : DialogViewModelBase, IDataErrorInfo
    {
        private RelayCommand _OK;
        private long _locationID;
        private ExceptionTypes _exceptionType;
        public ExceptionViewModel(long locID, ExceptionTypes type, string message)
            : base(GlobalSettings.Instance.ClientLogger)
        {
            // LocationID is set before ExceptionType, so the id is known when the title is built.
            // With id 42 and type Error, the title is the error title followed by [42]; with id 0
            // it ends in [].
            Message = message;
            LocationID = locID;
            ExceptionType = type;
        }

        public ExceptionViewModel(ExceptionTypes type, string title, string message)
            : base(GlobalSettings.Instance.ClientLogger)
        {
            // ExceptionType is set first, and the title passed in then replaces the one it built;
            // LocationID stays 0.
            ExceptionType = type;
            DisplayName = title;
            Message = message;
        }

        #region Command(s)(Derived Class)

        public ICommand OKClickedCommand
        {
            get { return _OK ?? (_OK = new RelayCommand(param => this.OkClicked())); }
        }

        #endregion

        #region Public Method(s)     

        /// <summary>
        /// Has no body, so OKClickedCommand does no work of its own.
        /// </summary>
        public void OkClicked()
        {
            
        }

        #endregion

        #region IDataErrorInfo Interface
        /// <summary>
        /// Both members return null, so data binding never reports a validation error for this view
        /// model.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get { return null; }
        }
        #endregion

        #region Properties

        public int WindowWidth
        {
            get { return 400; }
        }

        public int WindowHeight
        {
            get { return 250; }
        }

        public int TextWidth
        {
            get
            {
                // With the fixed width of 400, this gives 350.
                return WindowWidth - 50;
            }   
        }

        public string Message { get; set; }

        public long LocationID
        {
            get
            {
                return _locationID;
            }
            set
            {
                _locationID = value;

                // Only a placeholder after the first character of the title is replaced; a title
                // that starts with [] or has no placeholder is left unchanged.
                if (DisplayName != null)
                    if (DisplayName.IndexOf("[]") > 0)
                        DisplayName = DisplayName.Replace("[]", "[" + _locationID.ToString().Trim() + "]");
            }
        }

        public bool IsError
        {
            get { return true; }
        }

        public ExceptionTypes ExceptionType
        {
            get
            {
                return _exceptionType;
            }
            set
            {
                _exceptionType = value;

                string locID = string.Empty;
                // A location id of zero or below leaves an empty [] that a later LocationID
                // assignment can fill.
                if (_locationID > 0)
                    locID = "[" + _locationID.ToString().Trim() + "]";
                else
                    locID = "[]";

                switch (_exceptionType)
                {
                    case ExceptionTypes.Error:
                        DisplayName = UIStrings.ExceptionTitle_Error + " " + locID;                        
                        break;
                    case ExceptionTypes.Warning:
                        DisplayName = UIStrings.ExceptionTitle_Warning + " " + locID;                        
                        break;
                    default:
                        DisplayName = "";
                        break;
                }
            }
        }

        public System.Windows.Controls.UserControl IconImage
        {
            get
            {
                
                // A new icon control is created on each read; any type other than Error or Warning
                // gives no icon.
                switch (_exceptionType)
                {
                    case ExceptionTypes.Error:
                        return new UserControls.ErrorImage();
                    case ExceptionTypes.Warning:
                        return new UserControls.WarningImage();
                    default:
                        return null;
                       
                }
            }
        }

        #endregion
    }
    
    
}
