/*
 * Code-behind that only loads the XAML layout of the downloading-updates view.
 */
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.Updates
{
    public partial class DownloadingUpdatesView : UserControl
    {
        public DownloadingUpdatesView()
        {
            InitializeComponent();
        }
    }
}
