using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// Status icon shown through a ContentControl (Images/CompletedLog.png).
    /// </summary>
    public partial class CompletedLogImage : UserControl
    {
        public CompletedLogImage()
        {
            InitializeComponent();
        }
    }
}
