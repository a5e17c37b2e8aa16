using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Garlavia.Sollerix.Zenrator.Client.Converters
{
    /// <summary>
    /// Converts between a line colour (System.Drawing.Color) and the colour combo box's item whose
    /// Background has the same ARGB value. Items are the combo box's own ComboBoxItems.
    /// </summary>
    public class ARBGtoColorConverter : IValueConverter
    {
        public List<ComboBoxItem> Items { get; set; }

        /// <summary>
        /// The item of the same colour, or null (no selection) when no item has that colour.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is System.Drawing.Color) || Items == null)
                return null;
            System.Drawing.Color c = (System.Drawing.Color)value;
            foreach (ComboBoxItem item in Items)
            {
                SolidColorBrush brush = item.Background as SolidColorBrush;
                if (brush != null && brush.Color.A == c.A && brush.Color.R == c.R && brush.Color.G == c.G && brush.Color.B == c.B)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// The colour of the chosen item; nothing is written back when no coloured item is chosen.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ComboBoxItem item = value as ComboBoxItem;
            SolidColorBrush brush = item == null ? null : item.Background as SolidColorBrush;
            if (brush == null)
                return Binding.DoNothing;
            return System.Drawing.Color.FromArgb(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
        }
    }
}
