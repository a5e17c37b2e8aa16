/*
 * Code-behind for a user control whose content comes only from its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class CalibrationViewBase : UserControl
    {
        public CalibrationViewBase()
        {
            InitializeComponent();
        }
    }
}
