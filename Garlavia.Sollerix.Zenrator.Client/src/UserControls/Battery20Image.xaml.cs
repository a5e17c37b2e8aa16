using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// Status icon shown through a ContentControl (Images/Battery20.png).
    /// </summary>
    public partial class Battery20Image : UserControl
    {
        public Battery20Image()
        {
            InitializeComponent();
        }
    }
}
