// Stand-in for LogicNP ShComboBox for WPF (LogicNP.ShComboBoxControl.ShComboBoxWPF; not served): a plain
// editable WPF combo box of folder paths, linked to a FolderViewWPF with the members the client calls.
// SetPath with a path that is not an existing local folder (such as the encoded strings the client
// passes) opens nothing and changes nothing.
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using LogicNP.FileViewControl;
using LogicNP.FolderViewControl;

namespace LogicNP.ShComboBoxControl
{
    public class ShComboBoxWPF : ContentControl
    {
        private readonly ComboBox _combo = new ComboBox { IsEditable = true };
        private FolderViewWPF _folderView;

        public ShComboBoxWPF()
        {
            Content = _combo;
            foreach (var drive in DriveInfo.GetDrives().Where(d => d.IsReady)) _combo.Items.Add(drive.Name);
            _combo.SelectionChanged += (s, e) => { if (_combo.SelectedItem is string) Go((string)_combo.SelectedItem); };
            _combo.KeyDown += (s, e) => { if (e.Key == Key.Enter) Go(_combo.Text); };
        }

        /// <summary>The linked folder tree: choosing a path here selects it there, and its selection is shown here.</summary>
        public FolderViewWPF FolderView
        {
            get { return _folderView; }
            set
            {
                if (_folderView != null) _folderView.AfterSelect -= FolderView_AfterSelect;
                _folderView = value;
                if (_folderView != null)
                {
                    _folderView.AfterSelect += FolderView_AfterSelect;
                    if (_folderView.SelectedNode != null) _combo.Text = _folderView.SelectedNode.Path;
                }
            }
        }

        public void SetPath(string path) { Go(path); }

        private void Go(string path)
        {
            if (!LocalFolders.Exists(path)) return;
            _combo.Text = path;
            if (_folderView != null) _folderView.SelectNode(path, true, false);
        }

        private void FolderView_AfterSelect(object sender, FolderViewEventArgs e) { _combo.Text = e.Node.Path; }
    }
}
