/*
 * Runs a file open/save dialog built from a folder tree, a file list and a shell path combo box.
 * It keeps a dialog view model's FileName and FilePath in step with what the user picks, and
 * enables the open button only when the current choice can be used. On the first Loaded event the
 * view model is read from DataContext, the three controls are linked, and a 50 ms timer then
 * selects the view model's starting folder once. Tree selections set FilePath, file selections set
 * both FileName and FilePath, and double-clicking a folder in the list moves the tree to it.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using LogicNP.FileViewControl;
using LogicNP.FolderViewControl;
using LogicNP.ShComboBoxControl;

namespace Garlavia.Sollerix.Zenrator.Client.View.Common
{
    /// <summary>
    ///   Interaction logic for OpenOrSaveFileView.xaml
    /// </summary>
    public partial class OpenOrSaveFileView
    {
        /// <summary>
        /// Makes UserControl_Loaded do its setup only the first time, because WPF can raise Loaded
        /// more than once for the same control.
        /// </summary>
        private bool _isLoaded;
        private OpenOrSaveFileViewModel _viewModel;
        /// <summary>
        /// One-shot timer: TimerCallback stops it and sets it to null, so the starting-folder
        /// selection runs only once.
        /// </summary>
        private DispatcherTimer _tmrDelay;

        public OpenOrSaveFileView()
        {
            InitializeComponent();

            // Sets starting paths on the tree, the list and the combo box before DataContext is
            // read. TimerCallback later replaces the tree selection if the view model's
            // StartingPath exists.
            string s = @"\\192.168.1.1\IntraNet\";
            string t = s + @"L@?>ADnebh@@b1GnRV/eaVudOh@nYl7fQFfeY1erY17qKlnfb1H>aFDgaB3gb1.>74LkWcDoTFUTdHetY1kH/rU@x.UmQux.jHIptKVc/TPD1P0jSSMfMm_eM4UPbsHq";
            fldrView.SelectNode(t, false, false);

            s = @"\\192.168.1.1\IntraNet\";
            t = s + @"L@?>ADnebh@@b1GnRV/eaVudOh@nYl7fQFfeY1erY17qKlnfb1H>aFDgaB3gb1.>pL2JfRul5VV2E@LIB*i.fDMlbYIjJp51qT1C6M`JXo?ms3U2Ch7QHd-4oYNknJwE";
            fileView.CurrentFolder = t;

            s = @"\\192.168.1.1\IntraNet\";
            t = s + @"L@?>ADnebh@@b1GnRV/eaVudOh@nYl7fQFfeY1erY17qKlnfb1H>aFDgaB3gb1.>t74AfMqQkY0LB.HbP1FO3J)2YJB?kFwOq1xahll,d4i>mkFqZFx^kw1`1P/Q9cf-";
            shCmbBox.SetPath(t);

            // Report style shows the files as rows with detail columns.
            fileView.ViewStyle = ViewStyles.Report;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isLoaded)
            {
                _isLoaded = true;
                _viewModel = DataContext as OpenOrSaveFileViewModel;
                // The view model's Filter becomes the list's file pattern.
                // ComboBox_DropDownClosed_1 applies it again when the filter drop-down closes.
                fileView.FilePattern = _viewModel.Filter;

                // Links the controls as combo box, then tree, then list, so a selection in one
                // updates the others.
                shCmbBox.FolderView = fldrView;
                fldrView.FileView = fileView;

                //dont show Quick Links and My Network Places entries in tree
                fldrView.ShowSpecialFolders = false;

                // This constructor overload starts the timer at once, so StartingPath is selected
                // about 50 ms after the first Loaded.
                _tmrDelay = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 50), DispatcherPriority.Normal, TimerCallback,
                                                Dispatcher.CurrentDispatcher);
            }
        }

        private void TimerCallback(object sender, EventArgs a)
        {
            if (_tmrDelay != null)
            {
                _tmrDelay.Stop();
                _tmrDelay = null;
            }

            // If StartingPath is empty or the folder no longer exists, the constructor's selection
            // stays in place.
            if (!String.IsNullOrEmpty(_viewModel.StartingPath) && Directory.Exists(_viewModel.StartingPath))
            {
                fldrView.SelectNode(_viewModel.StartingPath, true);
            }
        }

        private void fldrView_AfterSelect(object sender, FolderViewEventArgs e)
        {
            if (_viewModel != null)
            {
                string sFolder = fldrView.SelectedNode.Path;

                // The personal, music, pictures and video nodes are mapped to real file system
                // paths. These are separate ifs, so a later match would overwrite an earlier one.
                if (fldrView.SelectedNode.IsSpecialFolder(LogicNP.FolderViewControl.SpecialFolders.CSIDL_PERSONAL))
                {
                    sFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                if (fldrView.SelectedNode.IsSpecialFolder(LogicNP.FolderViewControl.SpecialFolders.CSIDL_MYMUSIC))
                {
                    sFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                }

                if (fldrView.SelectedNode.IsSpecialFolder(LogicNP.FolderViewControl.SpecialFolders.CSIDL_MYPICTURES))
                {
                    sFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                }

                if (fldrView.SelectedNode.IsSpecialFolder(LogicNP.FolderViewControl.SpecialFolders.CSIDL_MYVIDEO))
                {
                    sFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                }

                // A path containing "::" is rebuilt by joining the parent's PIDL with the node's
                // relative PIDL and converting the result back to a path.
                if (sFolder != null && sFolder.IndexOf("::") > -1) //if this is a PIDL path
                {
                    var path = fldrView.Utilities.PIDLConcat(fldrView.SelectedNode.Parent.Pidl, fldrView.SelectedNode.PIDLRelative);
                    sFolder = fldrView.Utilities.PathFromPIDL(path);
                }
                else if (sFolder != null && sFolder.IndexOf("}:") > -1) //use this for speacil static PIDLs
                {
                    // Drops everything before "}:" but keeps the marker, so "{X}:\Data" becomes
                    // "}:\Data".
                    sFolder = sFolder.Remove(0, sFolder.IndexOf("}:"));
                }

                // FilePath is written even when it is null; the branch below then disables the
                // button and shows the not-available message.
                _viewModel.FilePath = sFolder;
                //if folder is null means its a special system folder and can't be selected
                if (sFolder == null)
                {
                    btnOpen.IsEnabled = false;
                    lblFeedback.Content = UIStrings.FileAccess_FolderNotAvailable;
                }
                else
                {
                    //enable or disable open button
                    if (_viewModel.IsOpenType)
                    {
                        //enable or disable button depending on whether the file name is valid
                        btnOpen.IsEnabled = File.Exists(sFolder);
                    }
                    else if (String.IsNullOrEmpty(_viewModel.FileName))
                    {
                        // In save mode the button also needs a non-empty FileName, taken either
                        // from the text box or from a selection in the list.
                        btnOpen.IsEnabled = false;
                    }
                    else
                    {
                        btnOpen.IsEnabled = true;
                    }

                    lblFeedback.Content = "";
                }
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs evt)
        {
            // Blocks the characters / : * ? < > | \ and ", which Windows does not allow in file
            // names. Setting Handled keeps the key from reaching the text box.
            if (Regex.IsMatch(Utility.GetCharFromKey(evt.Key).ToString(), @"[/:*?<>|\\""]"))
            {
                evt.Handled = true;
            }
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Acts on whichever TextBox has keyboard focus, not on the sender.
            var op = Keyboard.FocusedElement as TextBox;
            if (op != null)
            {
                if (op.GetBindingExpression(TextBox.TextProperty) != null)
                {
                    // Pushes the text to the view model on every key release instead of waiting
                    // for the binding's usual LostFocus update. Text that is only whitespace
                    // disables the button.
                    op.GetBindingExpression(TextBox.TextProperty).UpdateSource();

                    if (op.Text.Trim().Length > 0)
                    {
                        btnOpen.IsEnabled = true;
                    }
                    else
                    {
                        btnOpen.IsEnabled = false;
                    }
                }
            }
        }

        private void flView_AfterSelectionChange(object sender, FileViewEventArgs evt)
        {
            if (evt != null)
            {
                //if its not a folder
                if (evt.Item.Selected && _viewModel != null && !evt.Item.IsFolder())
                {
                    _viewModel.FileName = evt.Item.DisplayName;
                    _viewModel.FilePath = System.IO.Path.GetDirectoryName(evt.Item.Path);
                    btnOpen.IsEnabled = true;
                }
            }
        }

        private void flView_ItemDblClick(object sender, FileViewCancelEventArgs evt)
        {
            if (evt != null)
            {
                // A double-clicked folder is resolved to a path: the four special folders map to
                // their real locations, and any other folder's path is built from Path plus "\"
                // plus DisplayName. Selecting that node in the tree then raises AfterSelect, which
                // updates FilePath and the button.
                if (evt.Item.Selected && _viewModel != null && evt.Item.IsFolder())
                {
                    string s;
                    if (evt.Item.IsSpecialFolder(LogicNP.FileViewControl.SpecialFolders.CSIDL_PERSONAL))
                    {
                        s = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    }
                    else if (evt.Item.IsSpecialFolder(LogicNP.FileViewControl.SpecialFolders.CSIDL_MYMUSIC))
                    {
                        s = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                    }
                    else if (evt.Item.IsSpecialFolder(LogicNP.FileViewControl.SpecialFolders.CSIDL_MYPICTURES))
                    {
                        s = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                    }
                    else if (evt.Item.IsSpecialFolder(LogicNP.FileViewControl.SpecialFolders.CSIDL_MYVIDEO))
                    {
                        s = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                    }
                    else
                    {
                        s = evt.Item.Path + @"\" + evt.Item.DisplayName;
                    }

                    fldrView.SelectNode(s, true, false);
                }
            }
        }

        private void flView_BeforeShellCommandExecute(object sender, LogicNP.FileViewControl.BeforeShellCommandExecuteEventArgs e)
        {
            var vm = (DialogViewModelBase)DataContext;

            if (vm != null)
            {
                // Cancels every shell command the list would run and runs the dialog's OK command
                // instead, accepting the current selection.
                vm.OkCommand.Execute(null);
            }

            e.Cancel = true;
        }

        private void flView_Initialize(object sender, LogicNP.FileViewControl.InitializeEventArgs e)
        {
            // When the list initializes, the button state depends only on whether the view model
            // already has a FileName.
            if (_viewModel != null && !string.IsNullOrEmpty(_viewModel.FileName))
            {
                btnOpen.IsEnabled = true;
            }
            else
            {
                btnOpen.IsEnabled = false;
            }
        }

        private void ComboBox_DropDownClosed_1(object sender, EventArgs e)
        {
            // Reapplies Filter after the drop-down closes, so the list shows files matching the
            // newly chosen filter.
            fileView.FilePattern = _viewModel.Filter;
        }
    }
}
