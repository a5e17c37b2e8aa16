// Stand-in for MadWizard.WinUSBNet's USBDevice: lists and opens the devices registered with
// DeviceSides; an open device has one interface with an In and an Out pipe.
using System;
using System.Linq;

namespace MadWizard.WinUSBNet
{
    public class USBDevice : IDisposable
    {
        private readonly string _devicePath;
        private bool _disposed;

        public USBDevice(USBDeviceInfo deviceInfo)
        {
            _devicePath = deviceInfo.DevicePath;
            Initialize();
        }

        public static USBDeviceInfo[] GetDevices(Guid guid)
        {
            return DeviceSides.PathsOf(guid).Select(path => new USBDeviceInfo(path)).ToArray();
        }

        public USBInterfaceCollection Interfaces { get; private set; }

        /// <summary>(Re)opens the device; throws USBException when it is not attached.</summary>
        public void Initialize()
        {
            if (DeviceSides.Find(_devicePath) == null)
            {
                throw new USBException("Failed to open device " + _devicePath + ": not attached.");
            }
            _disposed = false;
            Interfaces = new USBInterfaceCollection(new USBInterface(this));
        }

        public void Dispose()
        {
            _disposed = true;
        }

        /// <summary>The device side of this device, or USBException when it is closed or unplugged.</summary>
        internal Func<byte[], byte[]> DeviceSide()
        {
            Func<byte[], byte[]> side = _disposed ? null : DeviceSides.Find(_devicePath);
            if (side == null)
            {
                throw new USBException("Device " + _devicePath + " is closed or not attached.");
            }
            return side;
        }
    }
}
