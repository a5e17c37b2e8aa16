/*
 * Screen layouts, plus table setup commands ClearTable, AddRow and EndTable, each numbered from 0.
 */
namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.ComModule
{
    public enum RenderScreenType
    {
        Default,
        Table
    }

    public enum SetupCommandType
    {
        ClearTable,
        AddRow,
        EndTable
    }
}
