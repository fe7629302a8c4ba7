/*
 * Shows a backup name rule mode as the application resource text keyed by that mode's name.
 */
using RennoNor.DNA.Common;
using System.Windows;

namespace RennoNor.DNA.View
{
    public class NameRuleObject
    {


        public BackupNameRuleMode rulemode { get; set; }

        public override string ToString()
        {
            return Application.Current.FindResource(this.rulemode.ToString()).ToString();
        }

    }
}
