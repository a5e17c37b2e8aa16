using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// Status icon shown through a ContentControl (Images/Error.png).
    /// </summary>
    public partial class ErrorImage : UserControl
    {
        public ErrorImage()
        {
            InitializeComponent();
        }
    }
}
