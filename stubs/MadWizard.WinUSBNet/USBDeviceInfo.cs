// Stand-in for MadWizard.WinUSBNet's USBDeviceInfo: one device found by USBDevice.GetDevices.
namespace MadWizard.WinUSBNet
{
    public class USBDeviceInfo
    {
        internal USBDeviceInfo(string devicePath)
        {
            DevicePath = devicePath;
        }

        public string DevicePath { get; private set; }
    }
}
