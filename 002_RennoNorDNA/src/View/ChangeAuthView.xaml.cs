/*
 * Filters the device grid from a search box and selects field contents on focus. Each text change
 * stores the trimmed text in filter, then sets or clears deviceTextFilter as the predicate of the
 * grid's default collection view. The predicate lowercases the text and looks for it in the model
 * name, IP, MAC or serial number. Password and text boxes select their whole content when focused.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;

using RennoNor.DNA.Converter;
using RennoNor.DNA.Common;
using RennoNor.DNA.CustomCtl;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// Interaction logic for ChangeAuthView.xaml
    /// </summary>
    public partial class ChangeAuthView : UserControl
    {
        /// <summary>
        /// Set by tx_Search_TextChanged and read by deviceTextFilter for every item the view
        /// checks.
        /// </summary>
        private string filter;
        public ChangeAuthView()
        {
            InitializeComponent();            
        }

        public bool deviceTextFilter(object o)
        {            
            Execution_Status_Result er = o as Execution_Status_Result;
            // Items of any other type are hidden while a filter is active.
            if (er == null) return false;

            // An empty search lets every device through.
            if (string.IsNullOrWhiteSpace(filter)) return true;

            filter = filter.ToLower();

            
            // SerialNumber is null-checked, so a device without one is judged on the other fields
            // alone. For example, "ab12" matches serial "AB12345".
            if (er.ModelName.ToLower().Contains(filter) ||
                er.DeviceIP.ToString().ToLower().Contains(filter) ||
                er.DeviceMAC.ToString().ToLower().Contains(filter) ||                
                (er.SerialNumber != null && er.SerialNumber.ToLower().Contains(filter)))
                return true;            
            else
                return false;
        }

        private void tx_Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            ICollectionView view;
            if (sender == tx_SearchSDv)
            {
                view = CollectionViewSource.GetDefaultView(deviceGrid.ItemsSource);
            }
            else
            {
                view = CollectionViewSource.GetDefaultView(deviceGrid.ItemsSource);
            }

            // With trimming, a box holding only spaces clears the filter below.
            filter = ((TextBox)sender).Text.Trim();

            if (string.IsNullOrWhiteSpace(filter))
            {
                // A null Filter shows every device again.
                view.Filter = null;
            }
            else
            {
                view.Filter = deviceTextFilter;
            }
        }

        private void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            PasswordBox pwd = sender as PasswordBox;
            if (pwd.Password != null)
            {
                // Selecting everything on focus lets typing replace the stored password.
                pwd.SelectAll();
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tx = sender as TextBox;

            if (tx.Text != null)
            {
                // Selects the whole text from index 0 so new input overwrites it.
                tx.SelectionStart = 0;
                tx.SelectionLength = tx.Text.Length;
            }
        }
    }
}
