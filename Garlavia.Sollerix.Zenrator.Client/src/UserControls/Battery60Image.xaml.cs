using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// Status icon shown through a ContentControl (Images/Battery60.png).
    /// </summary>
    public partial class Battery60Image : UserControl
    {
        public Battery60Image()
        {
            InitializeComponent();
        }
    }
}
