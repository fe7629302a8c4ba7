/*
 * Turns a bool binding value into the localized "Message_Yes" or "Message_No" resource string;
 * converting back always yields 0.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace RennoNor.DNA.Converter
{
    public class FunctionConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws for null or any non-bool value, so the binding source must
            // be a bool.
            bool isBool = (bool)value;
            if (isBool)
                return Application.Current.FindResource("Message_Yes") as string;
            return Application.Current.FindResource("Message_No") as string ;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return 0;
        }

        #endregion
    }
}
