/*
 * Code-behind for a WPF user control that only loads its XAML in the constructor, with no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.View.Updates
{
	/// <summary>
	/// Interaction logic for InstallUpdateZip.xaml
	/// </summary>
	public partial class InstallUpdateZip : UserControl
	{
		public InstallUpdateZip()
		{
			InitializeComponent();
		}
	}
}
