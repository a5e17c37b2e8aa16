/*
 * Event arguments that carry only a settable list of parameter view models.
 */
namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    using System;
    using System.Collections.Generic;
    using Common;
    public class CapturedDataOrderChangeArgs : EventArgs
    {
        /// <summary>
        /// Stays null until a caller assigns it, because the constructor does not set it.
        /// </summary>
        public List<ParameterViewModel> Parameters { get; set; }

        public CapturedDataOrderChangeArgs()
        {
        }
    }
}
