/*
 * Hosts a folder tree, a file list and a path combo box for choosing where to save files. It feeds
 * the chosen folder and file name into a SaveMultipleFilesViewModel taken from the DataContext.
 * The constructor points all three shell controls at fixed start locations. The first Loaded event
 * links the combo box to the tree and the tree to the list, applies the view model's filter, and
 * starts a short timer whose single tick moves the tree to the view model's StartingPath. Tree
 * selections and file clicks write FilePath and FileNameList on the view model and toggle the Save
 * button, while shell commands in the list are redirected to the dialog's OK command.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using LogicNP.FolderViewControl;
using LogicNP.FileViewControl;

using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;

namespace Garlavia.Sollerix.Zenrator.Client.View.Common
{
	public partial class SaveMultipleFilesView : UserControl
	{
	    /// <summary>
	    /// Loaded can be raised again when the control re-enters the visual tree, so this flag
	    /// limits the control wiring and timer creation to the first time.
	    /// </summary>
	    private bool _isLoaded;
		private SaveMultipleFilesViewModel _viewModel;

		#region Common Tab functions

	    public SaveMultipleFilesView()
		{
			InitializeComponent();
	        // Initial locations are set here before any DataContext is read; TimerCallback later
	        // replaces the tree selection with the view model's StartingPath if that folder
	        // exists.
	        string startPath = @"\\192.168.1.1\IntraNet\L@?>ADnebh@@b1GnRV/eaVudOh@nYl7fQFfeY1erY17qKlnfb1H>aFDgaB3gb1.>74LkWcDoTFUTdHetY1kH/rU@x.UmQux.jHIptKVc/TPD1P0jSSMfMm_eM4UPbsHq";
	        fldrView.SelectNode(startPath, false, false);

	        startPath = @"\\192.168.1.1\IntraNet\L@?>ADnebh@@b1GnRV/eaVudOh@nYl7fQFfeY1erY17qKlnfb1H>aFDgaB3gb1.>pL2JfRul5VV2E@LIB*i.fDMlbYIjJp51qT1C6M`JXo?ms3U2Ch7QHd-4oYNknJwE";
	        fileView.CurrentFolder = startPath;

	        startPath = @"\\192.168.1.1\IntraNet\L@?>ADnebh@@b1GnRV/eaVudOh@nYl7fQFfeY1erY17qKlnfb1H>aFDgaB3gb1.>t74AfMqQkY0LB.HbP1FO3J)2YJB?kFwOq1xahll,d4i>mkFqZFx^kw1`1P/Q9cf-";
	        shCmbBox.SetPath(startPath);

	        fileView.ViewStyle = ViewStyles.List;
		}

	    private void UserControl_Loaded(object sender, RoutedEventArgs e)
	    {
            if (_isLoaded == false)
	        {
	            _isLoaded = true;
	            // _viewModel stays null until this point, which is why the event handlers below
	            // check it before use.
	            _viewModel = DataContext as SaveMultipleFilesViewModel;
                fileView.FilePattern = _viewModel.Filter;

                // Linking the combo box to the tree and the tree to the list lets a folder chosen
                // in any of them drive the others.
                shCmbBox.FolderView = fldrView;
                fldrView.FileView = fileView;
                fldrView.ShowSpecialFolders = false;

                // This constructor overload starts the timer at once; the 50 ms wait lets the
                // freshly linked controls settle before the tree is moved.
                _tmrDelay = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 50), DispatcherPriority.Normal,
                    TimerCallback, Dispatcher.CurrentDispatcher);
	        }
	    }

	    private DispatcherTimer _tmrDelay; // delays initialization
        /// <summary>
        /// Stopping and dropping the timer on the first tick makes it fire only once. StartingPath
        /// is applied only when it is non-empty and names an existing directory; otherwise the
        /// constructor's start folder stays selected.
        /// </summary>
        private void TimerCallback(object sender, EventArgs a)
        {
            if (_tmrDelay != null)
            {
                _tmrDelay.Stop();
                _tmrDelay = null;
            }
            if (!String.IsNullOrEmpty(_viewModel.StartingPath) && Directory.Exists(_viewModel.StartingPath))
            {
                fldrView.SelectNode(_viewModel.StartingPath, true);
            }
        }

        #region Native Methods

        // Dll Imports
        [DllImport("user32.dll")]
        public static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState,
             [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwszBuff, int cchBuff, uint wFlags);
        [DllImport("user32.dll")]
        public static extern bool GetKeyboardState(byte[] lpKeyState);
        [DllImport("user32.dll")]
        public static extern uint MapVirtualKey(uint uCode, MapType uMapType);
        public enum MapType : uint
        {
            MAPVK_VK_TO_VSC = 0x0,
            MAPVK_VSC_TO_VK = 0x1,
            MAPVK_VK_TO_CHAR = 0x2,
            MAPVK_VSC_TO_VK_EX = 0x3,
        }

        /// <summary>
        /// Translates a WPF Key to the character it produces under the current keyboard state. The
        /// key becomes a virtual key, then a scan code, and ToUnicode writes the result into a
        /// two-character buffer.
        /// </summary>
        private static char GetCharFromKey(Key key)
        {
            char ch = ' ';

            int virtualKey = KeyInterop.VirtualKeyFromKey(key);
            byte[] keyboardState = new byte[256];
            GetKeyboardState(keyboardState);

            uint scanCode = MapVirtualKey((uint)virtualKey, MapType.MAPVK_VK_TO_VSC);
            StringBuilder stringBuilder = new StringBuilder(2);

            int result = ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0);
            // ToUnicode returns -1 for a dead key and 0 when nothing is produced, and both leave
            // the space default in place. A result of 1 or more means characters were written, and
            // only the first one is kept.
            switch (result)
            {
                case -1:
                    break;
                case 0:
                    break;
                case 1:
                {
                    ch = stringBuilder[0];
                    break;
                }
                default:
                {
                    ch = stringBuilder[0];
                    break;
                }
            }
            return ch;
        }

        #endregion
		#endregion


        #region FolderView
        /// <summary>
        /// Turns the selected tree node into a file system path for the view model. The special
        /// folders Documents, Music, Pictures and Videos are resolved through Environment rather
        /// than taken from the node's own path.
        /// </summary>
        private void fldrView_AfterSelect(object sender, FolderViewEventArgs e)
        {
            if (_viewModel != null)
            {
                string path = fldrView.SelectedNode.Path;

                if (fldrView.SelectedNode.IsSpecialFolder(LogicNP.FolderViewControl.SpecialFolders.CSIDL_PERSONAL))
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                if (fldrView.SelectedNode.IsSpecialFolder(LogicNP.FolderViewControl.SpecialFolders.CSIDL_MYMUSIC))
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                }
                if (fldrView.SelectedNode.IsSpecialFolder(LogicNP.FolderViewControl.SpecialFolders.CSIDL_MYPICTURES))
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                }
                if (fldrView.SelectedNode.IsSpecialFolder(LogicNP.FolderViewControl.SpecialFolders.CSIDL_MYVIDEO))
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                }
                // A path containing "::" is a shell namespace name, so the full PIDL is rebuilt
                // from the parent's PIDL plus the node's relative one and converted back to a
                // path.
                if (path != null && path.IndexOf("::") > -1)
                {
                    PIDL pidl = fldrView.Utilities.PIDLConcat(fldrView.SelectedNode.Parent.Pidl, fldrView.SelectedNode.PIDLRelative);
                    path = fldrView.Utilities.PathFromPIDL(pidl);
                }
                else if (path != null && path.IndexOf("}:") > -1)
                {
                    // Drops everything in front of the first "}:" occurrence, keeping the marker
                    // itself and what follows.
                    path = path.Remove(0, path.IndexOf("}:"));
                }
                _viewModel.FilePath = path;

                // A null path means the node has no file system location; the label tells the
                // user, and FilePath is set to null.
                if (path == null)
                {
                    lblFeedback.Content = UIStrings.FileAccess_FolderNotAvailable;
                }
                else
                {
                    lblFeedback.Content = String.Empty;
                }
            }
        }
        #endregion

        #region FileView
        /// <summary>
        /// Only a selected file, not a folder, sets the file name and its directory and enables
        /// Save; a deselection leaves both values and the button unchanged.
        /// </summary>
        private void flView_AfterSelectionChange(object sender, FileViewEventArgs evt)
        {
            if (evt != null)
            {
                if (evt.Item.Selected && _viewModel != null)
                {
                    if (!evt.Item.IsFolder())
                    {
                        _viewModel.FileNameList = evt.Item.DisplayName;
                        _viewModel.FilePath = Path.GetDirectoryName(evt.Item.Path);
                        btnSave.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Double-clicking a folder navigates the tree to it, so the list follows through the
        /// linked controls. For ordinary folders the path is built from the item's Path, a
        /// backslash and its DisplayName.
        /// </summary>
        private void flView_ItemDblClick(object sender, FileViewCancelEventArgs evt)
        {
            if (evt != null)
            {
                if (evt.Item.Selected && _viewModel != null)
                {
                    if (evt.Item.IsFolder())
                    {
                        string path;
                        if (evt.Item.IsSpecialFolder(LogicNP.FileViewControl.SpecialFolders.CSIDL_PERSONAL))
                        {
                            path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        }
                        else if (evt.Item.IsSpecialFolder(LogicNP.FileViewControl.SpecialFolders.CSIDL_MYMUSIC))
                        {
                            path = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                        }
                        else if (evt.Item.IsSpecialFolder(LogicNP.FileViewControl.SpecialFolders.CSIDL_MYPICTURES))
                        {
                            path = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                        }
                        else if (evt.Item.IsSpecialFolder(LogicNP.FileViewControl.SpecialFolders.CSIDL_MYVIDEO))
                        {
                            path = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                        }
                        else
                        {
                            path = evt.Item.Path + "\\" + evt.Item.DisplayName;
                        }
                        fldrView.SelectNode(path, true, false);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the dialog's OK command in place of the shell's own action and always cancels the
        /// shell command, so an item activated in the list is not opened by the shell.
        /// </summary>
        private void flView_BeforeShellCommandExecute(object sender, BeforeShellCommandExecuteEventArgs e)
        {
            var viewModel = (DialogViewModelBase)DataContext;
            if (viewModel != null)
            {
                viewModel.OkCommand.Execute(null);
            }
            e.Cancel = true;
        }

        /// <summary>
        /// Save starts enabled only if the view model already holds a file name when the list
        /// initializes.
        /// </summary>
        private void flView_Initialize(object sender, LogicNP.FileViewControl.InitializeEventArgs e)
        {
            if (_viewModel != null && !String.IsNullOrEmpty(_viewModel.FileNameList))
            {
                btnSave.IsEnabled = true;
            }
            else
            {
                btnSave.IsEnabled = false;
            }
        }
        #endregion
    }
}
