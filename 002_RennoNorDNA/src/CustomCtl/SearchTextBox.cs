using System.Windows.Controls;

namespace RennoNor.DNA.CustomCtl
{
    /// <summary>
    /// The search box above a device grid; the views filter the grid on its TextChanged.
    /// </summary>
    public class SearchTextBox : TextBox
    {
    }
}
