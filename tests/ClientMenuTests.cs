using System.Collections.ObjectModel;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Xunit;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>The stability-check dialog's criteria and the device menu's list, without WPF.</summary>
    public class ClientMenuTests {
        [Fact]
        public void StabilityCheck_StoredOrDefaultCriteriaPerParameter_SavedForBothViews() {
            Client.NewDatabase();
            ushort stored = new ParameterRepository().GetFilteredParametersInConfigFile().First().ID;
            StabilityCheckRepository.SaveStabilityCheck(StabilityCheck.CreateStabilityCheck(stored, 0.5, 3, "", true, false), false);

            var vm = new StabilityCheckViewModel();
            StabilityCheck realtime = vm.RealtimeChecks.Single(c => c.ParameterID == stored);
            StabilityCheck depth = vm.DepthProfileChecks.Single(c => c.ParameterID == stored);
            Assert.Equal(new object[] { 0.5, 3, true }, new object[] { realtime.MaxDelta, realtime.Samples, realtime.Enabled });
            Assert.Equal(new object[] { 5, false }, new object[] { depth.Samples, depth.Enabled });
            Assert.NotNull(depth.ParameterName);

            depth.Enabled = true;
            depth.MaxDelta = 2;
            vm.Save();
            StabilityCheck read = StabilityCheckRepository.GetStabilityCheck(stored, true);
            Assert.Equal(new object[] { 2.0, true }, new object[] { read.MaxDelta, read.Enabled });
            Assert.Equal(vm.RealtimeChecks.Count, vm.DepthProfileChecks.Count);
        }

        [Fact]
        public void DeviceMenu_OpeningListsTheAttachedDevices_OwnDeviceSelected() {
            var attached = new[] { "1", "2" }.Select(sn => new DeviceViewModel(new Device { Name = "S", SerialNumber = sn }, null)).ToList();
            GlobalSettings.Instance.AttachedDevices = new ObservableCollection<DeviceViewModel>(attached);
            var menu = new DeviceButtonMenuViewModel(new DeviceViewModel(new Device { Name = "S", SerialNumber = "2" }, null));
            menu.IsDeviceListButtonChecked = true;
            Assert.Equal(attached, menu.AllDevices);
            Assert.Same(attached[1], menu.CurrentDeviceViewModel);
        }
    }
}
