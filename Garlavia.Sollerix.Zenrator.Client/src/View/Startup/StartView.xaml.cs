/*
 * Start screen that opens log files or connects to a device through the StartupViewModel held in
 * DataContext. Browse shows a file dialog starting at the remembered OpenLogFilePath folder, opens
 * the chosen file and stores its folder. List handlers attached on first load reopen a recent log
 * or connect.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Service;
using MessageBox = System.Windows.MessageBox;

namespace Garlavia.Sollerix.Zenrator.Client.View.Startup {
	/// <summary>
	/// Interaction logic for StartView.xaml
	/// </summary>
	public partial class StartView : UserControl {

		#region Constructor

		public StartView() {
			InitializeComponent();
		}
		#endregion

		#region Members

		/// <summary>
		/// Set on the first Loaded event so the list handlers are attached only once, since Loaded
		/// can fire again when the control re-enters the visual tree.
		/// </summary>
		private bool _isLoaded;

		#endregion

		private void btnBrowse_Click(Object sender, RoutedEventArgs e) {
			ShowDialog();
		}

		private void ShowDialog() {
			System.Windows.Forms.OpenFileDialog openLogFileDg = new System.Windows.Forms.OpenFileDialog();
			openLogFileDg.Filter = Code.Utility.HLF_FILTER_STRING;

			var settingDM = new ViewModel.Common.OpenOrSaveFileViewModel(ConfigFile.UIStrings.FileOpen_Open, ConfigFile.UIStrings.FileOpen_Open, true);

			if (settingDM.SettingExists("OpenLogFilePath")) {
				String lastLogFilePath = settingDM.GetSettingFromDB("OpenLogFilePath");

				// A remembered folder that no longer exists is skipped, and the dialog opens at
				// its default location.
				if (System.IO.Directory.Exists(lastLogFilePath)) {
					openLogFileDg.InitialDirectory = lastLogFilePath;
				}
			}

			System.Windows.Forms.DialogResult result = openLogFileDg.ShowDialog();
			if (result == System.Windows.Forms.DialogResult.OK) {
				String selectedLogPath = openLogFileDg.FileName;
				String logFileDir = System.IO.Path.GetDirectoryName(selectedLogPath);

				((ViewModel.Startup.StartupViewModel)this.DataContext).OpenLogFile(selectedLogPath);

				// Only the folder is stored: picking C:\Logs\session.log saves C:\Logs. Because
				// this runs after OpenLogFile, a throw there leaves the old folder stored.
				settingDM.SaveSettingToDB("OpenLogFilePath", logFileDir);
			}
		}

		protected void HandleDownClick(Object sender, MouseButtonEventArgs e) {
			ListView tmpItem = sender as ListView;
			if (tmpItem != null) {
				var vm = tmpItem.SelectedItem as DataAccess.OpenedLogFileViewModel;
				if (vm != null) {
					((ViewModel.Startup.StartupViewModel) this.DataContext).OpenLogFile(vm.LogPath);
				}
			}
		}

		/// <summary>
		/// Connects only while CanConnect is true. The clicked row is not read here.
		/// </summary>
		protected void HandleDoubleClick(Object sender, MouseButtonEventArgs e) {
			ListView tmpItem = sender as ListView;
			if (tmpItem != null) {
				// A direct cast, so any other DataContext type throws InvalidCastException.
				ViewModel.Startup.StartupViewModel theViewModel = (ViewModel.Startup.StartupViewModel)this.DataContext;
				if (theViewModel.CanConnect) {
					theViewModel.ConnectToDevice();
				}
			}
		}

		private void UserControl_Loaded(Object sender, RoutedEventArgs e) {
			if (!_isLoaded) {
				_isLoaded = true;

				// Passing true for handledEventsToo lets these run even after the list items have
				// already marked the mouse event handled.
				this.lstLogs.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(HandleDownClick), true);
				this.lvDeviceList.AddHandler(Control.MouseDoubleClickEvent, new MouseButtonEventHandler(HandleDoubleClick), true); 
			}
		}
	}
}
