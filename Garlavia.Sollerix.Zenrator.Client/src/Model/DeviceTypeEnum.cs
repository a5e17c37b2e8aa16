/*
 * Device kinds, numbered 0 to 3 by declaration order, with Unknown last.
 */
namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public enum DeviceTypeEnum
    {
        Sonde,
        ComModule,
        Surveyor,
        Unknown
    }
}
