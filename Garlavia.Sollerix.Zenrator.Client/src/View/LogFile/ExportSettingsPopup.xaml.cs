/*
 * Shows the parameters chosen for export and keeps a shared copy of them in
 * GlobalSettings.Instance. Loading publishes the list view and makes sure the shared list exists.
 * Unloading rebuilds the shared list from the view's items, so it relies on Loaded having run
 * first. The grip handlers resize the control by dragging and share isResizing and startPt.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.LogFile
{
    using System.Collections.Generic;
    using Garlavia.Sollerix.Zenrator.Client.Settings;
    using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

    public partial class ExportSettingsPopup : UserControl
    {
        private bool isResizing = false;

        private Point startPt;

        public ExportSettingsPopup()
        {
            InitializeComponent();

            grip.MouseDown += new System.Windows.Input.MouseButtonEventHandler(grip_MouseDown);
            grip.MouseMove += new System.Windows.Input.MouseEventHandler(grip_MouseMove);
            grip.MouseUp += new System.Windows.Input.MouseButtonEventHandler(grip_MouseUp);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unloaded reads the items back through this shared reference rather than through
            // lvParams directly.
            GlobalSettings.Instance.ExportParamsListView = this.lvParams;

            if (GlobalSettings.Instance.ExportParameters == null)
            {
                GlobalSettings.Instance.ExportParameters = new List<ParameterViewModel>();
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing first makes the shared list an exact copy of the view's items in their
            // current order. Each item must be a ParameterViewModel, or the cast throws.
            GlobalSettings.Instance.ExportParameters.Clear();

            foreach (var item in GlobalSettings.Instance.ExportParamsListView.Items)
            {
                GlobalSettings.Instance.ExportParameters.Add((ParameterViewModel)item);
            }
        }

        private void grip_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isResizing)
            {
                Point position = e.GetPosition(grip);
                // Adds the offset from the press point. For example, Height 200, startPt.Y 4 and
                // position.Y -6 give 190. A result of zero or less is skipped.
                if (this.Width + (position.X - startPt.X) > 0)
                {
                    this.Width += (position.X - startPt.X);
                }
                if (this.Height + (position.Y - startPt.Y) > 0)
                {
                    this.Height += (position.Y - startPt.Y);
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
                // Capture sends later move and up events to the grip until grip_MouseUp releases
                // it.
                System.Windows.Input.Mouse.Capture(grip);
                startPt = e.GetPosition(grip);
                isResizing = true;
            }
        }
    }
}
