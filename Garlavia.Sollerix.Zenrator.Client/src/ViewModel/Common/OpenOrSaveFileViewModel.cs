using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    /// <summary>
    /// The open/save file dialog (View/Common/OpenOrSaveFileView): the folder to start in, the file
    /// pattern, and the folder and file that the user picks. Callers also use it for its settings
    /// helpers, to remember the folder they last used.
    /// </summary>
    public class OpenOrSaveFileViewModel : DialogViewModelBase
    {
        private string _filter;
        private string _fileName;
        private string _filePath;

        public OpenOrSaveFileViewModel(string title, string okButtonText, bool isOpenType)
            : base(GlobalSettings.Instance.ClientLogger)
        {
            DisplayName = title;
            OkButtonText = okButtonText;
            IsOpenType = isOpenType;
        }

        public string OkButtonText { get; private set; }

        /// <summary>
        /// True to open an existing file, false to save one.
        /// </summary>
        public bool IsOpenType { get; private set; }

        public string StartingPath { get; set; }

        /// <summary>
        /// The file pattern shown, e.g. "*.HLF".
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set { _filter = value; OnPropertyChanged("Filter"); }
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; OnPropertyChanged("FileName"); }
        }

        /// <summary>
        /// The folder chosen.
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; OnPropertyChanged("FilePath"); }
        }
    }
}
