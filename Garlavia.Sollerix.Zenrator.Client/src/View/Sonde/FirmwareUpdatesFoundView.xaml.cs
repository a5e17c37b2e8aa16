/*
 * Code-behind for a WPF user control that holds no state and handles no events in code; its whole
 * visual tree is declared in the matching XAML file.
 */
using System.Windows;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using MessageBox = System.Windows.MessageBox;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
	/// <summary>
	/// Interaction logic for FirmwareUpdatesFoundView.xaml
	/// </summary>
	public partial class FirmwareUpdatesFoundView : UserControl
	{

#region Constructor

		public FirmwareUpdatesFoundView()
		{
			InitializeComponent();
		}

#endregion
	}
}
