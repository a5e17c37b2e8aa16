/*
 * Code-behind for one calibration step: on load it takes the CalibratingViewModel from
 * DataContext, keeps the step indicator and the view model's current step in sync through their
 * events, and puts focus in the standard entry box. Typed input is filtered to digits and the
 * decimal separator, parsed with the current culture and pushed into the view model's Standard,
 * where empty text means NaN. Loaded must run before text changes reach the model, because the
 * view model reference is only set there.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Client.UserControls;
using System.Globalization;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class CalibratingView : UserControl
    {
        /// <summary>
        /// Set in UserControl_Loaded; until then it is null, which txtStandard_TextChanged checks
        /// for.
        /// </summary>
        CalibratingViewModel _viewModel;

        public CalibratingView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel = this.DataContext as CalibratingViewModel;
            _viewModel.StepChanged += new EventHandler<StepClickedEventArg>(_viewModel_StepChanged);
            ucCalSteps.StepClicked += new EventHandler<StepClickedEventArg>(ucCalSteps_StepClicked);
            // Gives the step control the view model's step count and position so both start on the
            // same step.
            ucCalSteps.NumberOfSteps = _viewModel.NumberOfSteps;
            ucCalSteps.CurrentStep = _viewModel.CurrentStep;
            txtStandard.Focus();
            txtStandard.SelectAll();
            //SDI-12 probably has single zero point.
            if (float.IsNaN(_viewModel.Standard) &&
                _viewModel.PrimaryParameter.MaxYScale == _viewModel.PrimaryParameter.MinYScale)
            {
                // When the primary parameter's scale has equal min and max, that single value
                // becomes the default standard. For example, MinYScale 0 and MaxYScale 0 gives
                // Standard 0. This only runs while Standard is NaN, so a value already entered is
                // kept.
                _viewModel.Standard = (float)_viewModel.PrimaryParameter.MinYScale;
            }
        }
        private void _viewModel_StepChanged(object sender, StepClickedEventArg e)
        {
            // Follows moves made by the view model and refocuses the box so the next standard can
            // be typed straight away.
            ucCalSteps.CurrentStep = e.Step;
            txtStandard.Focus();
            txtStandard.SelectAll();
        }
        private void ucCalSteps_StepClicked(object sender, StepClickedEventArg e)
        {
            // Clicking the step already shown does not call MoveToStep again.
            if (_viewModel.CurrentStep != e.Step)
            {
                _viewModel.MoveToStep(e.Step);
            }
        }

        private void txtStandard_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_viewModel != null)
            {
                float val;
                // AllowDecimalPoint alone permits no sign, whitespace or group separators, so "-3"
                // or "1,000" fail to parse and leave Standard unchanged, while "12.5" under a '.'
                // culture sets 12.5.
                if (float.TryParse(((TextBox)sender).Text,
                    System.Globalization.NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val))
                {
                    _viewModel.Standard = val;
                }
                // An empty box stores NaN, the same "no value" marker the Loaded check looks for.
                if (((TextBox)sender).Text == "") 
                {
                    _viewModel.Standard = float.NaN;
                    txtStandard.SelectAll();
                }
                // Raised after every edit, even one that failed to parse, so the Next button's
                // enabled state is re-evaluated.
                _viewModel.OnPropertyChanged("EnableNextButton");
            }
        }

        private void txtStandard_LostFocus(object sender, RoutedEventArgs e)
        {
            float val;
            // Rewrites a parsable entry in its normal form, e.g. "05.50" becomes "5.5"; unparsable
            // text is left as typed.
            if (float.TryParse(((TextBox)sender).Text,
                System.Globalization.NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val))
            {
                ((TextBox)sender).Text = val.ToString(CultureInfo.CurrentCulture);
            }
            e.Handled = true;
        }

        private void txtStandard_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each piece of typed text is checked on its own, so "7" is accepted and "-" or "e" is
            // blocked before reaching the box.
            e.Handled = !IsTextNumeric(e.Text);
        }

        private bool IsTextNumeric(string p)
        {
            //is this a decimal?
            if (p == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
            {
                // A lone separator does not parse as a number by itself, so it is accepted
                // explicitly.
                return true;
            }
            //is this a numeric
            float val;
            if (float.TryParse(p, System.Globalization.NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val))
            {
                return true;
            }
            return false;
        }

    }
}
