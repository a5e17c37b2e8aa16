/*
 * Code-behind for the realtime view options popup. It connects the line-colour combo box to the
 * view model, limits how many parameters can be graphed, switches the current graph parameter
 * between auto and manual scale, and lets the user resize the popup by dragging a grip. The
 * viewModel field is only set in ComboBox_Loaded, so the other handlers depend on that having run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Converters;
using System.Windows.Threading;
namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for RealTimeViewOptionsPopup.xaml
    /// </summary>
    public partial class RealtimeViewOptionsPopup : UserControl
    {
        // Private constants
        private const int MAX_GRAPH_PARAMS = 6;

        // Private members
        private RealtimeViewOptionsViewModel viewModel;

        // Members to handle resizing
        private bool isResizing;

        // The mouse point at which resizing started.
        private Point startPt;

        private DispatcherTimer hideWarningMessageTimer;

        #region Constructor(s) and destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public RealtimeViewOptionsPopup()
        {
            InitializeComponent();

            // The grip exists only after InitializeComponent, so its press, move and release
            // handlers are attached here and together drive resizing through isResizing and
            // startPt.
            grip.MouseDown += new MouseButtonEventHandler(grip_MouseDown);
            grip.MouseMove += new MouseEventHandler(grip_MouseMove);
            grip.MouseUp += new MouseButtonEventHandler(grip_MouseUp);
        }
        #endregion Constructor(s) and destructor

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Cancel gets keyboard focus when the popup opens, so a keypress like Enter acts on it
            // rather than on some other control.
            Keyboard.Focus(btnCancel);
        }

        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox cbox = (ComboBox)sender;
            // This is the only place the view model is stored for the checkbox, radio button and
            // resize handlers.
            viewModel = (RealtimeViewOptionsViewModel)cbox.DataContext;
            Binding binding = new Binding("CurrentGraphParameter.LineColor");
            binding.Source = viewModel;
            List<ComboBoxItem> items = new List<ComboBoxItem>();
            foreach (ComboBoxItem item in cbox.Items)
            {
                items.Add(item);
            }
            // The converter receives the combo box's own items, so it can map the parameter's
            // LineColor to one of those items and back for two-way SelectedItem binding.
            binding.Converter = new ARBGtoColorConverter() { Items = items };
            cbox.SetBinding(ComboBox.SelectedItemProperty, binding);

        }

        #region Internal event processing

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {

            CheckBox cbox = sender as CheckBox;
            if (cbox != null)
            {
                // if too many parameters are selected for the graph, uncheck it
                if (viewModel.ParametersToGraph > MAX_GRAPH_PARAMS)
                {
                    cbox.IsChecked = false;
                    
                    viewModel.DefaultMsgVisibility = Visibility.Hidden;
                    viewModel.ErrorMsgVisibility = Visibility.Visible;
                }
                else
                {
                    viewModel.ErrorMsgVisibility = Visibility.Hidden;
                    viewModel.DefaultMsgVisibility = Visibility.Visible;
                }

            }
        }

        private void rbAuto_Checked(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                // ManualScale and AutoScale are always set as an opposite pair, so exactly one of
                // them is true.
                viewModel.CurrentGraphParameter.ManualScale = false;
                viewModel.CurrentGraphParameter.AutoScale = true;
            }
        }

        private void rbManual_Checked(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.CurrentGraphParameter.ManualScale = true;
                viewModel.CurrentGraphParameter.AutoScale = false;
            }
        }


        /// <summary>
        /// when the checkbox is selected, select the param on the left.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_GotFocus(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            if (cb != null)
            {
                // Tag holds a 1-based position that must parse as an integer. A Tag of "3" selects
                // list index 2.
                this.lvParams.SelectedIndex = int.Parse(cb.Tag.ToString()) - 1;
            }
        }

        void grip_MouseMove(object sender, MouseEventArgs e)
        {
            if (isResizing)
            {
                Point endPt = e.GetPosition(grip);

                // startPt is fixed at the press and the position is read relative to the grip.
                // Pressing at X=5 and moving to X=15 adds 10 to Width. Changes that would leave a
                // zero or negative size are skipped.
                if ((this.Width + (endPt.X - startPt.X)) > 0)
                    this.Width += (endPt.X - startPt.X);

                if ((this.Height + (endPt.Y - startPt.Y)) > 0)
                    this.Height += (endPt.Y - startPt.Y);
            }
        }

        void grip_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isResizing)
            {
                isResizing = false;
                // Releasing capture ends the drag so the grip stops receiving mouse moves.
                grip.ReleaseMouseCapture();
            }
        }

        void grip_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Capturing the mouse keeps move and release events coming to the grip even when
                // the pointer leaves it during a fast drag.
                grip.CaptureMouse();
                startPt = e.GetPosition(grip);
                isResizing = true;
            }
        }
        #endregion Internal event processing
    }
}
