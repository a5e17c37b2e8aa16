/*
 * Code-behind for a plain WPF user control; the constructor only loads the paired XAML, adding no
 * members or handlers.
 */
using System.Windows;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.View.Common;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
	/// <summary>
	/// Interaction logic for FirmwareUpdateViewBase.xaml
	/// </summary>
	public partial class FirmwareUpdateViewBase : UserControl
	{		
		#region Constructor
		public FirmwareUpdateViewBase()
		{
			// Builds the markup's elements.
			InitializeComponent();
		}
		#endregion
	}
}
