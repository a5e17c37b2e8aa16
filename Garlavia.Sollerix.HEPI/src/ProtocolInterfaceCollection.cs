using System.Collections.Generic;
using MadWizard.WinUSBNet;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// The USB interfaces of an open device (with their In and Out pipes and the device itself).
    /// </summary>
    public class ProtocolInterfaceCollection
    {
        private readonly List<USBInterface> _interfaces;

        public ProtocolInterfaceCollection(IEnumerable<USBInterface> interfaces)
        {
            _interfaces = new List<USBInterface>(interfaces);
        }

        public USBInterface this[int index]
        {
            get { return _interfaces[index]; }
        }
    }
}
