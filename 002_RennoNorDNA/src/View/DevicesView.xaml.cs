/*
 * Code-behind for a WPF control that lists devices in deviceGrid with a search box. Each text
 * change stores the trimmed search text and then sets or clears a filter on the grid's default
 * collection view. The filter keeps ReplyStatusInfo rows whose model name, IP, MAC or serial
 * number contains the search text, ignoring case. A mouse-down on the grid clears its selection.
 */
namespace RennoNor.DNA.View {
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using RennoNor.DNA.Common;
    using System.ComponentModel;

    /// <summary>
    /// DevicesView.xaml 的交互逻辑
    /// </summary>
    public partial class DevicesView : UserControl {
        public DevicesView() {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
        }
        
        /// <summary>
        /// 根据搜索条件过滤内容
        /// </summary>
        string filter;
        /// <summary>
        /// 委托，实现过滤功能，会根据输入的过滤文字进行匹配，如不匹配，则该数据不会显示
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public bool deviceTextFilter(object o) {
            // Rows that are not ReplyStatusInfo are hidden.
            ReplyStatusInfo item = o as ReplyStatusInfo;
            if (item == null)
                return false;
            if (string.IsNullOrEmpty(filter))
                return true;
            // Both sides are lowercased, so the search "AB" matches the model "xaBc".
            filter = filter.ToLower();
            if (item.ModelName.ToLower().Contains(filter)) {
                return true;
            }
            else if (item.DeviceIP.ToString().ToLower().Contains(filter)) {
                return true;
            }
            else if (item.DeviceMAC.ToString().ToLower().Contains(filter)) {
                return true;
            }
            else if (item.SerialNumber != null && item.SerialNumber.ToLower().Contains(filter)) {
                return true;
            }
            else {
                return false;
            }
        }

        private void tx_Search_TextChanged(object sender, TextChangedEventArgs e) {
            ICollectionView view;
            if (sender == tx_SearchSDv) {
                view = System.Windows.Data.CollectionViewSource.GetDefaultView(this.deviceGrid.ItemsSource);
            }
            else {
                view = System.Windows.Data.CollectionViewSource.GetDefaultView(this.deviceGrid.ItemsSource);
            }

            // The field must be set before Filter is assigned, because assigning a filter
            // refreshes the view and calls deviceTextFilter, which reads this field.
            filter = ((TextBox)sender).Text.Trim();

            if (string.IsNullOrEmpty(filter)) {
                // A null Filter shows every row without calling the predicate.
                view.Filter = null;
            }
            else {
                view.Filter = deviceTextFilter;
            }
        }

        private void deviceGrid_MouseDown(object sender, MouseButtonEventArgs e) {
            // Clears every selected row when a MouseDown event reaches the grid.
            deviceGrid.SelectedItems.Clear();
        }
    }
}
