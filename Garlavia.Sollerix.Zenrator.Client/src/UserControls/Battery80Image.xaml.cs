using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// Status icon shown through a ContentControl (Images/Battery80.png).
    /// </summary>
    public partial class Battery80Image : UserControl
    {
        public Battery80Image()
        {
            InitializeComponent();
        }
    }
}
