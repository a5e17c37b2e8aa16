/*
 * Code-behind for a WPF user control whose content is defined wholly in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using UIStrings = Garlavia.Sollerix.Zenrator.Client.ConfigFile.UIStrings;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
	/// <summary>
	/// Interaction logic for FirmwareUpdateFailedView.xaml
	/// </summary>
	public partial class FirmwareUpdateFailedView : UserControl
	{

#region Constructor

		public FirmwareUpdateFailedView()
		{
			// Without this call the control would render empty.
			InitializeComponent();
		}

#endregion
	}
}
