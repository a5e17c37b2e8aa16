/*
 * Two event kinds: Calibration is 0 and Check is 1 by default numbering.
 */
namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public enum EventTypeEnum
    {
        Calibration,
        Check
    }
}
