using System.Windows;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.Events;
using Garlavia.Sollerix.Zenrator.Client.Services;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde.UpdateFirmware;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
	/// <summary>
	/// Interaction logic for FirmwareUpdateViewBase.xaml
	/// </summary>
	public partial class FirmwareUpdateViewBase : UserControl
	{		
		#region Constructor
		/// <summary>
		/// Hosts the current step's screen in MainContentArea; swapping steps happens outside this
		/// constructor.
		/// </summary>
		public FirmwareUpdateViewBase()
		{
			InitializeComponent();
		}
		#endregion
	}
}
