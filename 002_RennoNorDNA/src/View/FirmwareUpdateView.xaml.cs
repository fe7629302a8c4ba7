/*
 * Code-behind for the firmware update view. It lets the user pick an image file and fills the
 * cb_tftpIP list with this machine's non-loopback IP addresses. Choosing an address in that list
 * briefly binds UDP port 69 on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RennoNor.DNA.DNALib;
using RennoNor.DNA.Common;
using System.Net;
using System.Net.Sockets;
namespace RennoNor.DNA.View
{
    /// <summary>
    /// FirmwareUpdateView.xaml 的交互逻辑
    /// </summary>
    public partial class FirmwareUpdateView : UserControl
	{
		public FirmwareUpdateView()
		{
			this.InitializeComponent();
		}

		private void bt_Choose_Click(object sender, RoutedEventArgs e)
		{
            // The dialog opens in the application's base directory and accepts one file; the
            // chosen path goes into tx_file.
            var ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.InitialDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            ofd.Multiselect = false;
            ofd.RestoreDirectory = true;
            ofd.Title = Application.Current.FindResource("FirmwareUpgrade_ChooseIMG") as string;

            if (ofd.ShowDialog() == true)
            {
                this.tx_file.Text = ofd.FileName;
            }
		}

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires again when the view is shown again: the list is built once.
            if (cb_tftpIP.Items.Count > 0)
                return;
            List<IPAddress> list = MyIPAddress.GetAllLocalAddresses();
            // The first non-loopback address becomes the default selection; when there is none,
            // the list stays empty and nothing is selected.
            IPAddress defaultip = list.FirstOrDefault(o => !IPAddress.IsLoopback(o));
            foreach (IPAddress ip in list)
            {
                if (IPAddress.IsLoopback(ip))
                    continue;
                cb_tftpIP.Items.Add(ip.ToString());
            }
            if (defaultip != null)
            {
                cb_tftpIP.SelectedItem = defaultip.ToString();
            }
        }

        private void cb_tftpIP_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MyIPAddress serverip = MyIPAddress.Parse(this.cb_tftpIP.SelectedItem as string);
            UdpClient wizardServer = null;
            try
            {
                // Port 69 is the standard TFTP port. The socket is opened and closed at once, and
                // any exception, such as the port already being in use, is dropped, so the
                // selection stays as chosen.
                IPEndPoint endpoint = new IPEndPoint(serverip, 69);
                //创建UDP类型套接字
                wizardServer = new UdpClient(endpoint);
                wizardServer.Close();
            }
            catch
            {
            }
        }

        private void cb_tftpIP_LostFocus(object sender, RoutedEventArgs e)
        {
        }
    }
}
