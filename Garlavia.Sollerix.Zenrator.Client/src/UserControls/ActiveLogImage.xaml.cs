using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// Status icon shown through a ContentControl (Images/ActiveLog.png).
    /// </summary>
    public partial class ActiveLogImage : UserControl
    {
        public ActiveLogImage()
        {
            InitializeComponent();
        }
    }
}
