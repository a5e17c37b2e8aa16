/*
 * Lets view models ask for modal windows, message boxes, and file and folder pickers without
 * naming a view. Every show method takes the owner as a plain object. Register and Unregister take
 * WPF FrameworkElement views.
 */
using System.Windows;
using System.Windows.Forms;
using Garlavia.Sollerix.Zenrator.Client.Service.FrameworkDialogs.FolderBrowse;
using Garlavia.Sollerix.Zenrator.Client.Service.FrameworkDialogs.OpenFile;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;

namespace Garlavia.Sollerix.Zenrator.Client.Service
{
    /// <summary>
    /// Represents a generic interface for a service that displays framework specific dialog boxes.
    /// </summary>
    ///
    public interface IDialogService
    {
        /// <summary>
        /// T must be a WPF Window, and the nullable bool result matches the type returned by
        /// Window.ShowDialog.
        /// </summary>
        System.Nullable<bool> ShowDialog<T>(object ownerViewModel, DialogViewModelBase viewModel) where T : Window;

        MessageBoxResult ShowMessageBox(object ownerViewModel, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);

        /// <summary>
        /// Returns a Windows Forms DialogResult, unlike ShowMessageBox, which returns a WPF
        /// MessageBoxResult.
        /// </summary>
        DialogResult ShowOpenFileDialog(object ownerViewModel, IOpenFileDialog openFileDialog);

        DialogResult ShowFolderBrowserDialog(object ownerViewModel, IFolderBrowserDialog folderBrowserDialog);

        void Register(System.Windows.FrameworkElement view);

        void Unregister(System.Windows.FrameworkElement view);
    }
}
