/*
 * Turns execution and reply status objects into the icon or message shown for them, taking every
 * icon and text from application resources by key. The image methods pick one of three ImageBrush
 * resources (wait, failed, succeeded) and return its ImageSource. The string methods run a chain
 * of checks on executing state, then RectCode, then operation or reply status, each ending in a
 * resource lookup or the status's own FailReason. ReplyToString hands finished replies to the
 * private ReplyStatusConvert, and ReplyStateConvert_Cell exposes ReplyToString as a WPF binding
 * converter. No state is kept; each call reads only its argument and the resources of
 * Application.Current.
 */
using System;
using System.Windows.Media;
using System.Windows;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.Converter
{
    public class ExecuteProcess
    {
        /// <summary>
        /// A null status is treated as failed. Otherwise an executing status shows the wait icon
        /// before RectCode is looked at, and only a finished status with RectCode 0 gets the
        /// success icon.
        /// </summary>
        public static object  ExecuteToImage(Execution_Status_Result status)
        {
            ImageBrush image = null;
            if (status != null)
            {
                if (status.IsExecuting)
                {
                    image = Application.Current.FindResource("ExecuteWait") as ImageBrush;
                }
                else
                {
                    if (status.RectCode != 0)
                        image = Application.Current.FindResource("ExecuteFailed") as ImageBrush;
                    else
                        image = Application.Current.FindResource("ExecuteSucessed") as ImageBrush;
                }
            }
            else
            {
                image = Application.Current.FindResource("ExecuteFailed") as ImageBrush;
            }
            return image.ImageSource;
        }

        /// <summary>
        /// Folds a whole list into one icon. Items are checked in order, and the first item that is
        /// executing or has a nonzero RectCode decides the result, so the success icon needs every
        /// item to be finished with RectCode 0. For example, items [ok, failed, executing] give the
        /// failed icon, while [ok, executing, failed] give the wait icon. A null status, null list
        /// or empty list gives the failed icon.
        /// </summary>
        public static object ExecuteToImage(ASVExecution_StatusInfo asvstatus)
        {
            ImageBrush image = null;
            if (asvstatus != null && asvstatus.ExecuteList != null && asvstatus.ExecuteList.Count > 0)
            {
                foreach (Execution_Status item in asvstatus.ExecuteList)
                {
                    if (item.IsExecuting)
                    {
                        image = Application.Current.FindResource("ExecuteWait") as ImageBrush;
                        break;
                    }
                    if (item.RectCode != 0)
                    {
                        image = Application.Current.FindResource("ExecuteFailed") as ImageBrush;
                        break;
                    }
                    // Overwritten on each passing item; it only survives when the loop ends
                    // without a break.
                    image = Application.Current.FindResource("ExecuteSucessed") as ImageBrush;
                }
            }
            else
            {
                image = Application.Current.FindResource("ExecuteFailed") as ImageBrush;
            }

            return image.ImageSource;
            
        }

        /// <summary>
        /// Unlike the other image methods, both NotExecuting and Executing show the wait icon. Only
        /// a reply in another execution mode is judged by RectCode and then ReplyStatus, where a
        /// Fail reply shows the failed icon even with RectCode 0.
        /// </summary>
        public static object ReplyToImage(ReplyStatusInfo status)
        {
            ImageBrush image = null;
            if (status != null)
            {
                if (status.IsExecuting == ExecutionStatusMode.NotExecuting ||status.IsExecuting == ExecutionStatusMode.Executing )
                {
                    image = Application.Current.FindResource("ExecuteWait") as ImageBrush;
                }
                else
                {
                    if (status.RectCode != 0)
                        image = Application.Current.FindResource("ExecuteFailed") as ImageBrush;
                    else
                    {
                        if (status.ReplyStatus == ReplyStatusMode.Fail)
                            image = Application.Current.FindResource("ExecuteFailed") as ImageBrush;
                        else
                            image = Application.Current.FindResource("ExecuteSucessed") as ImageBrush;
                    }
                }
            }
            else
            {
                image = Application.Current.FindResource("ExecuteFailed") as ImageBrush;
            }
            return image.ImageSource;
        }

        /// <summary>
        /// Builds the result text for one status: executing gives the wait text, RectCode 0
        /// describes the operation status, and any other RectCode is mapped to an error text.
        /// FindResource throws when a key is absent, while TryFindResource returns null, which is
        /// why the lookups built from codes fall back to the Error resource.
        /// </summary>
        public static object ExecuteToString(Execution_Status_Result status)
        {
            if (status != null)
            {
                if (status.IsExecuting)
                {
                    return Application.Current.FindResource("Result_Wait").ToString();
                }
                else
                {
                    if (status.RectCode != 0)
                    {
                        // The codes -1 and -2 are checked before the DDP split, so they map to
                        // Error_TimeOut and Net_Error whatever IsDDPSupported holds.
                        if (status.RectCode == -1)
                        {
                            return Application.Current.FindResource("Error_TimeOut").ToString();
                        }
                        else if (status.RectCode == -2)
                        {
                            return Application.Current.FindResource("Net_Error").ToString();
                        }
                        else
                        {
                            object result;
                            if (!status.IsDDPSupported)
                            {
                                // Without DDP the code selects a CDPStatus resource, e.g. code 5
                                // looks up "CDPStatus5"; an unknown code gives the "Error" text.
                                result = Application.Current.TryFindResource(string.Format("CDPStatus{0}", status.RectCode));
                                return result == null ? Application.Current.FindResource("Error").ToString() : result.ToString();
                            }
                            else
                            {
                                // The two RetCodeType values are compared as ints against
                                // RectCode, and each has its own fixed resource key.
                                if (status.RectCode == (int)RetCodeType.ReplyFailInAuthorization)
                                {
                                    result = Application.Current.TryFindResource("RecCode2");
                                    return result.ToString();
                                }
                                else if (status.RectCode == (int)RetCodeType.ReplyNoSupport)
                                {
                                    result = Application.Current.TryFindResource("RecCode3");
                                    return result.ToString();
                                }
                                else
                                {
                                    // if failed, display status.FailReason directly
                                    // means this text from sw
                                    if (status.Command == OPCodeType.SetDeviceInformation
                                        || status.Command == OPCodeType.SetIPV4Address
                                        || status.Command == OPCodeType.SetIPV6Address)
                                    {
                                        // For these three set commands FailReason is returned as
                                        // it is, even when null or empty, so no ErrorSetting
                                        // lookup happens for them.
                                        return status.FailReason;
                                    }

                                    // The resource key is the ToString text of the ErrorSetting
                                    // value, so the lookup depends on that member name matching a
                                    // resource key; a missing key falls back to the Error text.
                                    result = Application.Current.TryFindResource(status.ErrorSetting.ToString());
                                    return result == null ? Application.Current.TryFindResource("Error").ToString() : result.ToString();
                                }
                            }
                        }
                    }
                    else
                    {
                        // With RectCode 0 the text depends on OperationStatus. Done fills the
                        // Result_Done format with the resource named after the Done member, and
                        // Wait fills Result_WaitTime with WaitTime. Renewal uses the resource
                        // named after Renewal, and any other value is shown the same way as Done.
                        if (status.OperationStatus == OperationStatusMode.Done)
                            return string.Format(Application.Current.FindResource("Result_Done").ToString(), Application.Current.FindResource(status.OperationStatus.ToString()).ToString());
                        else if (status.OperationStatus == OperationStatusMode.Wait)
                            return string.Format(Application.Current.FindResource("Result_WaitTime").ToString(), status.WaitTime);
                        else if (status.OperationStatus == OperationStatusMode.Renewal)
                            return Application.Current.FindResource(OperationStatusMode.Renewal.ToString()).ToString();
                        else
                            return string.Format(Application.Current.FindResource("Result_Done").ToString(), Application.Current.FindResource(OperationStatusMode.Done.ToString()).ToString());
                    }
                }
            }
            else
            {
                return Application.Current.FindResource("Error").ToString();
            }
        }

        /// <summary>
        /// Follows the same order as the Execution_Status_Result overload, but has no
        /// IsDDPSupported split. RectCode -4 selects a CDPStatus resource from Extension rather
        /// than from RectCode, and FailReason is returned for any command whenever it is non-empty.
        /// </summary>
        public static object ExecuteToString(Execution_Status status)
        {
            if (status != null)
            {
                if (status.IsExecuting)
                {
                    return Application.Current.FindResource("Result_Wait").ToString();
                }
                else
                {
                    if (status.RectCode != 0)
                    {
                        if (status.RectCode == -1)
                        {
                            return Application.Current.FindResource("Error_TimeOut").ToString();
                        }
                        else if(status.RectCode == -2)
                        {
                            return Application.Current.FindResource("Net_Error").ToString(); 
                        }
                        else
                        {
                            object result;
                            if (status.RectCode == -4)
                            {
                                // For example, Extension 7 looks up CDPStatus7; if no such
                                // resource exists, the Error text is returned.
                                result = Application.Current.TryFindResource(string.Format("CDPStatus{0}", status.Extension));
                                return result == null ? Application.Current.FindResource("Error").ToString() : result.ToString();
                            }
                            else
                            {
                                if (status.RectCode == (int)RetCodeType.ReplyFailInAuthorization)
                                {
                                    result = Application.Current.TryFindResource("RecCode2");
                                    return result.ToString();
                                }
                                else if (status.RectCode == (int)RetCodeType.ReplyNoSupport)
                                {
                                    result = Application.Current.TryFindResource("RecCode3");
                                    return result.ToString();
                                }
                                else
                                {
                                     // if failed, display status.FailReason directly
                                        // means this text from sw
                                    if (!string.IsNullOrEmpty(status.FailReason))
                                        return status.FailReason;

                                    result = Application.Current.TryFindResource(status.ErrorSetting.ToString());
                                    return result == null ? Application.Current.FindResource("Error").ToString() : result.ToString();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Same OperationStatus mapping as the other overload; resource keys again
                        // come from enum member names.
                        if (status.OperationStatus == OperationStatusMode.Done)
                            return string.Format(Application.Current.FindResource("Result_Done").ToString()
                                , Application.Current.FindResource(status.OperationStatus.ToString()).ToString());
                        else if (status.OperationStatus == OperationStatusMode.Wait)
                            return string.Format(Application.Current.FindResource("Result_WaitTime").ToString(), status.WaitTime);
                        else if (status.OperationStatus == OperationStatusMode.Renewal)
                            return Application.Current.FindResource(OperationStatusMode.Renewal.ToString()).ToString();
                        else 
                            return string.Format(Application.Current.FindResource("Result_Done").ToString()
                                , Application.Current.FindResource(OperationStatusMode.Done.ToString()).ToString());
                    }
                }
            }
            else
            {
                return Application.Current.FindResource("Error").ToString();
            }
        }

        /// <summary>
        /// NotExecuting gives the wait text, and Executing gives the processing text unless the
        /// reply is UnderProcessing. An Executing reply that is UnderProcessing, and any other
        /// execution mode, goes to ReplyStatusConvert for the detailed text.
        /// </summary>
        public static object ReplyToString(ReplyStatusInfo status)
        {
            if (status != null)
            {
                if (status.IsExecuting == ExecutionStatusMode.NotExecuting)
                {
                    return Application.Current.FindResource("Result_Wait").ToString();
                }
                else if ((status.IsExecuting == ExecutionStatusMode.Executing) && status.ReplyStatus != ReplyStatusMode.UnderProcessing)
                {
                    return Application.Current.FindResource("Result_Processing").ToString();
                }
                else
                {
                    return ReplyStatusConvert(status);
                }
            }
            else
            {
                return Application.Current.FindResource("Error").ToString();
            }
        }
        
        /// <summary>
        /// Called only from ReplyToString after its null check, so status is non-null here. A
        /// nonzero RectCode is mapped to error text much as in ExecuteToString, and a zero RectCode
        /// is described by ReplyStatus.
        /// </summary>
        private static object ReplyStatusConvert(ReplyStatusInfo status)
        {
            if (status.RectCode != 0)
            {
                if (status.RectCode == -1)
                {
                    return Application.Current.FindResource("Error_TimeOut").ToString();
                }
                else if (status.RectCode == -2)
                {
                    return Application.Current.FindResource("Net_Error").ToString();
                }
                else
                {
                    object result;
                    // Without DDP, RectCode -4 returns FailReason itself, and other codes select a
                    // CDPStatus resource from RectCode.
                    if (!status.IsDDPSupported)
                    {
                        if (status.RectCode == -4)
                        {
                            return status.FailReason;
                        }
                        else
                        {
                            result = Application.Current.TryFindResource(string.Format("CDPStatus{0}", status.RectCode));
                            return result == null ? Application.Current.FindResource("Error").ToString() : result.ToString();
                        }
                    }
                    else
                    {
                        if (status.RectCode == (int)RetCodeType.ReplyFailInAuthorization)
                        {
                            result = Application.Current.TryFindResource("RecCode2");
                            return result.ToString();
                        }
                        else if (status.RectCode == (int)RetCodeType.ReplyNoSupport)
                        {
                            result = Application.Current.TryFindResource("RecCode3");
                            return result.ToString();
                        }
                        else
                        {
                            // if failed, display status.FailReason directly
                            // means this text from sw
                            if (!string.IsNullOrEmpty(status.FailReason))
                                return status.FailReason;
                            // Reached when FailReason is null or empty, giving the generic Error
                            // text.
                            return Application.Current.FindResource("Error").ToString();
                        }
                    }
                }
            }
            else
            {
                // Success and ProcessDone map to fixed texts, and any ReplyStatus not listed here
                // returns FailReason as the text.
                if (status.ReplyStatus == ReplyStatusMode.Success)
                    return Application.Current.FindResource("Result_Success").ToString();
                else if (status.ReplyStatus == ReplyStatusMode.ProcessDone)
                    return Application.Current.FindResource("Result_ProcessDone").ToString();
                else if (status.ReplyStatus == ReplyStatusMode.UnderProcessing)
                {
                    
                    // While processing, FailReason carries progress when it contains a percent
                    // sign. For example, FailReason "40%" gives the Result_Processing text
                    // followed directly by "40%"; without a % only the Result_Processing text is
                    // shown.
                    if (status.FailReason!=null && status.FailReason.Contains("%"))
                        return Application.Current.FindResource("Result_Processing").ToString() + status.FailReason;
                    else
                        return Application.Current.FindResource("Result_Processing").ToString(); 
                }
                else
                    return status.FailReason;
            }
        
        }
    }

    /// <summary>
    /// WPF value converter for a reply status binding; it returns the text from ReplyToString.
    /// </summary>
    public class ReplyStateConvert_Cell : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The explicit cast throws InvalidCastException for a value that is not a
            // ReplyStatusInfo. A null value passes through and yields the Error text.
            ReplyStatusInfo replyStatus = (ReplyStatusInfo)value;
            return ExecuteProcess.ReplyToString(replyStatus);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack always throws, so the converter works only for bindings that never write
            // back to the source.
            throw new NotImplementedException();
        }

        #endregion
    }
}
