using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// Status icon shown through a ContentControl (Images/LinePowerOnly.png).
    /// </summary>
    public partial class LinePowerOnlyImage : UserControl
    {
        public LinePowerOnlyImage()
        {
            InitializeComponent();
        }
    }
}
