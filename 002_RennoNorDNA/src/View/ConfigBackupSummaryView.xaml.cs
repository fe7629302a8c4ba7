/*
 * Code-behind for a WPF user control whose only logic selects the whole content of a password box
 * or text box when it gains focus, so that typing replaces the old value.
 */
namespace RennoNor.DNA.View {
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// ConfigBackupSummaryView.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigBackupSummaryView : UserControl {
        public ConfigBackupSummaryView() {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
        }
        private void PasswordBox_GotFocus(object sender, RoutedEventArgs e) {
            // The sender is cast with as, so this handler assumes it is attached only to
            // PasswordBox controls.
            PasswordBox passwordBox = sender as PasswordBox;
            if (passwordBox.Password != null) {
                passwordBox.SelectAll();
            }
        }
        /// <summary>
        /// Selecting from 0 for Text.Length characters covers the whole text. Empty text gives an
        /// empty selection.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e) {
            TextBox textBox = sender as TextBox;
            if (textBox.Text != null) {
                textBox.SelectionStart = 0; //start position
                textBox.SelectionLength = textBox.Text.Length;
            }
        }
    }
}
