/*
 * Event arguments carrying one settable Manual flag for capture events.
 */
using System;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class DataCaptureEventArgs : EventArgs
    {
        public bool Manual { get; set; }
    }

}
