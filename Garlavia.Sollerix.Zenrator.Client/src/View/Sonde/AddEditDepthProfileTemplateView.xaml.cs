using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class AddEditDepthProfileTemplateView : UserControl
    {
        public AddEditDepthProfileTemplateView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Start with the caret in the name box so the template name can be typed straight away.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(txtTemplateName);
        }

        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }
        /// <summary>
        /// Preview runs before the focused control sees the key, so Enter in any field fires OK, or
        /// Cancel while Cancel has focus. The key is not marked handled, so the focused element
        /// still receives it.
        /// </summary>
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //if enter key is pressed we want to work as if that button is pressed
            if (e.Key == Key.Return)
            {
                //if the button is focused then let it handle the press and do nothing
                if (btnOk.IsFocused == true) { return; }
                //assume the default button is the ok button
                Button defaultButton = btnOk;
                //if the cancel button is focused then the cancel button is the default
                if (btnCancel.IsFocused == true) { defaultButton = btnCancel; }
                //create an automation peer for the current default button
                ButtonAutomationPeer peer = new ButtonAutomationPeer(defaultButton);
                //get the invoke pattern for the peer (costs more to use the button click itself
                IInvokeProvider invokeProv = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                //invoke the button
                invokeProv.Invoke();
            }
        }
    }
}
