/*
 * Code-behind for a WPF backup-settings control. It lets the user pick a destination folder with a
 * WinForms folder dialog, and fills cb_tftpIP with the machine's non-loopback local addresses. It
 * fills cb_nameFormat with one entry per BackupNameRuleMode value and selects all text in a
 * focused text box. Both combo boxes are filled in their Loaded handlers, which skip the work when
 * the box is already filled.
 */
namespace RennoNor.DNA.View {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Net;
    using RennoNor.DNA.Common;

    /// <summary>
    /// ConfigBackupView.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigBackupView : UserControl {
        public ConfigBackupView() {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
        }

        /// <summary>
        /// txt_Path changes only when the dialog returns OK, so cancelling keeps the previous path.
        /// The dialog description comes from an application resource and is null if that resource
        /// is not a string.
        /// </summary>
        private void bt_Choose_Click(object sender, RoutedEventArgs e) {
            System.Windows.Forms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog();
            folder.ShowNewFolderButton = true;
            folder.Description = Application.Current.FindResource("ConfigBackup_SelectPath") as string;
            System.Windows.Forms.DialogResult res = folder.ShowDialog();
            if ((System.Windows.Forms.DialogResult.OK == res)) {
                this.txt_Path.Text = folder.SelectedPath;
            }
        }

        private void cb_tftpIP_Loaded(object sender, RoutedEventArgs e) {
            // Loaded can fire again when the control is reloaded: the list is built once.
            if (this.cb_tftpIP.Items.Count > 0) {
                return;
            }
            List<IPAddress> addressList = MyIPAddress.GetAllLocalAddresses();

            // The first non-loopback address, in the order GetAllLocalAddresses returns them,
            // becomes the default selection. It is null when only loopback addresses exist, and
            // then nothing is selected.
            IPAddress address = addressList.Where(o => !IPAddress.IsLoopback(o)).FirstOrDefault();

            foreach (IPAddress ipAddress in addressList) {
                if (IPAddress.IsLoopback(ipAddress)) {
                    continue;
                }
                // Items are stored as strings, so the default is selected below by its string
                // form, which equals the added item.
                this.cb_tftpIP.Items.Add(ipAddress.ToString());
            }

            if (address != null) {
                this.cb_tftpIP.SelectedItem = address.ToString();
            }
        }

        private void cb_nameFormat_Loaded(object sender, RoutedEventArgs e) {
            // The null check keeps the list from being rebuilt when the control reloads. Each enum
            // name is parsed back to its value: an enum with three names yields three
            // NameRuleObject entries, in the order Enum.GetNames returns them.
            if (this.cb_nameFormat.ItemsSource == null) {
                string[] names = Enum.GetNames(typeof(BackupNameRuleMode));
                List<NameRuleObject> rules = new List<NameRuleObject>();
                foreach (string name in names) {
                    NameRuleObject rule = new NameRuleObject();
                    rule.rulemode = (BackupNameRuleMode)Enum.Parse(typeof(BackupNameRuleMode), name);
                    rules.Add(rule);
                }
                this.cb_nameFormat.ItemsSource = rules;
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e) {
            TextBox textBox = sender as TextBox;
            // Same whole-text selection as in the summary view: start 0 with length Text.Length.
            if (textBox.Text != null) {
                textBox.SelectionStart = 0; //start position
                textBox.SelectionLength = textBox.Text.Length;
            }
        }
    }
}
