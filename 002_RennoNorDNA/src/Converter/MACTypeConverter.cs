/*
 * Maps the MAC address type to an integer for binding: 17 for the MAC mode and 8 for every other
 * mode. ConvertBack ignores its input and always returns 0.
 */
using System;
using System.Windows.Data;
using RennoNor.DNA.Common;
using System.Globalization;
using System.Windows;

namespace RennoNor.DNA.Converter
{
    public class MACTypeConverter : IValueConverter
    {

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {

            UserDefineMACAddressTypeMode mode = (UserDefineMACAddressTypeMode)value;

            return mode == UserDefineMACAddressTypeMode.MAC ? 17 : 8;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return 0; 
        }
    }
}
