using System;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// Carries the calibration step (1-based) that was clicked or moved to.
    /// </summary>
    public class StepClickedEventArg : EventArgs
    {
        public StepClickedEventArg(byte step)
        {
            Step = step;
        }

        public byte Step { get; private set; }
    }
}
