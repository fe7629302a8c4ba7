using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RennoNor.DNA.Common;
using RennoNor.DNA.Converter;
namespace RennoNor.DNA.View
{
    /// <summary>
    /// RebootWaitResultView.xaml 的互動邏輯
    /// </summary>
    public partial class RebootWaitResultView : UserControl
    {
        private string filter;
        public RebootWaitResultView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Predicate for the result grid's view. It hides items that are not
        /// Execution_Status_Result, and shows all of them when the filter is whitespace-only. It
        /// matches a lowercase substring of model, IP, MAC or the status text from
        /// ExecutedStateConvert.
        /// </summary>
        public bool deviceTextFilter(object o)
        {
            //check an item if meet the textbox text require
            Execution_Status_Result device = o as Execution_Status_Result;
            if (device == null)
                return false;
            else if (string.IsNullOrWhiteSpace(filter))
                return true;
            
            filter = filter.ToLower();
            // A new converter is built on each call. Convert receives the item and its IsExecuting
            // flag as its two values.
            ExecutedStateConvert execStatuconv = new ExecutedStateConvert();
            string execStatus = execStatuconv.Convert(new object[] { device, device.IsExecuting }, typeof(Execution_Status_Result), null, null).ToString();

            if (device.ModelName.ToLower().Contains(filter) ||
                device.DeviceIP.ToString().ToLower().Contains(filter) ||
                device.DeviceMAC.ToString().ToLower().Contains(filter) ||
                execStatus.ToLower().Contains(filter)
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
                view = CollectionViewSource.GetDefaultView(resultGrid.ItemsSource);
            }
            else
            {
                view = CollectionViewSource.GetDefaultView(resultGrid.ItemsSource);
            }

            // This is stored before Filter is assigned, because assigning Filter refreshes the
            // view and calls deviceTextFilter immediately.
            filter = ((TextBox)sender).Text.Trim();

            // This uses the same whitespace test as deviceTextFilter. A null Filter turns
            // filtering off.
            if (string.IsNullOrWhiteSpace(filter))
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
