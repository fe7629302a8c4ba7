/*
 * Code-behind for the firmware summary view; its focus handlers select a box's entire content on
 * focus, so typing replaces the old value instead of adding to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// Interaction logic for FirmwareSummaryView.xaml
    /// </summary>
    public partial class FirmwareSummaryView : UserControl
    {
        public FirmwareSummaryView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// SelectAll covers the whole password, so the first keystroke replaces it.
        /// </summary>
        private void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            PasswordBox b = sender as PasswordBox;

            if (b.Password != null)
            {
                // cursor in textbox control
                b.SelectAll();
            }
        }

        /// <summary>
        /// Selection from 0 to the text length covers everything; for "admin" that is start 0,
        /// length 5.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox b = sender as TextBox;

            if (b.Text != null)
            {
                // cursor in textbox control
                b.SelectionStart = 0;
                b.SelectionLength = b.Text.Length;

            }
        }
    }
}
