namespace Garlavia.Sollerix.Zenrator.Client.Service.FrameworkDialogs
{
    /// <summary>
    /// The settings common to the file dialogs that the dialog service shows.
    /// </summary>
    public interface IFileDialog
    {
        string Title { get; set; }
        string Filter { get; set; }
        string InitialDirectory { get; set; }
        string FileName { get; set; }
        string[] FileNames { get; set; }
    }
}
