/*
 * Saves external dependency values typed into text boxes once typing pauses for one second. Each
 * TextChanged restarts a DispatcherTimer and remembers the box being edited. When the timer fires,
 * Timer_Tick pushes that box's text into its ParameterViewModel and, if the text parses as a
 * float, sends the value through GlobalSettings.Instance.HepiCom. The timer and the current box
 * are the only shared state, and both are used on the dispatcher thread.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for ExternalDependenciesView.xaml
    /// </summary>
    public partial class ExternalDependenciesView : UserControl
    {
        #region Private members
        /// <summary>
        /// Replaced on every keystroke; null until the first edit.
        /// </summary>
        DispatcherTimer _updateExtDepTimer;
        /// <summary>
        /// The box whose text the next tick saves; it is set in TextChanged and kept after the
        /// tick.
        /// </summary>
        Control _curDepTextBox;
        #endregion

        #region Constructors
        public ExternalDependenciesView()
        {
            InitializeComponent();

        }
        #endregion

        #region Event Handlers
        // Handler for external dependency value change
        private void txtExDepVal_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_updateExtDepTimer != null)
            {
                if (_updateExtDepTimer.IsEnabled && _curDepTextBox != null && _curDepTextBox != sender)
                {
                    Timer_Tick(this, EventArgs.Empty);
                }
                _updateExtDepTimer.Stop();
            }
            // When another box is edited within one pause, the pending box is saved first.
            _curDepTextBox = (Control)sender;
            // The four-argument DispatcherTimer constructor starts the timer at once, so each
            // keystroke restarts the 1000 ms wait.
            _updateExtDepTimer = new DispatcherTimer(
                new TimeSpan(0, 0, 0, 0, 1000),
                DispatcherPriority.Normal,
                Timer_Tick,
                Dispatcher);
        }
        
        private void Timer_Tick(object sneder, EventArgs e)
        {
            // Stopping first makes each pause save only once; otherwise the timer would tick every
            // second and save the same text again.
            _updateExtDepTimer.Stop();
            // Boxes bound to anything other than a ParameterViewModel are skipped, and a sender
            // that is not a TextBox makes the cast throw into the catch.
            if (_curDepTextBox != null && _curDepTextBox.DataContext is ParameterViewModel)
            {
                try
                {
                    ((ParameterViewModel)_curDepTextBox.DataContext).UpdateValue(((TextBox)_curDepTextBox).Text);
                    float extDepValue;
                    // The text is read as UpdateValue reads it, so a value the view model holds,
                    // such as "-3", is also saved.
                    if (float.TryParse(((TextBox)_curDepTextBox).Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out extDepValue))
                    {
                        ushort extDepParamID = ((ParameterViewModel)_curDepTextBox.DataContext).ID;
                        // Text such as "abc" still reaches UpdateValue but fails TryParse, so
                        // nothing is sent.
                        GlobalSettings.Instance.HepiCom.SaveExternalDependancyValue(extDepParamID, extDepValue);
                    }
                }
                catch (Exception ex)
                {
                    // Only the stack trace is logged, at Debug level, and the edit is not tried
                    // again.
                    GlobalSettings.Instance.SettingsLogger.Debug(string.Format("Error updating external dependency \nException: {0}", ex.StackTrace));
                }
            }
        }
        #endregion
    }
}
