using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// The log details block (file name, user, office, location) of the depth-profile settings.
    /// </summary>
    public partial class LogDetailsView : UserControl
    {
        public LogDetailsView()
        {
            InitializeComponent();
        }
    }
}
