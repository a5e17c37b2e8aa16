// Part of the MadWizard.WinUSBNet stand-in, not of the real library: where a caller registers the
// device side of a USB device. A registered device is found by USBDevice.GetDevices(its interface GUID);
// every packet written to its Out pipe is handed to the device side, and what that returns is the
// reply the In pipe reads next (null: no reply, the read times out).
using System;
using System.Collections.Generic;
using System.Linq;

namespace MadWizard.WinUSBNet
{
    public static class DeviceSides
    {
        private class Entry
        {
            public Guid InterfaceGuid;
            public Func<byte[], byte[]> DeviceSide;
        }

        private static readonly Dictionary<string, Entry> Devices = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);

        public static void Register(Guid interfaceGuid, string devicePath, Func<byte[], byte[]> deviceSide)
        {
            lock (Devices)
            {
                Devices[devicePath] = new Entry { InterfaceGuid = interfaceGuid, DeviceSide = deviceSide };
            }
        }

        /// <summary>Unplugs the device: it is no longer listed, and its open pipes fail.</summary>
        public static void Unregister(string devicePath)
        {
            lock (Devices)
            {
                Devices.Remove(devicePath);
            }
        }

        internal static string[] PathsOf(Guid interfaceGuid)
        {
            lock (Devices)
            {
                return Devices.Where(d => d.Value.InterfaceGuid == interfaceGuid).Select(d => d.Key).ToArray();
            }
        }

        internal static Func<byte[], byte[]> Find(string devicePath)
        {
            lock (Devices)
            {
                Entry entry;
                return Devices.TryGetValue(devicePath, out entry) ? entry.DeviceSide : null;
            }
        }
    }
}
