using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class CalibrationHistoryPopup : UserControl
    {
        #region Private Members
        /// <summary>
        /// True only from a left press on the grip until mouse up. startPt is in grip coordinates.
        /// </summary>
        private bool isResizing;
        private Point startPt;
        #endregion

        #region Constructors
        public CalibrationHistoryPopup()
        {
            // Must run first, because grip does not exist until the XAML is loaded.
            InitializeComponent();
            //Create a grip event handler
            grip.MouseDown += new MouseButtonEventHandler(grip_MouseDown);
            grip.MouseMove += new MouseEventHandler(grip_MouseMove);
            grip.MouseUp += new MouseButtonEventHandler(grip_MouseUp);
        }
        #endregion

        #region Window Methods

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(btnOk);
        }
        /// <summary>
        /// Handle the mouse move events for the grip to allow the user to resize the dialog
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The mouse event args</param>
        private void grip_MouseMove(object sender, MouseEventArgs e)
        {
            if (isResizing)
            {
                // Measured against the grip while startPt stays fixed. A press at (5,5) that moves
                // to (15,8) adds 10 to Width and 3 to Height.
                Point p = e.GetPosition(grip);
                //Make sure that the Width is valid before updating the width of the dialog
                if (this.Width + (p.X - startPt.X) > 0)
                {
                    this.Width += (p.X - startPt.X);
                }
                //Make sure that the Height is valid before updating the height of the dialog
                if (this.Height + (p.Y - startPt.Y) > 0)
                {
                    this.Height += (p.Y - startPt.Y);
                }
            }
        }

        /// <summary>
        /// Handle the mouse up event for the grip to stop the resize of the dialog
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The mouse button event args</param>
        private void grip_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isResizing)
            {
                isResizing = false;
                grip.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Handle the mouse down event for the grip to start the resize of the dialog
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The mouse button event args</param>
        private void grip_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button starts a resize. Capture keeps MouseMove and MouseUp coming to
            // the grip after the pointer leaves it.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                //capture the mouse
                Mouse.Capture(grip);
                //get the current mouse pointer location to calculate the displacement later
                startPt = e.GetPosition(grip);
                //Set the isResizing flag to true
                isResizing = true;
            }
        }

        #endregion
    }
}
