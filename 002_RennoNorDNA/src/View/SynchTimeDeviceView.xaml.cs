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
            DDPDeviceInfo foo = o as DDPDeviceInfo;
            if (foo == null)
                return false;
            else if (string.IsNullOrEmpty(filter))
                return true;

            // The lowercased text is stored back into the field. Later calls leave it unchanged.
            filter = filter.ToLower();
            if (foo.ModelName.ToLower().Contains(filter) ||
                foo.DeviceIP.ToString().ToLower().Contains(filter) ||
                foo.DeviceMAC.ToString().ToLower().Contains(filter) ||
                foo.DateTime.ToLower().Contains(filter) ||
                ((foo.SerialNumber != null) && foo.SerialNumber.ToLower().Contains(filter))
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
            ICollectionView cvTasks;
            if (sender == tx_SearchSDv)
            {
                cvTasks = CollectionViewSource.GetDefaultView(deviceGrid.ItemsSource);
            }
            else
            {
                cvTasks = CollectionViewSource.GetDefaultView(deviceGrid.ItemsSource);
            }

            // This must come first, because assigning Filter refreshes the view and runs the
            // predicate at once.
            filter = ((TextBox)sender).Text.Trim();

            if (string.IsNullOrEmpty(filter))
            {
                // A null Filter turns filtering off instead of running the predicate on each item.
                cvTasks.Filter = null;
            }
            else
            {
                cvTasks.Filter = deviceTextFilter;
            }
        }
    }
}
