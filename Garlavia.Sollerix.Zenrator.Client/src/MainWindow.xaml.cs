/*
 * Hosts the main window. A close is cancelled when the view model's CanExit declines. Once the
 * window has a handle, a message hook watches Windows device-change notices and refreshes the
 * start screen when the attached devices differ from the last known list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Startup;

namespace Garlavia.Sollerix.Zenrator.Client
{
    public partial class MainWindow : Window
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVNODES_CHANGED = 0x0007;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            MainWindowViewModel vm = DataContext as MainWindowViewModel;
            if (vm != null && !vm.CanExit())
                e.Cancel = true;
        }

        /// <summary>
        /// The window's HWND exists only from this point on, so the hook is added here rather than
        /// in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        /// <summary>
        /// Windows tells of USB devices coming and going; the start screen, which handles changes
        /// to the device list, lists them anew when the attached ports changed.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            MainWindowViewModel vm = DataContext as MainWindowViewModel;
            if (msg == WM_DEVICECHANGE && wParam.ToInt32() == DBT_DEVNODES_CHANGED && vm != null
                && vm.Workspace is StartupViewModel && GlobalSettings.Instance.HandleDeviceListChange)
            {
                HEPICom hepiCom = GlobalSettings.Instance.HepiCom;
                // The earlier list is copied before GetAttachedDevices is read. SequenceEqual
                // compares element by element in order, so a different count or a different order
                // also triggers a refresh.
                List<CommunicationModule> before = new List<CommunicationModule>(hepiCom.AllAttachedDevices);
                if (!before.SequenceEqual(hepiCom.GetAttachedDevices))
                    vm.RefreshStartScreen();
            }
            // handled stays false, so WPF still processes every message as usual.
            return IntPtr.Zero;
        }
    }
}
