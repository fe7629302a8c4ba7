/*
 * Code-behind for a general settings view that selects all text in a text box when it gains focus,
 * so new input overwrites the old value.
 */
using System.Windows.Controls;
using System.Windows;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// Interaction logic for CDPBasicGeneralConfigView.xaml
    /// </summary>
    public partial class CDPBasicGeneralConfigView : UserControl
    {
        public CDPBasicGeneralConfigView()
        {
            InitializeComponent();   
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tx = sender as TextBox;

            if (tx.Text != null)
            {
                tx.SelectionStart = 0;
                tx.SelectionLength = tx.Text.Length;
            }
        }
    }
}
