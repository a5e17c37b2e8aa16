/*
 * Code-behind for the factory reset settings control; it only builds the XAML content, with no
 * logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for SettingsFactoryResetView.xaml
    /// </summary>
    public partial class SettingsFactoryResetView : UserControl
    {
        public SettingsFactoryResetView()
        {
            InitializeComponent();
        }
    }
}
