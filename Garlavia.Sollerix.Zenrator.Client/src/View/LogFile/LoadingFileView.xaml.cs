/*
 * Code-behind for a user control that has no logic of its own beyond loading its XAML markup in
 * the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.View.LogFile
{
    /// <summary>
    /// Interaction logic for LoadingFileView.xaml
    /// </summary>
    public partial class LoadingFileView : UserControl
    {
        public LoadingFileView()
        {
            InitializeComponent();
        }
    }
}
