// Stand-in for ViperControlsLibrary (Garlavia.Sollerix.Zenrator.ViperControlsLibrary.Controls), the
// maker's control library, which is not here: small working WPF controls. Each is a text box, with a
// bindable Value but for the 12-hour picker (nothing binds or reads its value); the up-downs add up/down
// buttons and the arrow keys, stepping by 1 (0.1 for doubles); the 24-hour picker parses the typed time
// when the box loses focus or Enter is pressed.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Garlavia.Sollerix.Zenrator.ViperControlsLibrary.Controls
{
    /// <summary>The shared part: a text box showing Value, and (for up-downs) two step buttons.</summary>
    public abstract class ValueBox : ContentControl
    {
        protected readonly TextBox Box = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        protected ValueBox(bool withButtons)
        {
            var panel = new DockPanel();
            if (withButtons)
            {
                var buttons = new UniformGrid { Rows = 2, Columns = 1, Width = 16 };
                var up = new RepeatButton { Content = "\u25B2", FontSize = 6, Padding = new Thickness(0) };
                var down = new RepeatButton { Content = "\u25BC", FontSize = 6, Padding = new Thickness(0) };
                up.Click += (s, e) => Step(1);
                down.Click += (s, e) => Step(-1);
                buttons.Children.Add(up);
                buttons.Children.Add(down);
                DockPanel.SetDock(buttons, Dock.Right);
                panel.Children.Add(buttons);
                Box.PreviewKeyDown += (s, e) =>
                {
                    if (e.Key == Key.Up) { Step(1); e.Handled = true; }
                    else if (e.Key == Key.Down) { Step(-1); e.Handled = true; }
                };
            }
            Box.KeyDown += (s, e) => { if (e.Key == Key.Enter) Commit(); };
            Box.LostKeyboardFocus += (s, e) => Commit();
            panel.Children.Add(Box);
            Content = panel;
        }

        protected virtual void Step(int direction) { }
        /// <summary>Parses the text into Value; text that does not parse is replaced by the current Value.</summary>
        protected abstract void Commit();
        protected abstract void ShowValue();

        protected static FrameworkPropertyMetadata Meta(object defaultValue)
        {
            return new FrameworkPropertyMetadata(defaultValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ValueBox)d).ShowValue(), (d, v) => ((ValueBox)d).Clamp(v));
        }
        protected virtual object Clamp(object v) { return v; }
    }

    public class NumericUpDown : ValueBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(NumericUpDown), Meta(0));

        public NumericUpDown() : base(true) { ShowValue(); }
        public int Value { get { return (int)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        protected override void Step(int direction) { Commit(); Value += direction; }
        protected override void Commit() { int v; if (int.TryParse(Box.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out v)) Value = v; ShowValue(); }
        protected override void ShowValue() { Box.Text = Value.ToString(CultureInfo.CurrentCulture); }
    }

    public class DoubleUpDown : ValueBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(DoubleUpDown), Meta(0.0));

        public DoubleUpDown() : base(true) { ShowValue(); }
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        protected override void Step(int direction) { Commit(); Value = Math.Round(Value + direction * 0.1, 6); }
        protected override void Commit() { double v; if (double.TryParse(Box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out v)) Value = v; ShowValue(); }
        protected override void ShowValue() { Box.Text = Value.ToString(CultureInfo.CurrentCulture); }
    }

    /// <summary>A time of day in 12-hour form with seconds ("hh:mm:ss AM"), typed into the box; it has no value.</summary>
    public class TimePickerAMPMwSecs : ValueBox
    {
        public TimePickerAMPMwSecs() : base(false) { }

        protected override void Commit() { }
        protected override void ShowValue() { }
    }

    /// <summary>A time in 24-hour form ("HH:mm:ss"); Value is a TimeSpan within one day.</summary>
    public class TimeSpanPicker : ValueBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(TimeSpan), typeof(TimeSpanPicker), Meta(TimeSpan.Zero));

        public TimeSpanPicker() : base(false) { ShowValue(); }
        public TimeSpan Value { get { return (TimeSpan)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        protected override object Clamp(object v) { var t = (TimeSpan)v; return t < TimeSpan.Zero || t >= TimeSpan.FromDays(1) ? TimeSpan.Zero : t; }
        protected override void Commit()
        {
            TimeSpan t;
            if (TimeSpan.TryParseExact(Box.Text.Trim(), new[] { @"hh\:mm\:ss", @"h\:mm\:ss", @"h\:mm" }, CultureInfo.InvariantCulture, out t))
                Value = t;
            ShowValue();
        }
        protected override void ShowValue() { Box.Text = Value.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture); }
    }
}
