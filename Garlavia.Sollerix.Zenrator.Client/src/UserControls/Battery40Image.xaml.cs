using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// Status icon shown through a ContentControl (Images/Battery40.png).
    /// </summary>
    public partial class Battery40Image : UserControl
    {
        public Battery40Image()
        {
            InitializeComponent();
        }
    }
}
