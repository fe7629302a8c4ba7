/*
 * WPF user control whose constructor only builds the visual tree defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace RennoNor.DNA.CustomCtl
{
    public partial class CustomProcess : UserControl
    {
        public CustomProcess()
        {
            // Named elements from the XAML are null until this call runs.
            InitializeComponent();
        }
    }
}
