/*
 * Three WPF command holders each build their RelayCommand the first time their ICommand property
 * is read, then reuse it. The link command looks up a device by MAC in DDPDeviceCaches and opens
 * its web page in the background. The browse command lets the user pick a file and stores the path
 * in the row passed in. The delete command resets a user-defined MAC entry and is enabled only
 * while that entry has an address.
 */
using System;
using RennoNor.DNA.Common;
using System.Windows.Input;
using System.Windows;


namespace RennoNor.DNA.Command
{
    public class HyperLinkCommand
    {
        private RelayCommand<MacAddress> _linkCommand;
        public ICommand LinkCommand
        {
            get
            {
                if (_linkCommand == null)
                    _linkCommand = new RelayCommand<MacAddress>(o => this.LinkMethod(o));

                return _linkCommand;
            }
        }

        /// <summary>
        /// The cache is queried with the upper-case colon form from MacAddress.ToString; if no
        /// device comes back for that key, nothing is opened.
        /// </summary>
        private void LinkMethod(
             MacAddress deviceMAC)
        {
            Action<MacAddress> openWebPage = delegate(MacAddress mac)
            {
                try
                {
                    DDPDeviceInfo info = DDPDeviceCaches.Single.GetOneDevice(mac.ToString());
                    if (info != null)
                    {
                        using (System.Diagnostics.Process.Start(String.Format("http://{0}", info.DeviceIPV4.ToString() + ":" + info.WebPortNumber)))
                        { }
                    }
                }
                catch (Exception) { }
            };

            // BeginInvoke runs the lookup and browser start on a thread-pool thread with no
            // callback, so the command returns without waiting for them.
            openWebPage.BeginInvoke(deviceMAC, null, null);
        }
    }

    public class BrowseCommand
    {
        private RelayCommand<ReplyStatusInfo> _addFileCommand;
         public ICommand AddFileCommand
        {
            get
            {
                if (_addFileCommand == null)
                    _addFileCommand = new RelayCommand<ReplyStatusInfo>(o => this.BrowseFile(o));

                return _addFileCommand;
            }
        }

        private void BrowseFile(
              ReplyStatusInfo row)
        {
            Action<ReplyStatusInfo> browsePath = delegate(ReplyStatusInfo info)
            {
                Microsoft.Win32.OpenFileDialog myOpenDlg = new Microsoft.Win32.OpenFileDialog();
                myOpenDlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
                myOpenDlg.Multiselect = false;
                myOpenDlg.RestoreDirectory = true;
                myOpenDlg.Title = Application.Current.FindResource("FirmwareUpgrade_ChooseIMG") as string;
                bool? result = myOpenDlg.ShowDialog();
                if (result != null && (bool)result)
                {
                    info.FileNameOrURL = myOpenDlg.FileName;
                }
            };

            // Invoke runs synchronously on the thread that executed the command, so the modal
            // dialog opens there. Only an OK result (ShowDialog returning true) writes
            // FileNameOrURL; cancelling leaves the row unchanged.
            browsePath.Invoke(row);
        }

    }

    public class MyCommand
    {

        private RelayCommand<UserDefineMAC> _deleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                    _deleteCommand = new RelayCommand<UserDefineMAC>(o => this.DelUserDefineMAC(o), c => canExecute(c));

                return _deleteCommand;
            }
        }

        private void DelUserDefineMAC(
              UserDefineMAC userdefin)
        {
            Action<UserDefineMAC> delUserDefineMAC = delegate(UserDefineMAC define)
            {
                // Resetting to defaults clears the address, whose setter also clears IsChecked,
                // and canExecute then reports false for this entry.
                define.DescUserDefine = string.Empty;
                define.UserDefineMACAddress = string.Empty;
                define.UserDefineAddressCategory = UserDefineAddressCategoryMode.VMSClient;
                define.UserDefineMACAddressType = UserDefineMACAddressTypeMode.MAC;
            };

            // The reset runs on the command's own (UI) thread, where the bound entry is read.
            delUserDefineMAC(userdefin);
        }


        /// <summary>
        /// 击活确定的方法
        /// </summary>
        public bool canExecute(object o)
        {
            // Enabled only for a UserDefineMAC whose address is non-empty; null, another type or
            // an empty address disables the command.
            if (o == null)
                return false;
            if (o is UserDefineMAC)
            {
                UserDefineMAC entry = o as UserDefineMAC;
                if (!string.IsNullOrEmpty(entry.UserDefineMACAddress))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
