using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// Status icon shown through a ContentControl (Images/Warning.png).
    /// </summary>
    public partial class WarningImage : UserControl
    {
        public WarningImage()
        {
            InitializeComponent();
        }
    }
}
