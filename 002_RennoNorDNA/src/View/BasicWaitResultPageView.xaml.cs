/*
 * Filters the result grid from a search box. Each text change stores the trimmed text in the
 * filter field, then installs or clears deviceTextFilter as the predicate of the grid's default
 * collection view. The predicate lowercases the stored text and looks for it inside the model
 * name, IP, MAC or status text of each Execution_Status_Result.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;

using RennoNor.DNA.CustomCtl;
using RennoNor.DNA.Common;
using RennoNor.DNA.Converter;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// Interaction logic for BasicWaitResultPageView.xaml
    /// </summary>
    public partial class BasicWaitResultPageView : UserControl
    {
        /// <summary>
        /// Search text shared by two members: the TextChanged handler sets it and deviceTextFilter
        /// reads it for each item.
        /// </summary>
        private string filter;
        public BasicWaitResultPageView()
        {
            InitializeComponent();
        }

        public bool deviceTextFilter(object o)
        {
            // object 轉型檢查
            Execution_Status_Result er = o as Execution_Status_Result;
            // Items of any other type are hidden while a filter is active.
            if (er == null) return false;

            // 未填入關鍵字，return true
            if (string.IsNullOrWhiteSpace(filter)) return true;

            // 轉小寫
            filter = filter.ToLower();

            // 處理欄位
            ExecutedStateConvert converter = new ExecutedStateConvert();
            // Builds the status text from the record and its IsExecuting flag with
            // ExecutedStateConvert, so it can be searched like the other fields.
            string execution_Status = converter.Convert(new object[] { er, er.IsExecuting }, typeof(Execution_Status_Result), null, null).ToString();
            // A match in any one field is enough. For example, "192.168" keeps a record whose
            // DeviceIP prints as 192.168.1.10.
            if (er.ModelName.ToLower().Contains(filter) ||
                er.DeviceIP.ToString().ToLower().Contains(filter) ||
                er.DeviceMAC.ToString().ToLower().Contains(filter) ||
                execution_Status.ToLower().Contains(filter))
                return true;
            else
                return false;
        }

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

            // With trimming, " abc " searches as "abc", and a box holding only spaces clears the
            // filter.
            filter = ((TextBox)sender).Text.Trim();

            if (string.IsNullOrWhiteSpace(filter))
            {
                // A null Filter shows every item again.
                view.Filter = null;
            }
            else
            {
                // Assigning Filter makes the view run deviceTextFilter on each item and refresh.
                view.Filter = deviceTextFilter;
            }
        }
    }
}
