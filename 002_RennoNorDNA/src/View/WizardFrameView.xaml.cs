using System.Windows.Controls;

namespace RennoNor.DNA.View
{
    /// <summary>
    /// A wizard's step header, current page and navigation bar; the page templates come from the
    /// view that holds it.
    /// </summary>
    public partial class WizardFrameView : UserControl
    {
        public WizardFrameView()
        {
            InitializeComponent();
        }
    }
}
