/*
 * Code-behind for a resizable options popup. It binds a color combo box to the view model's
 * current graph parameter and mirrors the scale radio buttons into that parameter. It also undoes
 * checkbox clicks that push the graphed-parameter count past a limit, and lets the user drag a
 * grip to resize. The view model is read from the combo box's DataContext when the combo box
 * loads, so the checkbox handler relies on that load having happened first, while the radio
 * handlers check for null instead.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Data;
using Garlavia.Sollerix.Zenrator.Client.Converters;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile;
using System.Windows;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;
using Color = System.Windows.Media.Color;
using ListView = System.Windows.Controls.ListView;
using UserControl = System.Windows.Controls.UserControl;

namespace Garlavia.Sollerix.Zenrator.Client.View.LogFile
{
    public partial class ViewOptionsPopup : UserControl
    {
        /// <summary>
        /// Highest allowed count of graphed parameters; a click that leaves the count above this is
        /// reverted.
        /// </summary>
        private const int MAX_GRAPH_PARAMS = 6;
        /// <summary>
        /// Assigned only in ComboBox_Loaded, from the combo box's DataContext.
        /// </summary>
        private ViewOptionsViewModel viewModel;
        /// <summary>
        /// True between a left-button press on the grip and its release; startPt holds the
        /// grip-relative press point.
        /// </summary>
        private bool isResizing = false;
        private Point startPt;
        private System.Windows.Threading.DispatcherTimer hideWarningMessageTimer;
        private bool _isChangingWarningMessage;

        public ViewOptionsPopup()
        {
            InitializeComponent();
            this.grip.MouseDown += new MouseButtonEventHandler(grip_MouseDown);
            this.grip.MouseMove += new MouseEventHandler(grip_MouseMove);
            this.grip.MouseUp += new MouseButtonEventHandler(grip_MouseUp);
        }

        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox cbo = (ComboBox)sender;
            this.viewModel = (ViewOptionsViewModel)cbo.DataContext;
            Binding binding = new Binding("CurrentGraphParameter.LineColor");
            binding.Source = this.viewModel;

            // The converter gets the combo's own items, since a SelectedItem binding has to
            // produce one of those item objects.
            List<ComboBoxItem> items = new List<ComboBoxItem>();
            foreach (ComboBoxItem item in cbo.Items)
                items.Add(item);

            binding.Converter = new ARBGtoColorConverter() { Items = items };

            cbo.SetBinding(ComboBox.SelectedItemProperty, binding);
        }
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != null)
            {
                // For example, if the count reads 7, then 7 > 6, so the box is unchecked again and
                // the default message is shown.
                if (viewModel.ParametersToGraph > MAX_GRAPH_PARAMS)//if the current graph param > 6, inhibit the selection
                {
                    cb.IsChecked = false;
                    viewModel.ErrorMsgVisibility = Visibility.Hidden;
                    viewModel.DefaultMsgVisibility = Visibility.Visible;
                }
                else
                {
                    //clear error and default warning message
                    viewModel.ErrorMsgVisibility = Visibility.Hidden;
                    viewModel.DefaultMsgVisibility = Visibility.Hidden;
                }
            }
        }
        private void rbManual_Checked(object sender, RoutedEventArgs e)
        {
            // The parameter is null-checked here, as in rbAuto_Checked.
            if (viewModel != null && viewModel.CurrentGraphParameter != null)
            {
                // Both flags are set together so they stay opposite after a radio change.
                viewModel.CurrentGraphParameter.ManualScale = true;
                viewModel.CurrentGraphParameter.AutoScale = false;
            }
        }
        private void rbAuto_Checked(object sender, RoutedEventArgs e)
        {
            if (viewModel != null && viewModel.CurrentGraphParameter != null)
            {
                viewModel.CurrentGraphParameter.ManualScale = false;
                viewModel.CurrentGraphParameter.AutoScale = true;
            }
        }
        private void CheckBox_GotFocus(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            if (cb != null)
            {
                // Tags hold 1-based row numbers, so Tag "3" selects row index 2; a Tag that isn't
                // an integer throws.
                lvParams.SelectedIndex = (int.Parse(cb.Tag.ToString())) - 1;
            }
        }

        void grip_MouseMove(object sender, MouseEventArgs e)
        {
            if (isResizing)
            {
                // Growth is the pointer offset from the press point, so startPt.X 5 and p.X 15
                // widen the popup by 10; a change that would make a size zero or negative is
                // skipped.
                Point p = e.GetPosition(grip);
                if ((this.Width + p.X - startPt.X) > 0)
                {
                    this.Width += (p.X - startPt.X);
                }
                if ((this.Height + p.Y - startPt.Y) > 0)
                {
                    this.Height += (p.Y - startPt.Y);
                }
            }
        }

        void grip_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isResizing)
            {
                isResizing = false;
                // Releases the capture taken in grip_MouseDown so other elements receive mouse
                // input again.
                grip.ReleaseMouseCapture();
            }
        }

        void grip_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Capture keeps move and up events coming to the grip even if the pointer leaves
                // it during a fast drag.
                Mouse.Capture(grip);
                this.startPt = e.GetPosition(grip);
                isResizing = true;
            }
        }
    }
}
