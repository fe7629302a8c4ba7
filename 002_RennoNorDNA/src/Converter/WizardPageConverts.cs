using System;
using System.Globalization;
using System.Windows.Data;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.Converter
{
    /// <summary>
    /// The opposite of a bool, both ways: the second of two radio buttons over one bool setting
    /// (UseSameFirmware, NTPEnabled), and controls enabled while a setting is off.
    /// </summary>
    public class NegateConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }
    }

    /// <summary>
    /// A setting counted from 1 (a time zone, 1 to 83; a month, 1 to 12) to the index of its item
    /// in a ComboBox and back; no selection leaves the setting as it is.
    /// </summary>
    public class OneBasedIndexConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int ? (int)value - 1 : -1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int && (int)value >= 0 ? (object)((int)value + 1) : Binding.DoNothing;
        }
    }

    /// <summary>
    /// SystemTimeInfo.DaylightSaving to a check box: checked is Enable, unchecked Disable.
    /// </summary>
    public class DaylightSavingConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DaylightSavingTime && (DaylightSavingTime)value == DaylightSavingTime.Enable;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? DaylightSavingTime.Enable : DaylightSavingTime.Disable;
        }
    }
}
