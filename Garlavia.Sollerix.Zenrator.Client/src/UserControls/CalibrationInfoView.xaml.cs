using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// The calibration information of the selected sensor on the sensors page.
    /// </summary>
    public partial class CalibrationInfoView : UserControl
    {
        public CalibrationInfoView()
        {
            InitializeComponent();
        }
    }
}
