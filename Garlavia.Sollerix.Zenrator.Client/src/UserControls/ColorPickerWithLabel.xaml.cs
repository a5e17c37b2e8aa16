using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// A parameter name beside a line-colour combo box; the depth-profile view fills and binds it.
    /// </summary>
    public partial class ColorPickerWithLabel : UserControl
    {
        public ColorPickerWithLabel()
        {
            InitializeComponent();
        }
    }
}
