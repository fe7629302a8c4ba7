/*
 * Shows the discovered devices in a grid bound to the shared DDPDeviceCaches list, and opens one
 * modal wizard per button. FirmwareWizardDialog and RebootWizardDialog read the current selection
 * when they are constructed, so devices must be selected before the click.
 */
using System.Windows;
using System.Windows.Data;
using RennoNor.DNA.Common;

namespace RennoNor.DNA
{
    /// <summary>
    /// The devices found, and a button for each job on the selected ones.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Devices are added on pool threads, under SyncRoot.
            BindingOperations.EnableCollectionSynchronization(DDPDeviceCaches.Single.DeviceList, DDPDeviceCaches.Single.SyncRoot);
            deviceGrid.ItemsSource = DDPDeviceCaches.Single.DeviceList;
        }

        /// <summary>
        /// Shows a job's window over this one until it closes.
        /// </summary>
        private void Open(Window dialog)
        {
            dialog.Owner = this;
            // ShowDialog blocks until the dialog closes, so only one job window is open over the
            // main window at a time.
            dialog.ShowDialog();
        }

        private void BasicConfig_Click(object sender, RoutedEventArgs e)
        {
            Open(new BasicConfigWizardDialog());
        }

        private void ChangeAuth_Click(object sender, RoutedEventArgs e)
        {
            Open(new ChangeAuthWizardDialog());
        }

        private void Firmware_Click(object sender, RoutedEventArgs e)
        {
            // The same dialog class serves firmware upgrade and, with ConfigRenew, configuration
            // restore.
            Open(new FirmwareWizardDialog(ConfigTypeMode.FirmwareUpdate));
        }

        private void ConfigBackup_Click(object sender, RoutedEventArgs e)
        {
            Open(new ConfigBackupDialog());
        }

        private void ConfigRenew_Click(object sender, RoutedEventArgs e)
        {
            Open(new FirmwareWizardDialog(ConfigTypeMode.ConfigRenew));
        }

        private void Reboot_Click(object sender, RoutedEventArgs e)
        {
            Open(new RebootWizardDialog());
        }

        private void SynchTime_Click(object sender, RoutedEventArgs e)
        {
            Open(new SynchTimeWizardDialog());
        }

        private void SNMP_Click(object sender, RoutedEventArgs e)
        {
            Open(new SNMPConfig());
        }

        private void ASV_Click(object sender, RoutedEventArgs e)
        {
            Open(new ASVWizardDialog());
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            // The export window gets the grid itself, not the device list.
            Open(new ExportDeviceList(deviceGrid));
        }
    }
}
