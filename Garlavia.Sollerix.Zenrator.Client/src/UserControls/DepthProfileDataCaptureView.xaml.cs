using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// The captured depth-profile readings below the live depth-profile table and graph.
    /// </summary>
    public partial class DepthProfileDataCaptureView : UserControl
    {
        public DepthProfileDataCaptureView()
        {
            InitializeComponent();
        }
    }
}
