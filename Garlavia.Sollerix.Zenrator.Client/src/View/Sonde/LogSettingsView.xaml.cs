/*
 * Code-behind for the logging settings view. It takes a LoggingViewModel from the DataContext once
 * the control loads and passes trigger and template selection changes to it. It allows at most
 * four trigger check boxes to be ticked. A click that pushes the checked count past that limit is
 * undone, and an error message replaces the default message until a short one-shot timer swaps
 * them back. Key presses that would type characters Windows disallows in file names are swallowed.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;


namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for LogSettingsView.xaml
    /// </summary>
    public partial class LogSettingsView : UserControl
    {
        /// <summary>
        /// Upper bound that CheckBox_Click compares against the view model's CheckedTriggerCount.
        /// </summary>
        private const int MAX_TRIGGERS = 4;

        /// <summary>
        /// Set in UserControl_Loaded; the selection handlers check for null in case they run before
        /// that.
        /// </summary>
        private LoggingViewModel viewModel;
        private bool loaded = false;
        /// <summary>
        /// Non-null only while the limit error is shown; TimerCallback clears it.
        /// </summary>
        private DispatcherTimer hideWarningMessageTimer;

        public LogSettingsView()
        {
            InitializeComponent();
        }

        private void lvTriggers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(viewModel != null){
                viewModel.SelectedTriggerChanged();
            }
        }

        private void lvTriggers_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads DataContext directly, so this works whether or not viewModel has been set yet.
            LoggingViewModel vm = this.DataContext as LoggingViewModel;
            if (vm != null)
            {
                vm.UpdateSelectedTrigger();
            }
        }

        private void cboTemplates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.SelectedTemplateChanged();
            }
        }
      
        /// <summary>
        /// This select the ListBoxItem when its embedded CheckBox got focus
        /// </summary>
        private void CheckBox_GotFocus(object sender, RoutedEventArgs e)
        {
            CheckBox chkbox = (CheckBox)sender;
            if (chkbox != null)
            {
                // Each check box's Tag holds its row index in lvTriggers, so focusing the box
                // selects its row; a Tag that is not an integer makes int.Parse throw.
                lvTriggers.SelectedIndex = int.Parse(chkbox.Tag.ToString());
            }
        }

        /// <summary>
        /// Allows a maximum of 4 triggers from being selected
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chkbox = sender as CheckBox;
            if (chkbox != null)
            {
                // With MAX_TRIGGERS at 4, a count of 5 undoes this click, while a count of exactly
                // 4 is accepted.
                if (viewModel.CheckedTriggerCount > MAX_TRIGGERS)
                {
                    chkbox.IsChecked = false;
                    viewModel.DefaultMsgVisibility = Visibility.Hidden;
                    viewModel.ErrorMsgVisibility = System.Windows.Visibility.Visible;
                    if (hideWarningMessageTimer == null)
                    {
                        // This constructor starts the timer at once, and TimerCallback restores
                        // the default message 200 ms later. Further rejected clicks in that window
                        // do not extend it, because a new timer is only made when the field is
                        // null.
                        hideWarningMessageTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 200), DispatcherPriority.Normal, TimerCallback, Dispatcher.CurrentDispatcher);
                    }
                }
                else
                {
                    viewModel.ErrorMsgVisibility = Visibility.Hidden;
                    viewModel.DefaultMsgVisibility = Visibility.Visible;
                }
            }
        }

        private void TimerCallback(object sender, EventArgs a)
        {
            if (hideWarningMessageTimer != null)
            {
                hideWarningMessageTimer.Stop();
                hideWarningMessageTimer = null;
            }
            viewModel.ErrorMsgVisibility = Visibility.Hidden;
            viewModel.DefaultMsgVisibility = Visibility.Visible;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!loaded)
            {
                viewModel = (LoggingViewModel)this.DataContext;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs evt)
        {
            // Blocks slash, colon, asterisk, question mark, angle brackets, pipe, backslash and
            // double quote.
            if (Regex.IsMatch(Utility.GetCharFromKey(evt.Key).ToString(), @"[/:*?<>|\x5C\x22]"))
            {
                evt.Handled = true;
            }
        }
    }
}
