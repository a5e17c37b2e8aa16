using MadWizard.WinUSBNet;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Names the USB device a CommunicationModule talks to. PathName is the device path, the key the
    /// client keeps each device's data under.
    /// </summary>
    public class ProtocolDescriptor
    {
        public ProtocolDescriptor(USBDeviceInfo info)
        {
            this.PathName = (info != null) ? info.DevicePath : string.Empty;
        }

        public string PathName { get; private set; }
    }
}
