using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// The alerts of the selected sensor on the sensors page.
    /// </summary>
    public partial class SensorAlertInfoView : UserControl
    {
        public SensorAlertInfoView()
        {
            InitializeComponent();
        }
    }
}
