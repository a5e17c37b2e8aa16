namespace Garlavia.Sollerix.Zenrator.Client.Service.FrameworkDialogs.FolderBrowse
{
    /// <summary>
    /// Represents a generic interface for a folder browser dialog.
    /// </summary>
    public interface IFolderBrowserDialog
    {
      /// <summary>
      /// Text shown in the dialog to tell the user what folder to pick.
      /// </summary>
      string Description
      {
        get;
        set;
      }

      /// <summary>
      /// Holds the chosen folder after the dialog closes; setting it first sets the starting
      /// folder.
      /// </summary>
      string SelectedPath
      {
        get;
        set;
      }

      bool ShowNewFolderButton
      {
        get;
        set;
      }
    }
}
