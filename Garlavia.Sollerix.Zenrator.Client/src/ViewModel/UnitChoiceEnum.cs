/*
 * Choice between showing a unit of measure or a percent, values 0 and 1.
 */
namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    public enum UnitChoiceEnum
    {
        UnitOfMeasure,
        Percent
    }
}
