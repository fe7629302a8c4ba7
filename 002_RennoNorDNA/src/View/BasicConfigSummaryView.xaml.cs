/*
 * Code-behind for the basic configuration summary control; its only logic selects the whole
 * content of a password or text box when it gains focus, so typing replaces the old value.
 */
using System.Windows;
using System.Windows.Controls;
using RennoNor.DNA.Common;
using RennoNor.DNA.Converter;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// BasicConfigSummaryView.xaml 的交互逻辑
    /// </summary>
    public partial class BasicConfigSummaryView : UserControl
    {
        public BasicConfigSummaryView()
        {
            InitializeComponent();
        }

        private void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            PasswordBox pb = sender as PasswordBox;
            if (pb.Password != null)
            {
                pb.SelectAll();
            }
        }

        /// <summary>
        /// Selection starts at 0 and spans the text length, so for "abc" start is 0 and length is
        /// 3.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb.Text != null)
            {
                tb.SelectionStart = 0;
                tb.SelectionLength = tb.Text.Length;
            }
        }
    }
}
