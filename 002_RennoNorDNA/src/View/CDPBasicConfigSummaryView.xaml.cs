/*
 * Code-behind for a summary view whose only logic selects all of a password box's content on
 * focus, so typing replaces the old password.
 */
using System.Windows.Controls;
using System.Windows;


using RennoNor.DNA.Converter;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// Interaction logic for CDPBasicConfigSummaryView.xaml
    /// </summary>
    public partial class CDPBasicConfigSummaryView : UserControl
    {
        public CDPBasicConfigSummaryView()
        {
            InitializeComponent();
                        
        }

        /// <summary>
        /// The sender is cast with as, so the handler expects to be attached to a PasswordBox.
        /// </summary>
        private void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            PasswordBox pwd = sender as PasswordBox;
            if (pwd.Password != null)
            {
                pwd.SelectAll();
            }
        }
    }
}
