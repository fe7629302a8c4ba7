using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.Converter
{
    /// <summary>
    /// A result row (values[0], an Execution_Status_Result) to its state image when the target is
    /// an ImageSource, else to its state text. values[1] is the row's IsExecuting, bound only so
    /// that the binding updates when it changes.
    /// </summary>
    public class ExecutedStateConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            ASVExecution_StatusInfo steps = values[0] as ASVExecution_StatusInfo;
            if (targetType == typeof(ImageSource))
            {
                if (steps != null)
                    return ExecuteProcess.ExecuteToImage(steps);
                return ExecuteProcess.ExecuteToImage(values[0] as Execution_Status_Result);
            }
            if (steps != null && steps.ExecuteList.Count > 0)
            {
                // The text of the step the image shows: the first still executing, else the first
                // failed, else the last.
                Execution_Status step = steps.ExecuteList.FirstOrDefault(o => o.IsExecuting)
                    ?? steps.ExecuteList.FirstOrDefault(o => o.RectCode != 0)
                    ?? steps.ExecuteList.Last();
                return ExecuteProcess.ExecuteToString(step);
            }
            return ExecuteProcess.ExecuteToString(values[0] as Execution_Status_Result);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A file job's row (values[0], a ReplyStatusInfo) to its state image when the target is an
    /// ImageSource, else to its state text; values[1] is the row's IsExecuting.
    /// </summary>
    public class ReplyStateConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(ImageSource))
                return ExecuteProcess.ReplyToImage(values[0] as ReplyStatusInfo);
            return ExecuteProcess.ReplyToString(values[0] as ReplyStatusInfo);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
