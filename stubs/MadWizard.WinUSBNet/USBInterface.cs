// Stand-in for MadWizard.WinUSBNet's USBInterface and USBInterfaceCollection: the interface of an
// open device, with its In pipe, its Out pipe and the device.
using System.Collections;
using System.Collections.Generic;

namespace MadWizard.WinUSBNet
{
    public class USBInterface
    {
        internal USBInterface(USBDevice device)
        {
            Device = device;
            // Both pipes share one reply queue, so a reply queued by a write to either pipe is
            // read, flushed or reset through either; the real library gives each pipe its own
            // endpoint.
            var replies = new Queue<byte[]>();
            InPipe = new USBPipe(device, replies);
            OutPipe = new USBPipe(device, replies);
        }

        public USBDevice Device { get; private set; }
        public USBPipe InPipe { get; private set; }
        public USBPipe OutPipe { get; private set; }
    }

    public class USBInterfaceCollection : IEnumerable<USBInterface>
    {
        private readonly USBInterface[] _interfaces;

        internal USBInterfaceCollection(params USBInterface[] interfaces)
        {
            _interfaces = interfaces;
        }

        public USBInterface this[int index]
        {
            get { return _interfaces[index]; }
        }

        public IEnumerator<USBInterface> GetEnumerator()
        {
            return ((IEnumerable<USBInterface>)_interfaces).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
