/*
 * Event arguments carrying one settable flag, UsesStabilityCheck, to handlers.
 */
using System;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class StabilityArgs : EventArgs
    {
        public bool UsesStabilityCheck { get; set; }
    }

}
