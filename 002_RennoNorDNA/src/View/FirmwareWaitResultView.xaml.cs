/*
 * Two result views, one for firmware reply items and one for authentication-change results, each
 * let a search box filter its result grid. Typing stores the trimmed text in the view's filter
 * field and then either clears the grid's default collection view filter or installs
 * deviceTextFilter, which the view calls once per item. An item matches case-insensitively on
 * model name, IP, MAC or the status text its converter produces. The two classes have the same
 * shape but share no state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RennoNor.DNA.Converter;
using System.ComponentModel;
using RennoNor.DNA.Common;
using RennoNor.DNA.CustomCtl;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// FirmwareWaitResultView.xaml 的交互逻辑
    /// </summary>
    public partial class FirmwareWaitResultView : UserControl
    {
        public FirmwareWaitResultView()
        {
            InitializeComponent();
        }

        private String filter;

        public bool deviceTextFilter(object o)
        {
            ReplyStatusInfo info = o as ReplyStatusInfo;

            if (info == null) return false;

            // 文字框为空时全匹配
            if (String.IsNullOrWhiteSpace(filter)) return true;
            // Lowercases the shared field in place, so later calls get it already lowercased; each
            // item field is lowercased separately below.
            filter = filter.ToLower();

            // 捕获设备状态
            ReplyStateConvert replyconvert = new ReplyStateConvert();
            // Calls the converter's multi-value Convert directly with the item and its IsExecuting
            // flag to get a status string, so typing a status word can match it.
            String replystate = replyconvert.Convert(new object[] { info, info.IsExecuting }, typeof(ReplyStatusInfo), null, null).ToString();

            // 输入的搜索文字，忽略其大小写格式再搜索
            if (info.ModelName.ToLower().Contains(filter) || info.DeviceIP.ToString().ToLower().Contains(filter) || info.DeviceMAC.ToString().ToLower().Contains(filter) || replystate.ToLower().Contains(filter))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void tx_Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            ICollectionView view;
            if (sender == tx_SearchSDv)
            {
                view = System.Windows.Data.CollectionViewSource.GetDefaultView(resultGrid.ItemsSource);
            }
            else
            {
                view = System.Windows.Data.CollectionViewSource.GetDefaultView(resultGrid.ItemsSource);
            }

            // Trimming means "  abc " filters as "abc", and a box holding only spaces removes the
            // filter.
            filter = (sender as TextBox).Text.Trim();
            if (String.IsNullOrWhiteSpace(filter))
            {
                view.Filter = null;
            }
            else
            {
                // Setting Filter makes the view re-check every item; each later keystroke sets it
                // again, which re-runs the check with the new text.
                view.Filter = deviceTextFilter;
            }
        }
    }

    /// <summary>
    /// ChangeAuthResultView.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeAuthResultView : UserControl
    {
        public ChangeAuthResultView()
        {
            InitializeComponent();
        }

        private String filter;

        /// <summary>
        /// Same matching rules as the firmware view, applied to Execution_Status_Result items and
        /// their executed-state text.
        /// </summary>
        public bool deviceTextFilter(object o)
        {
            Execution_Status_Result info = o as Execution_Status_Result;

            if (info == null) return false;

            // 文字框为空时全匹配
            if (String.IsNullOrWhiteSpace(filter)) return true;
            filter = filter.ToLower();

            // 捕获设备状态
            ExecutedStateConvert executedconvert = new ExecutedStateConvert();
            // The status text comes from ExecutedStateConvert, fed the item and its IsExecuting
            // flag.
            String executestate = executedconvert.Convert(new object[] { info, info.IsExecuting }, typeof(Execution_Status_Result), null, null).ToString();

            // 输入的搜索文字，忽略其大小写格式再搜索
            if (info.ModelName.ToLower().Contains(filter) || info.DeviceIP.ToString().ToLower().Contains(filter) || info.DeviceMAC.ToString().ToLower().Contains(filter) || executestate.ToLower().Contains(filter))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void tx_Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            ICollectionView view;
            if (sender == tx_SearchSDv)
            {
                view = System.Windows.Data.CollectionViewSource.GetDefaultView(resultGrid.ItemsSource);
            }
            else
            {
                view = System.Windows.Data.CollectionViewSource.GetDefaultView(resultGrid.ItemsSource);
            }

            // A blank or whitespace-only box clears the filter below, so every result shows again.
            filter = (sender as TextBox).Text.Trim();
            if (String.IsNullOrWhiteSpace(filter))
            {
                view.Filter = null;
            }
            else
            {
                view.Filter = deviceTextFilter;
            }
        }
    }
}
