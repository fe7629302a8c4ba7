/*
 * Shows a month number as the text of the matching application resource.
 */
namespace RennoNor.DNA.View
{
    public class MonthFormat
    {
        public int month;
        public MonthFormat(int _month)
        {
            this.month = _month;
        }
        public override string ToString()
        {
            // The key is "month_" plus the number, so 3 looks up "month_3".
            object resource = System.Windows.Application.Current.TryFindResource("month_" + this.month);
            return resource.ToString();
        }
    }
}
