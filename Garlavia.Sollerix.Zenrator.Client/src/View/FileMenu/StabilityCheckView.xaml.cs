/*
 * Lets the user tick parameters in two list views and resize the control by dragging its grip. The
 * three grip handlers form a press, drag and release cycle that shares isResizing and startPt.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.FileMenu
{
    public partial class StabilityCheckView : UserControl
    {
        /// <summary>
        /// True only between a left-button press on the grip and the next release; move events do
        /// nothing otherwise.
        /// </summary>
        private Boolean isResizing = false;
        private Point startPt;

        public StabilityCheckView()
        {
            InitializeComponent();

            grip.MouseDown += new System.Windows.Input.MouseButtonEventHandler(grip_MouseDown);
            grip.MouseMove += new System.Windows.Input.MouseEventHandler(grip_MouseMove);
            grip.MouseUp += new System.Windows.Input.MouseButtonEventHandler(grip_MouseUp);
        }

        private void CheckBox_GotFocus(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            if (cb != null)
            {
                // Tag must hold a boxed int row index, or the unboxing cast throws; the same rule
                // holds for the depth profile list below.
                this.lvParams.SelectedIndex = (int)cb.Tag;
            }
        }

        private void chkDepthProfile_GotFocus(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            if (cb != null)
            {
                this.lvDepthProfileParams.SelectedIndex = (int)cb.Tag;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Input.Keyboard.Focus(btnOk);
        }

        private void grip_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isResizing)
            {
                Point position = e.GetPosition(grip);
                // The offset is measured from the press point in grip coordinates. For example,
                // Width 300, startPt.X 5 and position.X 15 give 310. A size that would fall to
                // zero or below fails the test and is left unchanged, and so does a NaN width.
                if (this.Width + (position.X - startPt.X) > 0)
                {
                    this.Width += (position.X - startPt.X);
                }
                if (this.Height + position.Y - startPt.Y > 0)
                {
                    this.Height += position.Y - startPt.Y;
                }
            }
        }

        private void grip_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isResizing)
            {
                isResizing = false;
                grip.ReleaseMouseCapture();
            }
        }

        private void grip_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // Capture keeps move and up events on the grip even after the pointer leaves it
                // during the drag.
                System.Windows.Input.Mouse.Capture(grip);
                startPt = e.GetPosition(grip);
                isResizing = true;
            }
        }
    }
}
