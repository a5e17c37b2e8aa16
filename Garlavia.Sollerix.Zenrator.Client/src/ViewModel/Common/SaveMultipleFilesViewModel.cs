/*
 * Holds the state of a dialog for saving several files: a fixed window size, the target path, the
 * list of file names shown, and the file filter and starting folder. Only FileNameList raises a
 * change notice; the other properties are plain values set and read by the caller.
 */
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    public class SaveMultipleFilesViewModel : DialogViewModelBase
    {
        private string _fileNameList = string.Empty;

        public SaveMultipleFilesViewModel(string displayName)
            : base(GlobalSettings.Instance.ClientLogger)
        {
            DisplayName = displayName;
        }

        #region Properties

        public int WindowWidth
        {
            get { return 560; }
        }

        public int WindowHeight
        {
            get { return 420; }
        }

        public string FilePath { get; set; }

        public string FileNameList {
            get { return _fileNameList; }
            set
            {
                _fileNameList = value;
                OnPropertyChanged("FileNameList");
            }

        }
        #endregion

        #region Fileter Properties
        public string Filter { get; set; }

        public string FilterName { get; set; }

        public string StartingPath { get; set; }   

        #endregion
    }
}
