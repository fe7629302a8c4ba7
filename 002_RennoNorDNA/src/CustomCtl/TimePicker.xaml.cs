/*
 * A WPF user control that edits a time of day as three integer parts, Hour, Minute and Second,
 * kept in step with a "hh:mm:ss" string in the ValueStr dependency property. Setting ValueStr
 * parses the string into the three parts, and each part raises PropertyChanged. The Up and Down
 * buttons step whichever parts have their toggle checked, wrapping at the Min/Max limits, then
 * write the padded string back into ValueStr. That write goes through the property callback, which
 * parses the same values again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;

namespace RennoNor.DNA.CustomCtl
{
    /// <summary>
    /// TimePicker.xaml 的交互逻辑
    /// </summary>
    public partial class TimePicker : UserControl,INotifyPropertyChanged
    {
        /// <summary>
        /// Registered under the name "ValueStr"; every change, from a binding or XAML too, parses
        /// Hour, Minute and Second again.
        /// </summary>
        public static readonly DependencyProperty ValueStrProperty =
          DependencyProperty.Register("ValueStr", typeof(string), typeof(TimePicker),
            new PropertyMetadata(null, (d, e) => ((TimePicker)d).SetValueNum()));

        public string ValueStr
        {
            get
            {
                return (string)GetValue(ValueStrProperty);
            }
            set
            {
                SetValue(ValueStrProperty, value);
            }
        }

        private int hour = 0;
        /// <summary>
        /// Stores any value with no range check and raises PropertyChanged for "Hour"; Minute and
        /// Second work the same way.
        /// </summary>
        public int Hour
        {
            get
            {
                return hour;
            }
            set
            {
                hour = value;
                NotifyPropertyChanged("Hour");
            }
        }

        private int minute = 0;
        public int Minute
        {
            get
            {
                return minute;
            }

            set
            {
                minute = value;
                NotifyPropertyChanged("Minute");
            }
        }

        private int second = 0;
        public int Second
        {
            get
            {
                return second;
            }
            set
            {
                second = value;
                NotifyPropertyChanged("Second");
            }
        }

        /// <summary>
        /// Step that the Up and Down buttons add or subtract, shared by all three parts.
        /// </summary>
        public int Increment = 1;

        /// <summary>
        /// Wrap limits for the buttons: stepping past one end jumps straight to the other end
        /// instead of carrying the remainder, so Hour 22 with Increment 3 gives 25, which is above
        /// 23, and becomes 0, not 1.
        /// </summary>
        public int MaxHour = 23;
        public int MinHour = 0;

        public int MaxMinute = 59;
        public int MinMinute = 0;

        public int MaxSecond = 59;
        public int MinSecond = 0;

        public TimePicker()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Pads a one-character number to two characters: 7 gives "07", 12 stays "12", and -5 stays
        /// "-5" because it is already two characters long.
        /// </summary>
        private string GetStr(int value)
        {
            string valuestr = value.ToString();
            if (valuestr.Length == 1)
            {
                return "0"+valuestr;
            }
            else
                return valuestr;
        }

        private void SetValueNum()
        {
            // Needs exactly three colon-separated numbers, otherwise nothing changes: "10:xx:05"
            // sets none of them. Values are not checked against the Min/Max limits.
            string[] nums = (ValueStr ?? "").Split(':');

            if (nums.Length == 3)
            {
                // All three parts are converted into locals before any property is set, so a
                // format or overflow error in a later part leaves the earlier parts untouched; the
                // empty catch drops the error.
                try
                {
                    int hr = Convert.ToInt32(nums[0]);
                    int min = Convert.ToInt32(nums[1]);
                    int sec = Convert.ToInt32(nums[2]);
                    Hour = hr;
                    Minute = min;
                    Second = sec;
                }
                catch {
                }
            }
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // Every checked toggle is stepped, so with HrBtn and MinBtn both checked one click
            // advances the hour and the minute together.
            if (HrBtn.IsChecked == true)
            {
                int newhr = Hour + Increment;
                if (newhr > MaxHour)
                    Hour = MinHour;
                else
                    Hour = newhr;
            }
            if (MinBtn.IsChecked == true)
            {
                int newmin = Minute + Increment;
                if (newmin > MaxMinute)
                    Minute = MinMinute;
                else
                    Minute = newmin;
            }
            if (SecBtn.IsChecked == true)
            {
                int newsec = Second + Increment;
                if (newsec > MaxSecond)
                    Second = MinSecond;
                else
                    Second = newsec;
            }
            // Builds the string from the backing fields, e.g. 9, 5 and 0 give "09:05:00"; SetValue
            // then fires the ValueStr callback, which parses it back into the same values.
            string str = GetStr(hour) + ":" + GetStr(minute) + ":" + GetStr(second);
            SetValue(ValueStrProperty, str);
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors UpButton_Click: going below a minimum wraps to the maximum, so Minute 0 with
            // Increment 1 gives -1 and becomes 59.
            if (HrBtn.IsChecked == true)
            {
                int newhr = Hour -Increment;
                if (newhr < MinHour)
                    Hour = MaxHour;
                else
                    Hour = newhr;
            }
            if (MinBtn.IsChecked == true)
            {
                int newmin = Minute - Increment;
                if (newmin < MinMinute)
                    Minute = MaxMinute;
                else
                    Minute = newmin;
            }
            if (SecBtn.IsChecked == true)
            {
                int newsec = Second - Increment;
                if (newsec < MinSecond)
                    Second = MaxSecond;
                else
                    Second = newsec;
            }
            string str = GetStr(hour) + ":" + GetStr(minute) + ":" + GetStr(second);
            SetValue(ValueStrProperty, str);
        }



        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }


    /// <summary>
    /// Converter that puts "0" in front of any value whose ToString is one character long: 5 gives
    /// "05", while 5.5 and 12 are returned unchanged.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class DoubleValueConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string valuestr = value.ToString();
            if (valuestr.Length == 1)
            {
                return "0" + valuestr;
            }
            else
                return valuestr;
        }

        /// <summary>
        /// Parses the text back as an int, so "07" gives 7; null or text that fails to parse, such
        /// as "" or "ab", gives 0 instead of an error.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return int.Parse((string)value);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
