/*
 * Code-behind with no handlers; the constructor only builds the security settings content from
 * XAML.
 */
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class SettingsSecurityView : UserControl
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        public SettingsSecurityView()
        {
            InitializeComponent();
        }
    }
}
