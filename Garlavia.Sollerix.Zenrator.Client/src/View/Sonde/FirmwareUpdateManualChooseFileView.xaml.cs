/*
 * Code-behind for a WPF user control with no event handlers or state; its layout and behavior live
 * in the paired XAML file.
 */
using System.Windows;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using UIStrings = Garlavia.Sollerix.Zenrator.Client.ConfigFile.UIStrings;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde {
	/// <summary>
	/// Interaction logic for FirmwareUpdateManualChooseFileView.xaml
	/// </summary>
	public partial class FirmwareUpdateManualChooseFileView : UserControl {

		#region Constructor
		public FirmwareUpdateManualChooseFileView() {
			// Loads the markup into this instance.
			InitializeComponent();
		}
		#endregion
	}
}
