namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for CheckCalCompletedView.xaml
    /// </summary>
    public partial class CheckCalCompletedView
    {
        /// <summary>
        /// Calibration-check results screen; the code-behind only loads the layout declared in
        /// XAML.
        /// </summary>
        public CheckCalCompletedView()
        {
            InitializeComponent();
        }
    }
}
