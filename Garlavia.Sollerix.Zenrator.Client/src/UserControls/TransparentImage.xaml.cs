using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// Status icon shown through a ContentControl (Images/Transparent.png).
    /// </summary>
    public partial class TransparentImage : UserControl
    {
        public TransparentImage()
        {
            InitializeComponent();
        }
    }
}
