/*
 * Code-behind for a WPF user control whose constructor only loads its XAML; all displayed content
 * comes from the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Garlavia.Sollerix.Zenrator.Client.Service;
using UIStrings = Garlavia.Sollerix.Zenrator.Client.ConfigFile.UIStrings;

namespace Garlavia.Sollerix.Zenrator.Client.View.Startup
{
	/// <summary>
	/// Interaction logic for ConnectingToDeviceView.xaml
	/// </summary>
	public partial class ConnectingToDeviceView : UserControl
	{
		public ConnectingToDeviceView()
		{
			
			// Loads the markup.
			InitializeComponent();
		}
	}
}
