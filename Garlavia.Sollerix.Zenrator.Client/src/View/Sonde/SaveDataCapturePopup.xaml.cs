/*
 * Lets the user pick a folder and a file name for saving a data capture, and writes both into a
 * SaveDataCaptureViewModel. The first Loaded event links the combo box to the folder tree and the
 * tree to the file list. It then takes the view model from DataContext and starts a one-shot 50 ms
 * timer. When the timer fires, the view model's StartingPath is selected in the tree if it exists
 * on disk. Each tree selection writes SavePath and enables or disables the save button, while file
 * clicks and typing fill FileName.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using LogicNP.FolderViewControl;
using LogicNP.FileViewControl;
using Garlavia.Sollerix.Zenrator.Client.Code;
namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class SaveDataCapturePopup : UserControl
    {
        private SaveDataCaptureViewModel _viewModel;
        /// <summary>
        /// WPF can raise Loaded again whenever the control is re-added to the visual tree; this
        /// flag keeps the linking and the timer setup to a single run.
        /// </summary>
        private bool _isLoaded;
        private DispatcherTimer _tmrDelay;

        public SaveDataCapturePopup()
        {
            InitializeComponent();
            string host = @"\\192.168.1.1\IntraNet\";
            string advanced1 = host + "L@?>ADnebh@@b1GnRV/eaVudOh@nYl7fQFfeY1erY17qKlnfb1H>aFDgaB3gb1.>74LkWcDoTFUTdHetY1kH/rU@x.UmQux.jHIptKVc/TPD1P0jSSMfMm_eM4UPbsHq";
            fldrView.SelectNode(advanced1, false, false);
            host = @"\\192.168.1.1\IntraNet\";
            string advanced = host + "L@?>ADnebh@@b1GnRV/eaVudOh@nYl7fQFfeY1erY17qKlnfb1H>aFDgaB3gb1.>pL2JfRul5VV2E@LIB*i.fDMlbYIjJp51qT1C6M`JXo?ms3U2Ch7QHd-4oYNknJwE";
            flView.CurrentFolder = advanced;
            host = @"\\192.168.1.1\IntraNet\";
            string fullSoftPath = host + @"L@?>ADnebh@@b1GnRV/eaVudOh@nYl7fQFfeY1erY17qKlnfb1H>aFDgaB3gb1.>t74AfMqQkY0LB.HbP1FO3J)2YJB?kFwOq1xahll,d4i>mkFqZFx^kw1`1P/Q9cf-";
            shCmbBox.SetPath(fullSoftPath);
            // Set after the folders are assigned, so the file list opens in the details layout.
            flView.ViewStyle = LogicNP.FileViewControl.ViewStyles.Details;
         
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isLoaded)
            {
                _isLoaded = true;
                Keyboard.Focus(btnSave); //Puts focus on this button so the user's highlight will be on the save button
                shCmbBox.FolderView = fldrView; //Connects the FolderView to the ShComboBox
                fldrView.FileView = flView;
                fldrView_AfterSelect(null, null);
                _viewModel = this.DataContext as SaveDataCaptureViewModel;


                 // This DispatcherTimer constructor starts the timer at once, so selecting the
                 // starting folder is deferred until after Loaded has returned.
                 _tmrDelay = new DispatcherTimer(new TimeSpan( 0, 0, 0, 0, 50),
                                                 DispatcherPriority.Normal,
                                                 TimerCallback, Dispatcher.CurrentDispatcher);

            }
        }

        /// <summary>
        /// Stops and drops the timer first so the folder selection below happens only once.
        /// </summary>
        private void TimerCallback(object sender, EventArgs a)
        {
            if (_tmrDelay != null)
            {
                _tmrDelay.Stop();
                _tmrDelay = null;
            }


            if (!String.IsNullOrEmpty(_viewModel.StartingPath) &&
                System.IO.Directory.Exists(_viewModel.StartingPath))
            {
                fldrView.SelectNode(_viewModel.StartingPath, true);
            }
        }

        private void fldrView_AfterSelect(object sender, FolderViewEventArgs e)
        {
            if (_viewModel != null)
            {
                string path = fldrView.SelectedNode.Path; //This gets the currently selected path in FolderView

                // The Documents node is swapped for the real folder path taken from Environment.
                if (fldrView.SelectedNode.IsSpecialFolder(LogicNP.FolderViewControl.SpecialFolders.CSIDL_PERSONAL))
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                // A path containing "::" is a shell namespace name rather than a disk path, so the
                // full PIDL is rebuilt from the parent's PIDL plus this node's relative PIDL and
                // turned back into a path.
                if (path != null && path.IndexOf("::") > -1)
                {
                    LogicNP.FolderViewControl.PIDL fullPIDL = fldrView.Utilities.PIDLConcat(fldrView.SelectedNode.Parent.Pidl, fldrView.SelectedNode.PIDLRelative);
                    path = fldrView.Utilities.PathFromPIDL(fullPIDL);
                }
                else if (path != null && path.IndexOf("}:") > -1)
                {
                    path = path.Remove(0, path.IndexOf("}:"));
                }


                // SavePath is written even when it is null; the button state set below is what
                // stops saving in that case.
                _viewModel.SavePath = path; //Sets the savePath in the viewModel to the selected path. The user will then be able to click save.

                if (path == null)
                {
                    btnSave.IsEnabled = false;
                    lblFeedback.Content = UIStrings.FileAccess_FolderNotAvailable;
                }
                else
                {
                    btnSave.IsEnabled = true;
                    lblFeedback.Content = "";
                }
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs evt)
        {
            // GetCharFromKey turns the key into a character. If that character is one of / : * ? <
            // > | \ or ", marking the event handled keeps it out of the text box.
            if (System.Text.RegularExpressions.Regex.IsMatch(Utility.GetCharFromKey(evt.Key).ToString(), @"[/:*?<>|\x5C\x22]")) //this restricts files from having any of these characters
            {
                evt.Handled = true;
            }
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Uses the focused text box rather than sender and pushes its text to the bound source
            // on every key release. The view model therefore follows typing instead of waiting for
            // focus to leave the box.
            TextBox exitBox = Keyboard.FocusedElement as TextBox;
            if (exitBox != null && exitBox.GetBindingExpression(TextBox.TextProperty) != null)
            {
                exitBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        private void flView_AfterSelectionChange(object sender, FileViewEventArgs e)
        {
            // Only items that are selected and have a FileSize of zero or more copy their display
            // name into FileName.
            if (_viewModel != null && e != null && e.Item.Selected && e.Item.FileSize >= 0)
            {
                _viewModel.FileName = e.Item.DisplayName;
            }
        }
    }
}
