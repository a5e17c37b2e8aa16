/*
 * Opens WPF windows, message boxes and Windows Forms file and folder dialogs on behalf of view
 * models, choosing an owner window for each. FindOwnerWindow resolves the owner from the views
 * registered through Register and falls back to the open application windows; it returns the owner
 * only when it is loaded. OwnerHandle wraps that window's handle for the Windows Forms dialogs.
 * The file and folder dialogs copy the caller's settings in and the chosen paths back out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using Garlavia.Sollerix.Zenrator.Client.Service.FrameworkDialogs.FolderBrowse;
using Garlavia.Sollerix.Zenrator.Client.Service.FrameworkDialogs.OpenFile;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;

namespace Garlavia.Sollerix.Zenrator.Client.Service
{
    /// <summary>
    /// Shows dialogs for view models. The owner of a dialog is the window of the registered view
    /// whose DataContext is the owner view model, else the open window that shows the owner view
    /// model, else the active window, else the application's main window. A dialog
    /// view model's OkCommand is set to close its window with the result true, when CanOk allows.
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// A set, so registering a view twice keeps one entry, and a single Unregister removes it.
        /// </summary>
        private readonly HashSet<FrameworkElement> _views = new HashSet<FrameworkElement>();

        public void Register(FrameworkElement view)
        {
            if (view == null)
                throw new ArgumentNullException("view");
            _views.Add(view);
        }

        public void Unregister(FrameworkElement view)
        {
            _views.Remove(view);
        }

        public bool? ShowDialog<T>(object ownerViewModel, DialogViewModelBase viewModel) where T : Window
        {
            // T needs a public parameterless constructor, and a new window is created for each
            // call.
            T dialog = Activator.CreateInstance<T>();
            Window owner = FindOwnerWindow(ownerViewModel);
            // Guards against making the dialog its own owner.
            if (owner != null && owner != dialog)
                dialog.Owner = owner;
            dialog.DataContext = viewModel;
            // The command closes the dialog by setting DialogResult to true, which ShowDialog then
            // returns. CanOk decides whether the command can run, and its CanExecuteChanged
            // follows CommandManager.RequerySuggested.
            viewModel.OkCommand = new DialogCommand(o => dialog.DialogResult = true, viewModel.CanOk);
            return dialog.ShowDialog();
        }

        public MessageBoxResult ShowMessageBox(object ownerViewModel, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Window owner = FindOwnerWindow(ownerViewModel);
            if (owner == null)
                return System.Windows.MessageBox.Show(messageBoxText, caption, button, icon);
            return System.Windows.MessageBox.Show(owner, messageBoxText, caption, button, icon);
        }

        public DialogResult ShowOpenFileDialog(object ownerViewModel, IOpenFileDialog openFileDialog)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = openFileDialog.Title;
                dialog.Filter = openFileDialog.Filter;
                dialog.InitialDirectory = openFileDialog.InitialDirectory;
                dialog.FileName = openFileDialog.FileName;
                dialog.Multiselect = openFileDialog.Multiselect;
                DialogResult result = dialog.ShowDialog(OwnerHandle(ownerViewModel));
                // Copied back whatever the result, including on Cancel.
                openFileDialog.FileName = dialog.FileName;
                openFileDialog.FileNames = dialog.FileNames;
                return result;
            }
        }

        public DialogResult ShowFolderBrowserDialog(object ownerViewModel, IFolderBrowserDialog folderBrowserDialog)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = folderBrowserDialog.Description;
                dialog.SelectedPath = folderBrowserDialog.SelectedPath;
                dialog.ShowNewFolderButton = folderBrowserDialog.ShowNewFolderButton;
                DialogResult result = dialog.ShowDialog(OwnerHandle(ownerViewModel));
                folderBrowserDialog.SelectedPath = dialog.SelectedPath;
                return result;
            }
        }

        private Window FindOwnerWindow(object ownerViewModel)
        {
            // DataContext is compared by reference, since both sides are typed object.
            FrameworkElement view = _views.FirstOrDefault(v => v.DataContext == ownerViewModel);
            // A registered view that is itself a Window is used as it is; any other view gives the
            // window that contains it.
            Window owner = view == null ? null : (view as Window ?? Window.GetWindow(view));
            if (owner == null && System.Windows.Application.Current != null)
            {
                // An open dialog shows its view model as its DataContext; else the active window.
                IEnumerable<Window> windows = System.Windows.Application.Current.Windows.OfType<Window>();
                // With no registered match, a loaded window whose DataContext is the owner view
                // model wins, for example an open dialog asking for a message box. Failing that,
                // the first active window is used, and then MainWindow.
                owner = windows.FirstOrDefault(w => w.DataContext == ownerViewModel && w.IsLoaded)
                    ?? windows.FirstOrDefault(w => w.IsActive)
                    ?? System.Windows.Application.Current.MainWindow;
            }
            // A window that is not loaded is not returned, so the dialog then opens without an
            // owner.
            return owner != null && owner.IsLoaded ? owner : null;
        }

        private System.Windows.Forms.IWin32Window OwnerHandle(object ownerViewModel)
        {
            Window owner = FindOwnerWindow(ownerViewModel);
            // Windows Forms dialogs take their owner as an IWin32Window, so the WPF window's
            // handle is wrapped in one.
            return owner == null ? null : new Win32Owner(new WindowInteropHelper(owner).Handle);
        }

        private class Win32Owner : System.Windows.Forms.IWin32Window
        {
            public Win32Owner(IntPtr handle) { Handle = handle; }
            public IntPtr Handle { get; private set; }
        }

        /// <summary>The command that closes a dialog.</summary>
        private class DialogCommand : ICommand
        {
            private readonly Action<object> _execute;
            private readonly Predicate<object> _canExecute;

            public DialogCommand(Action<object> execute, Predicate<object> canExecute)
            {
                _execute = execute;
                _canExecute = canExecute;
            }

            public event EventHandler CanExecuteChanged
            {
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            public bool CanExecute(object parameter) { return _canExecute(parameter); }

            public void Execute(object parameter)
            {
                // Execute checks CanExecute again, so invoking the command directly while CanOk is
                // false does nothing.
                if (CanExecute(parameter))
                    _execute(parameter);
            }
        }
    }
}
