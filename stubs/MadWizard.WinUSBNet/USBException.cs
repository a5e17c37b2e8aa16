// Stand-in for MadWizard.WinUSBNet's USBException: what a failed USB operation throws
// (a device that cannot be opened, a pipe of a closed device, a read that times out).
using System;

namespace MadWizard.WinUSBNet
{
    public class USBException : Exception
    {
        public USBException(string message) : base(message) { }
    }
}
