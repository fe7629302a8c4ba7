using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RennoNor.DNA.Common;
namespace RennoNor.DNA.View
{
    /// <summary>
    /// SynchTimeDeviceView.xaml 的互動邏輯
    /// </summary>
    public partial class SynchTimeDeviceView : UserControl
    {
        /// <summary>
        /// Holds the trimmed search text that deviceTextFilter reads for every item the view tests,
        /// so it must be set before Filter is assigned.
        /// </summary>
        private string filter;      

        public SynchTimeDeviceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Predicate for the grid's collection view. It always hides items that are not
        /// DDPDeviceInfo, and shows every device when the filter is empty. Otherwise it matches a
        /// case-insensitive substring of model, IP, MAC, time or serial number.
        /// </summary>
        public bool deviceTextFilter(object o)
        {
            //check an item if meet the textbox text require
            DDPDeviceInfo device = o as DDPDeviceInfo;
            if (device == null)
                return false;
            else if (string.IsNullOrEmpty(filter))
                return true;

            // The lowercased text is stored back into the field. Later calls leave it unchanged.
            filter = filter.ToLower();
            if (device.ModelName.ToLower().Contains(filter) ||
                device.DeviceIP.ToString().ToLower().Contains(filter) ||
                device.DeviceMAC.ToString().ToLower().Contains(filter) ||
                device.DateTime.ToLower().Contains(filter) ||
                ((device.SerialNumber != null) && device.SerialNumber.ToLower().Contains(filter))
                )
                return true;
            else
                return false;
        }

        /// <summary>
        ///  Listen the event when a searchbox text changed.
        ///  The event handler can handle two sender, SearchBox TextBox and Window TextBox 
        ///  And the search strings are same between two search textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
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

            // This must come first, because assigning Filter refreshes the view and runs the
            // predicate at once.
            filter = ((TextBox)sender).Text.Trim();

            if (string.IsNullOrEmpty(filter))
            {
                // A null Filter turns filtering off instead of running the predicate on each item.
                view.Filter = null;
            }
            else
            {
                view.Filter = deviceTextFilter;
            }
        }
    }
}
