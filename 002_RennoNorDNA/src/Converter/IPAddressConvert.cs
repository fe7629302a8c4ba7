using System;
using System.Globalization;
using System.Windows.Data;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.Converter
{
    /// <summary>
    /// Binds an address (CommonConfigParam.ServerIP) to the text items of a ComboBox.
    /// </summary>
    public class IPAddressConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : MyIPAddress.Parse((string)value);
        }
    }
}
