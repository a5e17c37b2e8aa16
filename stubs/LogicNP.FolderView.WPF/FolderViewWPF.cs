// Stand-in for LogicNP FolderView for WPF (LogicNP.FolderViewControl.FolderViewWPF; not served): a plain
// WPF tree of the real folders of this machine's local drives, with the members and events the client
// calls. SelectNode with a path that is not an existing local folder (such as the encoded strings the
// client passes) opens nothing and selects nothing.
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using LogicNP.FileViewControl;

namespace LogicNP.FolderViewControl
{
    public enum SpecialFolders { CSIDL_PERSONAL, CSIDL_MYMUSIC, CSIDL_MYPICTURES, CSIDL_MYVIDEO }

    /// <summary>An item identifier; here it holds a file-system path (absolute, or relative to its parent).</summary>
    public class PIDL
    {
        public PIDL(string path) { Path = path; }
        public string Path { get; private set; }
    }

    public class FolderViewNode
    {
        internal FolderViewNode(string path, FolderViewNode parent, TreeViewItem item)
        {
            Path = path;
            Parent = parent;
            Item = item;
        }
        internal TreeViewItem Item { get; private set; }
        public string Path { get; private set; }
        public FolderViewNode Parent { get; private set; }
        public PIDL Pidl { get { return new PIDL(Path); } }
        public PIDL PIDLRelative { get { return new PIDL(Parent == null ? Path : System.IO.Path.GetFileName(Path.TrimEnd('\\', '/'))); } }
        public bool IsSpecialFolder(SpecialFolders folder) { return LocalFolders.IsSpecial(Path, folder.ToString()); }
    }

    public class FolderViewUtilities
    {
        public PIDL PIDLConcat(PIDL parent, PIDL relative) { return new PIDL(System.IO.Path.Combine(parent.Path, relative.Path)); }
        /// <summary>The path of an existing local folder, or null (a folder that cannot be selected).</summary>
        public string PathFromPIDL(PIDL pidl) { return pidl != null && LocalFolders.Exists(pidl.Path) ? pidl.Path : null; }
    }

    public class FolderViewEventArgs : EventArgs
    {
        public FolderViewEventArgs(FolderViewNode node) { Node = node; }
        public FolderViewNode Node { get; private set; }
    }
    public delegate void FolderViewEventHandler(object sender, FolderViewEventArgs e);

    public class FolderViewWPF : ContentControl
    {
        private readonly TreeView _tree = new TreeView();
        private FileViewWPF _fileView;

        public FolderViewWPF()
        {
            Content = _tree;
            foreach (var drive in DriveInfo.GetDrives().Where(d => d.IsReady))
                _tree.Items.Add(CreateItem(drive.Name, null));
            _tree.SelectedItemChanged += (s, e) =>
            {
                var item = _tree.SelectedItem as TreeViewItem;
                SelectedNode = item == null ? null : (FolderViewNode)item.Tag;
                if (SelectedNode == null) return;
                if (_fileView != null) _fileView.CurrentFolder = SelectedNode.Path;
                AfterSelect?.Invoke(this, new FolderViewEventArgs(SelectedNode));
            };
        }

        public FolderViewNode SelectedNode { get; private set; }
        public FolderViewUtilities Utilities { get; } = new FolderViewUtilities();
        /// <summary>The stand-in lists drives and their folders only, so there are no special entries to hide.</summary>
        public bool ShowSpecialFolders { get; set; }

        /// <summary>The linked file list: it shows the selected folder, and a folder opened in it is selected here.</summary>
        public FileViewWPF FileView
        {
            get { return _fileView; }
            set
            {
                if (_fileView != null) _fileView.FolderOpened -= FileView_FolderOpened;
                _fileView = value;
                if (_fileView != null)
                {
                    _fileView.FolderOpened += FileView_FolderOpened;
                    if (SelectedNode != null) _fileView.CurrentFolder = SelectedNode.Path;
                }
            }
        }

        public event FolderViewEventHandler AfterSelect;

        public bool SelectNode(string path, bool expand) { return SelectNode(path, expand, false); }

        /// <summary>Selects the node of an existing local folder, expanding the tree down to it; returns false
        /// (and selects nothing) for any other path.</summary>
        public bool SelectNode(string path, bool expand, bool unused)
        {
            if (!LocalFolders.Exists(path)) return false;
            string full = Path.GetFullPath(path);
            ItemsControl level = _tree;
            TreeViewItem found = null;
            while (true)
            {
                TreeViewItem next = level.Items.OfType<TreeViewItem>().FirstOrDefault(i => IsSameOrAncestor(((FolderViewNode)i.Tag).Path, full));
                if (next == null) break;
                found = next;
                if (IsSame(((FolderViewNode)next.Tag).Path, full)) break;
                Fill(next);
                next.IsExpanded = true;
                level = next;
            }
            if (found == null || !IsSame(((FolderViewNode)found.Tag).Path, full)) return false;
            if (expand) { Fill(found); found.IsExpanded = true; }
            found.IsSelected = true;
            found.BringIntoView();
            return true;
        }

        private void FileView_FolderOpened(object sender, FileViewEventArgs e)
        {
            SelectNode(Path.Combine(e.Item.Path, e.Item.DisplayName), false, false);
        }

        private TreeViewItem CreateItem(string path, FolderViewNode parent)
        {
            var item = new TreeViewItem { Header = parent == null ? path : Path.GetFileName(path) };
            item.Tag = new FolderViewNode(path, parent, item);
            item.Items.Add(new TreeViewItem()); // placeholder until expanded
            item.Expanded += (s, e) => Fill(item);
            return item;
        }

        private void Fill(TreeViewItem item)
        {
            if (item.Items.Count == 1 && ((TreeViewItem)item.Items[0]).Tag == null)
            {
                item.Items.Clear();
                var node = (FolderViewNode)item.Tag;
                try
                {
                    foreach (var d in new DirectoryInfo(node.Path).GetDirectories().OrderBy(d => d.Name))
                        item.Items.Add(CreateItem(d.FullName, node));
                }
                catch (UnauthorizedAccessException) { }
                catch (IOException) { }
            }
        }

        private static string Trim(string p) { return p.Length > 1 ? p.TrimEnd('\\', '/') : p; }
        private static bool IsSame(string a, string b) { return string.Equals(Trim(a), Trim(b), StringComparison.OrdinalIgnoreCase); }
        private static bool IsSameOrAncestor(string ancestor, string path)
        {
            string a = Trim(ancestor), p = Trim(path);
            if (IsSame(a, p)) return true;
            if (!a.EndsWith("\\") && !a.EndsWith("/")) a += Path.DirectorySeparatorChar;
            return p.StartsWith(a, StringComparison.OrdinalIgnoreCase);
        }
    }
}
