namespace Garlavia.Sollerix.Zenrator.Client.Service.FrameworkDialogs.OpenFile
{
    /// <summary>
    /// Represents an interface that exposes the common document function for opening items.
    /// </summary>
    ///
    public interface IOpenFileDialog : IFileDialog
    {
        /// <summary>
        /// Gets or sets a value indicating whether the file dialog box allows multiple files to be selected.
        /// </summary>
        bool Multiselect
        {
            get;
            set;
        } 
    }
}
