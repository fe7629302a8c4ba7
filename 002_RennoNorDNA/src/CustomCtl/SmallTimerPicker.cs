/*
 * Builds in code a horizontal row of two combo boxes split by a colon, one listing "00" to "23"
 * and the other "00" to "59". Each box's selected item is bound two-way to HourStr or MinuteStr on
 * this control. Both properties default to "00" and bind two-way by default, so a binding set on
 * the control carries the chosen text out.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RennoNor.DNA.CustomCtl
{
    /// <summary>
    /// Hour and minute of a daylight saving start or end, as two-digit text ("00" to "23", "00" to
    /// "59").
    /// </summary>
    public class SmallTimerPicker : UserControl
    {
        public static readonly DependencyProperty HourStrProperty = DependencyProperty.Register("HourStr", typeof(string), typeof(SmallTimerPicker),
            new FrameworkPropertyMetadata("00", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MinuteStrProperty = DependencyProperty.Register("MinuteStr", typeof(string), typeof(SmallTimerPicker),
            new FrameworkPropertyMetadata("00", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string HourStr
        {
            get { return (string)GetValue(HourStrProperty); }
            set { SetValue(HourStrProperty, value); }
        }

        public string MinuteStr
        {
            get { return (string)GetValue(MinuteStrProperty); }
            set { SetValue(MinuteStrProperty, value); }
        }

        public SmallTimerPicker()
        {
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            panel.Children.Add(CreateBox(24, "HourStr"));
            panel.Children.Add(new TextBlock() { Text = ":", VerticalAlignment = VerticalAlignment.Center });
            panel.Children.Add(CreateBox(60, "MinuteStr"));
            this.Content = panel;
        }

        /// <summary>
        /// A box of the values 00 to count - 1, its selection bound to the named property.
        /// </summary>
        private ComboBox CreateBox(int count, string property)
        {
            // Each value is formatted with "00", so 7 becomes "07"; the items are strings, so a
            // bound value must be the same two-digit text to select an item.
            ComboBox box = new ComboBox() { ItemsSource = Enumerable.Range(0, count).Select(i => i.ToString("00")).ToList() };
            // Source = this binds to the control itself rather than to its DataContext.
            box.SetBinding(ComboBox.SelectedItemProperty, new Binding(property) { Source = this, Mode = BindingMode.TwoWay });
            return box;
        }
    }
}
