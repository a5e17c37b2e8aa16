/*
 * Holds a navigation button's fixed data, set once in the constructor, and its checked state,
 * which the view can change and observe.
 */
using System.Windows.Input;
using log4net;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    /// <summary>
    /// One button of the navigation bar: its name, caption, image resource key, command and checked state.
    /// </summary>
    public class CommandViewModel : ViewModelBase
    {
        private bool _isChecked;

        public CommandViewModel(string commandName, string displayName, string imageResourceKey, ICommand command, bool isChecked, ILog log)
            : base(log)
        {
            CommandName = commandName;
            DisplayName = displayName;
            ImageResourceKey = imageResourceKey;
            Command = command;
            // The field is set directly so that construction raises no PropertyChanged.
            _isChecked = isChecked;
        }

        public string CommandName { get; private set; }

        public string ImageResourceKey { get; private set; }

        public ICommand Command { get; private set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // The change notice is raised on every set, even when the value is unchanged.
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
    }
}
