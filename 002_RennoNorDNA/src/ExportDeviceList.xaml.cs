/*
 * Window that writes the rows of a device DataGrid to a plain-text file as a table of
 * '|'-separated, space-padded cells. The OK button is enabled only while the file name box is not
 * blank, and the browse button fills that box from a save dialog. On OK, a header line is built
 * from the grid's column titles, followed by a dashed line and then one line per DDPDeviceInfo in
 * the grid's ItemsSource. The file is then created or overwritten and the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RennoNor.DNA.Common;
using System.IO;

namespace RennoNor.DNA
{
    /// <summary>
    /// ExportDeviceList.xaml 的交互逻辑
    /// </summary>
    public partial class ExportDeviceList : Window
    {
        DataGrid devicegrid;
        /// <summary>
        /// Cell widths in display columns: IPv6 columns get 40 and all others get 30; AddText pads
        /// to these widths but does not cut longer text.
        /// </summary>
        int minlenght=30;
        int ipv6lenght = 40;

        public ExportDeviceList(DataGrid _devicegrid)
        {
            InitializeComponent();
            devicegrid = _devicegrid;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder rowtxt = new StringBuilder();
            StringBuilder rowtemp = new StringBuilder();
            StringBuilder linetemp = new StringBuilder();
            foreach (var col in devicegrid.Columns)
            {

                if (col.Header != null)
                {
                    string str = col.Header.ToString();
                    // The dashes after each '|' match the cell width: 40 for IPv6 headers, 30 for
                    // the rest.
                    if (str.StartsWith("IPv6"))
                    {
                        this.AddText(str, rowtemp, ipv6lenght);
                        linetemp.Append("|----------------------------------------");
                    }
                    else
                    {
                        this.AddText(str, rowtemp,minlenght);
                        linetemp.Append("|------------------------------");
                    }
                }
            }

            rowtemp.Append("|");
            rowtxt.AppendLine(rowtemp.ToString());
            rowtxt.AppendLine(linetemp.ToString());
            string tempstr = string.Empty;

            // Row cells come in this fixed order of 13 fields, not from the grid's columns, so the
            // header line lines up only if the grid shows the same columns in the same order.
            foreach (var item in devicegrid.ItemsSource)
            {
                var itemstr = new StringBuilder();
                var deviceinfo = item as DDPDeviceInfo;

                #region data
                // The status and DHCP text are looked up by key in the application resources; DHCP
                // counts as enabled only when it equals 1.
                if (deviceinfo.IsOnline)
                    tempstr = Application.Current.FindResource("Alarm_online").ToString();
                else
                    tempstr = Application.Current.FindResource("Alarm_offline").ToString();
                this.AddText(tempstr, itemstr,minlenght);

                tempstr = deviceinfo.ModelName;
                this.AddText(tempstr, itemstr, minlenght);

                tempstr = deviceinfo.ProductCategory;
                this.AddText(tempstr, itemstr, minlenght);

                tempstr = deviceinfo.ProductName;
                this.AddText(tempstr, itemstr, minlenght);

                tempstr = deviceinfo.DeviceMAC.ToString();
                this.AddText(tempstr, itemstr, minlenght);

                tempstr = deviceinfo.DeviceIP.ToString();
                this.AddText(tempstr, itemstr, minlenght);

                tempstr = deviceinfo.DeviceIPv6Address.ToString();
                this.AddText(tempstr, itemstr, ipv6lenght);

                tempstr = deviceinfo.DateTime.ToString();
                this.AddText(tempstr, itemstr, minlenght);

                tempstr = deviceinfo.PortNumber.ToString();
                this.AddText(tempstr, itemstr, minlenght);

                tempstr = deviceinfo.FWVersion != null ? deviceinfo.FWVersion.ToString():"";
                this.AddText(tempstr, itemstr, minlenght);

                tempstr = deviceinfo.HardwareVersion != null ? deviceinfo.HardwareVersion.ToString() : "";
                this.AddText(tempstr, itemstr, minlenght);

                tempstr = deviceinfo.SerialNumber != null ? deviceinfo.SerialNumber.ToString() : "";
                this.AddText(tempstr, itemstr, minlenght);

                if (deviceinfo.DHCP == 1)
                    tempstr = Application.Current.FindResource("BasicConfig_DHCPEnable").ToString();
                else
                    tempstr = Application.Current.FindResource("BasicConfig_DHCPDisable").ToString();
                this.AddText(tempstr, itemstr, minlenght);
                #endregion

                itemstr.Append("|");
                rowtxt.AppendLine(itemstr.ToString());
            }

            // FileMode.Create overwrites any existing file of that name.
            FileStream filestream = new FileStream(filename.Text, FileMode.Create); 
            StreamWriter writer = new StreamWriter(filestream);

            writer.Write( rowtxt.ToString());
            writer.Close();
            filestream.Close();
            this.Close();
        }

        /// <summary>
        /// Pads by byte count in the system's default code page, not by character count, so a
        /// character that takes two bytes there also takes two columns. ASCII "AB" with width 30
        /// gets 28 spaces, while two double-byte characters give 4 bytes, so datalen is 2 + 30 - 4
        /// = 28 and they get 26 spaces.
        /// </summary>
        private void AddText(string text, StringBuilder rowstr, int totallenght)
        {
            byte[] data = Encoding.Default.GetBytes(text);
            var datalen = text.Length + totallenght - data.Length;
            var middelstr = text.PadRight(datalen);
          
            rowstr.AppendFormat("|{0}", middelstr);
        }


        private void browser_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = "txt"; // Default file extension
            dlg.Filter = "Inventory List(*.txt)|*.txt";
            dlg.FileName = "Inventory List.txt";
       
            // ShowDialog returns true only when the user confirms; setting filename.Text raises
            // TextChanged, which enables the OK button.
            if (dlg.ShowDialog().Value)
            {
                filename.Text = dlg.FileName;
            }
        }

        private void filename_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(filename.Text))
                btnOK.IsEnabled = true;
            else
                btnOK.IsEnabled = false;
        }
    }
}
