/*
 * Time window choices for a view, numbered implicitly from All at 0 to Custom at 14, so inserting
 * a member shifts later values.
 */
namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    /// <summary>
    /// view time ranges
    /// </summary>
    public enum EViewRange : int
    {
        All,
        OneMin,
        TenMin,
        ThirtyMin,
        OneHr,
        SixHr,
        TwelveHr,
        OneDay,
        TenDays,
        OneMonth,
        ThreeMonths,
        SixMonths,
        OneYear,
        SpecificRange,
        Custom
    }
}
