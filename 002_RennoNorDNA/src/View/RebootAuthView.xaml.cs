/*
 * Code-behind for a device list view that selects a field's whole text when it gets focus and
 * filters the device grid by search text. The text-changed handler stores the trimmed search text
 * in a shared field, then sets or clears the filter on the grid's default collection view. The
 * view then calls the predicate, which reads that field, for each item.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RennoNor.DNA.Common;
using System.ComponentModel;
using RennoNor.DNA.Converter;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// RebootAuthView.xaml 的交互逻辑
    /// </summary>
    public partial class RebootAuthView : UserControl
    {
        /// <summary>
        /// Current search text, shared between the text-changed handler and the predicate.
        /// </summary>
        private string filter = "";

        public RebootAuthView()
        {
            InitializeComponent();
         
        }      
        /// <summary>
        /// Selecting everything on focus lets typing replace the old value.
        /// </summary>
        private void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            PasswordBox pasBox = sender as PasswordBox;
            if (pasBox.Password != null)
                pasBox.SelectAll();
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox.Text != null)
            {
                textBox.SelectionStart = 0;
                textBox.SelectionLength = textBox.Text.Length;
            }
        }

        /// <summary>
        /// Case-insensitive substring match over model name, IP, MAC, reboot-support text and
        /// serial number; for example, filter "192.168" keeps a device whose IP is 192.168.1.5.
        /// </summary>
        public bool deviceTextFilter(object o)
        {
            Execution_Status_Result device = o as Execution_Status_Result;
            if (device == null) return false;
            else if (string.IsNullOrWhiteSpace(filter)) return true;
            else
            {
                // Lowercases the stored field itself, matching the lowercased device values below.
                filter = filter.ToLower();
                FunctionConverter convert = new FunctionConverter();
                // Matches the reboot flag through the converter's output rather than the raw
                // boolean.
                string SupportReboot = convert.Convert(device.OptionFunction.IsSupportReboot, typeof(bool), null, null).ToString();
                // Only the serial number is null-checked; a null model name, IP or MAC would
                // throw.
                if (device.ModelName.ToLower().Contains(filter) ||
                    device.DeviceIP.ToString().ToLower().Contains(filter) ||
                    device.DeviceMAC.ToString().ToLower().Contains(filter) ||
                    SupportReboot.ToLower().Contains(filter) ||
                    (device.SerialNumber != null && device.SerialNumber.ToLower().Contains(filter)))
                    return true;
                else
                    return false;
            }
        }

        private void tx_Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            ICollectionView dataView;
            if (sender == tx_SearchSDv)
            {
                dataView = CollectionViewSource.GetDefaultView(deviceGrid.ItemsSource);
            }
            else
            {
                dataView = CollectionViewSource.GetDefaultView(deviceGrid.ItemsSource);
            }

            // Must be stored before the filter is assigned, because the predicate reads it.
            filter = ((TextBox)sender).Text.Trim();
            if (string.IsNullOrWhiteSpace(filter))
            {
                // A null filter shows every item without calling the predicate.
                dataView.Filter = null;
            }
            else
            {
                dataView.Filter = deviceTextFilter;
            }
        }
    }
}
