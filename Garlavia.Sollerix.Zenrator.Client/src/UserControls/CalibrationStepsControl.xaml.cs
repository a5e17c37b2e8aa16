/*
 * The strip's buttons are rebuilt whenever NumberOfSteps is set, while CurrentStep is only stored
 * and mirrored onto them, so the two can be set in either order and the checked button still
 * matches. A click never moves the check by itself: it only reports the step, and the owner must
 * set CurrentStep to move it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// The calibration wizard's step strip: one button per step (1-based), the current one checked;
    /// clicking a step raises StepClicked with its number.
    /// </summary>
    public partial class CalibrationStepsControl : UserControl
    {
        private int _numberOfSteps;
        private byte _currentStep;

        public event EventHandler<StepClickedEventArg> StepClicked;

        public CalibrationStepsControl()
        {
            InitializeComponent();
        }

        public int NumberOfSteps
        {
            get { return _numberOfSteps; }
            set
            {
                _numberOfSteps = value;
                spSteps.Children.Clear();
                for (int i = 1; i <= value; i++)
                {
                    // A per-iteration copy, because the lambda captures this and not the shared
                    // loop variable i, so each button reports its own step rather than the last
                    // one.
                    byte step = (byte)i;
                    ToggleButton button = new ToggleButton { Content = i.ToString(), MinWidth = 24, Margin = new Thickness(2, 0, 2, 0) };
                    button.Click += (s, e) =>
                    {
                        // The strip shows the wizard's step, which changes only through CurrentStep.
                        ShowCurrentStep();
                        if (StepClicked != null)
                            StepClicked(this, new StepClickedEventArg(step));
                    };
                    spSteps.Children.Add(button);
                }
                ShowCurrentStep();
            }
        }

        public byte CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                ShowCurrentStep();
            }
        }

        private void ShowCurrentStep()
        {
            // Buttons are 0-based and steps are 1-based. With CurrentStep 2 only the second button
            // is checked, and with 0 no button is.
            for (int i = 0; i < spSteps.Children.Count; i++)
                ((ToggleButton)spSteps.Children[i]).IsChecked = (i + 1 == _currentStep);
        }
    }
}
