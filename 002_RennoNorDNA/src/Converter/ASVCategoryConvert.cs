/*
 * Converts UserDefineAddressCategoryMode to and from an Int32 for WPF bindings. Both directions
 * cast through Byte.
 */
using System;
using System.Windows.Data;
using RennoNor.DNA.Common;
using System.Globalization;

namespace RennoNor.DNA.Converter
{
    public class ASVCategoryConvert : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            UserDefineAddressCategoryMode enumValue = (UserDefineAddressCategoryMode)value;
            Int32 result = (Byte)enumValue;
            return result;
            
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            Int32 intValue = (Int32)value;
            // An input of -1 is not cast; it maps back to VMS.
            if (intValue != -1)
            {
                return (UserDefineAddressCategoryMode)(Byte)intValue;
            }
            else
            {
                return UserDefineAddressCategoryMode.VMS;
            }
        }



    }
}
