using System.Windows;
using System.Windows.Controls;
using RennoNor.DNA.Common;
using System;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// BasicGeneralConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class BasicGeneralConfigView : UserControl
    {
        public BasicGeneralConfigView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DHCP codes: 0 means no DHCP, 1 DHCP and 2 BootP. Any other value leaves all three radios
        /// unchecked. DHCPv6 checks one of the two IPv6 mode radios.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            BasicConfigParam param = this.DataContext as BasicConfigParam;
            if (param != null)
            {
                if (param.DHCP == 0)
                {
                    // Checking a radio raises radioNoneDHCP_Checked, which writes the same code
                    // back to param.
                    radioNoneDHCP.IsChecked = true;
                }
                if (param.DHCP == 1)
                {
                    radioDHCP.IsChecked = true;
                }
                if (param.DHCP == 2)
                {
                    radioBooTP.IsChecked = true;
                }
                if (param.DHCPv6)
                {
                    radioDHCP6.IsChecked = true;
                }
                else
                {
                    radioNoneDHCP6.IsChecked = true;
                }
            }
        }
        
        /// <summary>
        /// Shared Checked handler of all three IPv4 mode radios and both IPv6 ones. It tells them
        /// apart by Name, so renaming one in the XAML breaks its mapping.
        /// </summary>
        private void radioNoneDHCP_Checked(object sender, RoutedEventArgs e)
        {
            BasicConfigParam param = this.DataContext as BasicConfigParam;
            RadioButton rb = sender as RadioButton;
            if (rb.IsChecked.Value)
            {
                if (rb.Name == "radioNoneDHCP")
                {
                    param.DHCP = 0;
                }

                if (rb.Name == "radioDHCP")
                {
                    param.DHCP = 1;           
                }

                if (rb.Name == "radioBooTP")
                {
                    param.DHCP = 2;
                }

                if (rb.Name == "radioNoneDHCP6")
                {
                    param.DHCPv6 = false;
                }

                if (rb.Name == "radioDHCP6")
                {
                    param.DHCPv6 = true;
                }
            }          
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb.Text != null)
            {
                tb.SelectionStart = 0;
                tb.SelectionLength = tb.Text.Length;
            }
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BasicConfigParam param = this.DataContext as BasicConfigParam;
            // Nothing happens when the DataContext is not a BasicConfigParam.
            if (param == null) return;
            if (String.IsNullOrEmpty(param.Error))
            {
            }
        }
    }
}
