/*
 * Code-behind for the system time settings view, bound to a SetSystemTimeInfo DataContext. On load
 * it copies the time string and the DST start and end hour and minute strings into picker
 * controls. When the shared library singleton reports a system time result, the same copy runs on
 * the UI thread from that result, and the picker's time is written back into the DataContext.
 * Combo boxes are filled with fixed lists when they load: time zones, offsets, months and day
 * numbers. SysTimeZoneCollection builds the time zone entries, taking their display names from
 * application resources.
 */
using System.Windows;
using System.Windows.Controls;
using RennoNor.DNA.Common;
using RennoNor.DNA.Converter;
using System;
using System.Collections.Generic;
using RennoNor.DNA.DNALib;
using RennoNor.DNA.CustomCtl;
using System.Threading;
using System.Windows.Threading;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// SynchSetTimeView.xaml 的交互逻辑
    /// </summary>
    public partial class SynchSetTimeView : UserControl
    {
        /// <summary>
        /// Subscribed on the shared LibManager.mSingle while the view is loaded: UserControl_Loaded
        /// subscribes again after an unload, and UserControl_Unloaded removes it, which works
        /// because delegates with the same target and method compare equal.
        /// </summary>
        public SynchSetTimeView()
        {
            LibManager.mSingle.ShowSystemTimeResultEvent += new ShowSystemTimeResultEventHandler(mSingle_ShowSystemTimeResultEvent);
            InitializeComponent();
        }

        /// <summary>
        /// Does no UI work itself; it queues showResult on this view's Dispatcher, because WPF
        /// controls may only be touched from the thread that owns them.
        /// </summary>
        void mSingle_ShowSystemTimeResultEvent(SystemTimeResult result)
        {
            Action<SystemTimeResult> showResult = delegate(SystemTimeResult o)
            {
                Thread.Sleep(5);
                // Copies the reported time and DST start/end parts into the pickers, mirroring the
                // load-time copy in UserControl_Loaded.
                timepicker.ValueStr = o.SystemTime_Info.TimeStr;
                picker_start.HourStr = o.SystemTime_Info.DSTStartHour;
                picker_start.MinuteStr = o.SystemTime_Info.DSTStartMinute;

                picker_end.HourStr = o.SystemTime_Info.DSTEndHour;
                picker_end.MinuteStr = o.SystemTime_Info.DSTEndMinute;

                SetSystemTimeInfo info = this.DataContext as SetSystemTimeInfo;
                // Reads the value back from the picker rather than the result, so the DataContext
                // gets whatever the picker kept of the reported time string.
                info.SystemTime_Info.TimeStr = timepicker.ValueStr;

                // Keyboard focus moves to the server box only when NTP is enabled in the
                // DataContext.
                if (info.SystemTime_Info.NTPEnabled)
                {
                    txtServer.Focus();
                }
            };
            // BeginInvoke returns at once; the update runs later on the UI thread with result as
            // its argument.
            this.Dispatcher.BeginInvoke(showResult, result);
        }

        private void combo_TimeZone_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            // Each load creates a new SysTimeZoneCollection, so all 83 resource lookups run again
            // every time the combo box loads.
            cb.ItemsSource = (new SysTimeZoneCollection()).TimeZoneCollection;
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb.Text != null)
            {
                tb.SelectionStart = 0;
                tb.SelectionLength = tb.Text.Length;
            }
        }


        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // Takes focus on every text change, including changes set from code or bindings.
            tb.Focus();
        }

        /// <summary>
        /// Subscribes to the time results (once), then fills the pickers from the DataContext,
        /// which must be a SetSystemTimeInfo here.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps a single subscription: the constructor's handler plus
            // this one leaves one, and a reload after Unloaded restores it. Removing a handler
            // that isn't attached does nothing.
            LibManager.mSingle.ShowSystemTimeResultEvent -= new ShowSystemTimeResultEventHandler(mSingle_ShowSystemTimeResultEvent);
            LibManager.mSingle.ShowSystemTimeResultEvent += new ShowSystemTimeResultEventHandler(mSingle_ShowSystemTimeResultEvent);
            SetSystemTimeInfo info = this.DataContext as SetSystemTimeInfo;
            timepicker.ValueStr = info.SystemTime_Info.TimeStr;
            picker_start.HourStr = info.SystemTime_Info.DSTStartHour;
            picker_start.MinuteStr = info.SystemTime_Info.DSTStartMinute;

            picker_end.HourStr = info.SystemTime_Info.DSTEndHour;
            picker_end.MinuteStr = info.SystemTime_Info.DSTEndMinute;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches so the singleton stops calling into this view while it is out of the tree;
            // the delegate matches the added one by target and method.
            LibManager.mSingle.ShowSystemTimeResultEvent -= new ShowSystemTimeResultEventHandler(mSingle_ShowSystemTimeResultEvent);
        }

        private void com_offset_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            List<int> offsets = new List<int>();
            // Fixed choices 30, 60, 90 and 120, shown as plain numbers.
            offsets.AddRange(new int[] { 30, 60, 90, 120 });
            cb.ItemsSource = offsets;
        }

        private void com_endmonth_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            List<MonthFormat> lm = new List<MonthFormat>();
            // Builds months 1 to 12, each wrapped in MonthFormat for display.
            for (int i = 1; i <= 12; i++)
            {
                lm.Add(new MonthFormat(i));
            }
            cb.ItemsSource = lm;
        }

        private void com_startmonth_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            List<int> days = new List<int>();

            // The day list is 1 to 31 whatever month is chosen; each month change replaces the
            // start-day combo's items with a new list.
            int maxd = 31;

            for (int i = 1; i <= maxd; i++)
            {
                days.Add(i);
            }
            com_startdate.ItemsSource = days;
        }

        private void com_endmonth_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            List<int> days = new List<int>();

            // Same fixed 1 to 31 list for the end-day combo, rebuilt on every end-month change.
            int maxd = 31;

            for (int i = 1; i <= maxd; i++)
            {
                days.Add(i);
            }
            com_enddate.ItemsSource = days;
        }
    }


    public class SysTimeZoneCollection
    {
        public SysTimeZoneCollection()
        {
            // A new instance's field starts null, so this check always passes here and every
            // instance builds its own list.
            if (_timeZoneCollection == null)
            {
                _timeZoneCollection = new List<SysTimeZone>();
                // IDs run TimeZone_1 to TimeZone_83, so list index i-1 holds TimeZone_i.
                for (int i = 1; i <= 83; i++)
                {
                    String id = String.Format("TimeZone_{0}", i);
                    _timeZoneCollection.Add(new SysTimeZone(id));
                }
            }
        }

        List<SysTimeZone> _timeZoneCollection;
        public List<SysTimeZone> TimeZoneCollection
        {
            get
            {
                return _timeZoneCollection;
            }
            set
            {
                // The list can be replaced after construction, null included.
                _timeZoneCollection = value;
            }
        }

        public class SysTimeZone
        {
            public String TimeZoneID;
            private String _timeZoneName;

            public String TimeZoneName
            {
                get
                {
                    return _timeZoneName;
                }
            }

            public SysTimeZone(String id)
            {
                TimeZoneID = id;
                // TryFindResource returns null for a missing key instead of throwing; that entry
                // then gets an empty name and shows blank.
                Object existingResourceObject = Application.Current.TryFindResource(id);
                if (existingResourceObject != null)
                {
                    _timeZoneName = existingResourceObject.ToString();
                }
                else
                {
                    _timeZoneName = "";
                }
            }

            /// <summary>
            /// A combo box without a template or display path shows items through ToString, so this
            /// sets the visible text.
            /// </summary>
            public override string ToString()
            {
                return _timeZoneName;
            }
        }
    }
}
