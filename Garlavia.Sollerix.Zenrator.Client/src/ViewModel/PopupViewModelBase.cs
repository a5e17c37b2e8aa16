/*
 * Gives popups a message, window and text sizes and a border colour, all plain settable values;
 * the two subclasses only fix these values.
 */
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    public class PopupViewModelBase : DialogViewModelBase
    {
        public PopupViewModelBase(log4net.ILog log) : base(log)
        {
        }

        public string Message { get; set; }        

        public int WindowWidth { get; set; }

        public int WindowHeight { get; set; }

        public int TextWidth { get;  set; }

        public string BorderColor { get; set; }
    }

    public class ConfirmPopupViewModel : PopupViewModelBase
    {
        public ConfirmPopupViewModel()
            : base(GlobalSettings.Instance.ClientLogger)
        {            
            WindowWidth = 360;
            TextWidth = 340;
            // Confirm popups are 40 units taller than OK popups and leave BorderColor unset; only
            // the OK popup sets a border colour.
            WindowHeight = 220;
        }
    }
    public class OKPopupViewModel : PopupViewModelBase
    {
        public OKPopupViewModel()
            : base(GlobalSettings.Instance.ClientLogger)
        {
            WindowWidth = 360;
            TextWidth = 340;
            WindowHeight = 180;
            BorderColor = "#CCCCCC";
        }
    }
}
