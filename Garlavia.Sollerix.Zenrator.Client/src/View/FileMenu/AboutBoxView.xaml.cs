namespace Garlavia.Sollerix.Zenrator.Client.View.FileMenu
{
    /// <summary>
    /// Interaction logic for AboutBoxView.xaml
    /// </summary>
    public partial class AboutBoxView
    {
        /// <summary>
        /// Only builds the controls declared in the XAML; this screen sets no initial keyboard
        /// focus.
        /// </summary>
        public AboutBoxView()
        {
            InitializeComponent();
        }
    }
}
