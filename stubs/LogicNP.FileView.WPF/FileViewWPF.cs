// Stand-in for LogicNP FileView for WPF (LogicNP.FileViewControl.FileViewWPF; not served): a plain WPF
// list of the sub-folders and files of a real folder of this machine, with the members and events the
// client calls. A path that is not an existing folder on a local drive (such as the encoded strings the
// client passes) is never opened: the list stays as it was.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LogicNP.FileViewControl
{
    public enum ViewStyles { Report, List, Details }
    public enum SpecialFolders { CSIDL_PERSONAL, CSIDL_MYMUSIC, CSIDL_MYPICTURES, CSIDL_MYVIDEO }

    /// <summary>Local-folder checks shared by the three stand-ins.</summary>
    public static class LocalFolders
    {
        /// <summary>True when path names an existing folder under a local drive root; nothing else is touched.</summary>
        public static bool Exists(string path)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith(@"\\") || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                return false;
            bool underRoot = DriveInfo.GetDrives().Any(d => path.StartsWith(d.Name, StringComparison.OrdinalIgnoreCase)
                || path.TrimEnd('\\', '/') + Path.DirectorySeparatorChar == d.Name);
            return underRoot && Directory.Exists(path);
        }

        public static Environment.SpecialFolder ToEnvironment(string name)
        {
            switch (name)
            {
                case "CSIDL_MYMUSIC": return Environment.SpecialFolder.MyMusic;
                case "CSIDL_MYPICTURES": return Environment.SpecialFolder.MyPictures;
                case "CSIDL_MYVIDEO": return Environment.SpecialFolder.MyVideos;
                default: return Environment.SpecialFolder.Personal;
            }
        }

        public static bool IsSpecial(string path, string folderName)
        {
            string special = Environment.GetFolderPath(ToEnvironment(folderName));
            return !string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(special)
                && string.Equals(path.TrimEnd('\\', '/'), special.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>One entry of the list. For a file, Path is its full path; for a folder, Path is the folder
    /// that holds it (the client joins Path and DisplayName to open it) and FileSize is -1.</summary>
    public class FileViewItem
    {
        private readonly string _fullPath;
        private readonly bool _isFolder;
        internal FileViewItem(FileSystemInfo info)
        {
            _fullPath = info.FullName;
            _isFolder = info is DirectoryInfo;
            DisplayName = info.Name;
            Path = _isFolder ? System.IO.Path.GetDirectoryName(_fullPath.TrimEnd('\\', '/')) : _fullPath;
            FileSize = _isFolder ? -1 : ((FileInfo)info).Length;
        }
        internal string FullPath { get { return _fullPath; } }
        public bool Selected { get; internal set; }
        public string DisplayName { get; private set; }
        public string Path { get; private set; }
        public long FileSize { get; private set; }
        public bool IsFolder() { return _isFolder; }
        public bool IsSpecialFolder(SpecialFolders folder) { return _isFolder && LocalFolders.IsSpecial(_fullPath, folder.ToString()); }
        public override string ToString() { return DisplayName; }
    }

    public class FileViewEventArgs : EventArgs
    {
        public FileViewEventArgs(FileViewItem item) { Item = item; }
        public FileViewItem Item { get; private set; }
    }
    public class FileViewCancelEventArgs : FileViewEventArgs
    {
        public FileViewCancelEventArgs(FileViewItem item) : base(item) { }
        public bool Cancel { get; set; }
    }
    public class BeforeShellCommandExecuteEventArgs : EventArgs
    {
        public BeforeShellCommandExecuteEventArgs(FileViewItem item) { Item = item; }
        public FileViewItem Item { get; private set; }
        public bool Cancel { get; set; }
    }
    public class InitializeEventArgs : EventArgs { }

    public delegate void FileViewEventHandler(object sender, FileViewEventArgs e);
    public delegate void FileViewCancelEventHandler(object sender, FileViewCancelEventArgs e);
    public delegate void BeforeShellCommandExecuteEventHandler(object sender, BeforeShellCommandExecuteEventArgs e);
    public delegate void InitializeEventHandler(object sender, InitializeEventArgs e);

    public class FileViewWPF : ContentControl
    {
        private readonly ListView _list = new ListView();
        private string _currentFolder;
        private string _filePattern = "*";
        private bool _initialized;

        public FileViewWPF()
        {
            Content = _list;
            _list.SelectionChanged += List_SelectionChanged;
            _list.MouseDoubleClick += (s, e) => { if (_list.SelectedItem is FileViewItem) Activate((FileViewItem)_list.SelectedItem); };
            _list.KeyDown += (s, e) => { if (e.Key == Key.Enter && _list.SelectedItem is FileViewItem) { Activate((FileViewItem)_list.SelectedItem); e.Handled = true; } };
            Loaded += (s, e) => { if (!_initialized) { _initialized = true; Initialize?.Invoke(this, new InitializeEventArgs()); } };
        }

        /// <summary>The folder shown; setting a path that is not an existing local folder changes nothing.</summary>
        public string CurrentFolder
        {
            get { return _currentFolder; }
            set { if (LocalFolders.Exists(value)) { _currentFolder = value; Fill(); } }
        }

        /// <summary>File name patterns ("*.hlf", "*.csv;*.xlsx" or a filter string "Name|*.hlf"); folders are always listed.</summary>
        public string FilePattern
        {
            get { return _filePattern; }
            set { _filePattern = string.IsNullOrWhiteSpace(value) ? "*" : value; Fill(); }
        }

        public ViewStyles ViewStyle { get; set; }

        public event FileViewEventHandler AfterSelectionChange;
        public event FileViewCancelEventHandler ItemDblClick;
        public event BeforeShellCommandExecuteEventHandler BeforeShellCommandExecute;
        public event InitializeEventHandler Initialize;
        /// <summary>Raised when a double-clicked folder is opened, so a linked folder tree can follow.</summary>
        public event EventHandler<FileViewEventArgs> FolderOpened;

        private void Fill()
        {
            _list.Items.Clear();
            if (_currentFolder == null) return;
            var dir = new DirectoryInfo(_currentFolder);
            var patterns = _filePattern.Split('|', ';').Select(p => p.Trim()).Where(p => p.IndexOfAny(new[] { '*', '?' }) >= 0).ToList();
            if (patterns.Count == 0) patterns.Add("*");
            try
            {
                foreach (var d in dir.GetDirectories().OrderBy(d => d.Name)) _list.Items.Add(new FileViewItem(d));
                var files = new SortedDictionary<string, FileInfo>(StringComparer.OrdinalIgnoreCase);
                foreach (var p in patterns)
                    foreach (var f in dir.GetFiles(p)) files[f.Name] = f;
                foreach (var f in files.Values) _list.Items.Add(new FileViewItem(f));
            }
            catch (UnauthorizedAccessException) { }
            catch (IOException) { }
        }

        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (FileViewItem item in e.RemovedItems.OfType<FileViewItem>())
            {
                item.Selected = false;
                AfterSelectionChange?.Invoke(this, new FileViewEventArgs(item));
            }
            foreach (FileViewItem item in e.AddedItems.OfType<FileViewItem>())
            {
                item.Selected = true;
                AfterSelectionChange?.Invoke(this, new FileViewEventArgs(item));
            }
        }

        /// <summary>Double-click or Enter: a folder is opened unless ItemDblClick cancels; for a file the shell
        /// command is announced through BeforeShellCommandExecute (the stand-in runs no shell command).</summary>
        private void Activate(FileViewItem item)
        {
            if (item.IsFolder())
            {
                var args = new FileViewCancelEventArgs(item);
                ItemDblClick?.Invoke(this, args);
                if (!args.Cancel && LocalFolders.Exists(item.FullPath) && !string.Equals(item.FullPath, _currentFolder, StringComparison.OrdinalIgnoreCase))
                {
                    CurrentFolder = item.FullPath;
                    FolderOpened?.Invoke(this, new FileViewEventArgs(item));
                }
            }
            else
            {
                BeforeShellCommandExecute?.Invoke(this, new BeforeShellCommandExecuteEventArgs(item));
            }
        }
    }
}
