using System;
using System.IO;

namespace RennoNor.DNA.Common
{
    /// <summary>
    /// Appends exceptions that the engine swallows to DNA_Error.log in the temp folder.
    /// </summary>
    public class ErrorLog
    {
        private static object locker = new object();

        public static void Write(Exception ex)
        {
            try
            {
                lock (locker)
                {
                    File.AppendAllText(Path.Combine(Path.GetTempPath(), "DNA_Error.log"), string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, ex, Environment.NewLine));
                }
            }
            catch
            {
            }
        }
    }
}
