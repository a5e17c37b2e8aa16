using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// Status icon shown through a ContentControl (Images/Checkmark.png).
    /// </summary>
    public partial class CheckmarkImage : UserControl
    {
        public CheckmarkImage()
        {
            InitializeComponent();
        }
    }
}
