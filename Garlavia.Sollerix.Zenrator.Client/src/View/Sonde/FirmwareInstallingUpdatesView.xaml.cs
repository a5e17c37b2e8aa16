/*
 * Code-behind for a WPF user control that adds no logic of its own; everything it shows comes from
 * its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using MessageBox = System.Windows.MessageBox;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
	/// <summary>
	/// Interaction logic for FirmwareInstallingUpdatesView.xaml
	/// </summary>
	public partial class FirmwareInstallingUpdatesView : UserControl
	{

#region Constructor

		public FirmwareInstallingUpdatesView()
		{
			// Builds the content declared in the XAML.
			InitializeComponent();
		}

#endregion
	}
}
