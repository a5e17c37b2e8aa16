/*
 * Calibration states, Overview through ExternalDependency, numbered 0 to 7 in declaration order.
 */
namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public enum CalibratingState
    {
        Overview,
        Standard,
        Stabilizing,
        Stable,
        Saved,
        Finished,
        Failed,
        ExternalDependency
    }
}
