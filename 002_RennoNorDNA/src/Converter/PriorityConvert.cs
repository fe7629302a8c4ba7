/*
 * Converts PriorityMode to a boxed Byte and back from an Int32 for WPF bindings. An input of -1
 * maps back to p1 instead of being cast.
 */
using System;
using System.Windows.Data;
using RennoNor.DNA.Common;
using System.Globalization;

namespace RennoNor.DNA.Converter
{
    public class PriorityConvert : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            PriorityMode enumValue = (PriorityMode)value;
            return (Byte)enumValue;
            
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            Int32 intValue = (Int32)value;
            if (intValue != -1)
            {
                return (PriorityMode)(Byte)intValue;
            }
            else
            {
                return PriorityMode.p1;
            }
        }
    }
}
