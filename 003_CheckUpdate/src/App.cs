/*
 * Starts the updater as a single instance: a named mutex built from the assembly name decides
 * whether this process runs, and a later process instead brings the first one's window, found by
 * its localized title, to the front and exits. The running instance first merges a language
 * resource dictionary. It then reads its first command-line argument to choose between two paths.
 * A manual check shows the shared window and runs the check on a worker thread. An automatic check
 * shows nothing unless an update is found. Startup failures shut the application down.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Globalization;

namespace CheckUpdate
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Stays false unless the first argument is exactly /manualcheck, so any other argument
        /// takes the automatic path.
        /// </summary>
        private bool isManual = false;

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public extern static IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        public extern static bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("Kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CreateMutex(IntPtr lpMutexAttributes, int bInitialOwner, string lpName);

        [DllImport("Kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr OpenMutex(uint dwDesiredAccess, int bInheritHandle, string lpName);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public extern static bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Returns true only when no mutex named appId could be opened and CreateMutex did not
        /// report that it already existed. The handle is kept open until the process ends, so any
        /// later process finds the name through OpenMutex and gets false.
        /// </summary>
        public static bool IsFirst(string appId)
        {
            bool _IsFirst = false;

            if (OpenMutex(0x1F0001, 0, appId) == IntPtr.Zero)
            {
                CreateMutex(IntPtr.Zero, 0, appId);
                // ERROR_ALREADY_EXISTS (183): another instance created it since OpenMutex.
                _IsFirst = Marshal.GetLastWin32Error() != 183;
            }

            return _IsFirst;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Must run before any FindResource call below, because every localized string,
            // including the window title used to find a running instance, comes from the merged
            // dictionary.
            LoadLanguage();

            // The assembly name serves as the mutex name, so copies of the same executable share
            // one lock.
            string appId = Assembly.GetExecutingAssembly().GetName().Name;
            if (IsFirst(appId))
            {
                var messageTip = this.FindResource("MessageTip");

                // Keeps the application alive while no window is open, as on the automatic path
                // during the download; it ends only through explicit Shutdown calls.
                this.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;

                var args = e.Args;

                // With no arguments nothing is checked and the instance exits at once.
                if (args.Length == 0)
                {
                    App.Current.Shutdown();
                    return;
                }
                if (args[0] == "/autocheck")
                {
                    isManual = false;
                }
                else if (args[0] == "/manualcheck")
                {
                    isManual = true;
                }
                
                if (isManual)
                {
                    try
                    {
                        // SetManual(true) starts the check on a worker thread before ShowDialog
                        // blocks here, so the dialog is visible while the version file downloads.
                        var win = MainWindow1.mSingle();
                        win.SetManual(true);
                        win.ShowDialog();
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(MainWindow1.mSingle(), this.FindResource("Upgrade_ErrorDesc").ToString(), this.FindResource("MessageTip").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                        App.Current.Shutdown();
                        return;
                    }
                }
                else
                {
                    // No window is shown here. CheckUpdate only starts an asynchronous download
                    // and returns, and its completion handler later prompts the user or shuts the
                    // application down.
                    MainWindow1.mSingle().mIsManual = false;
                    try
                    {
                        MainWindow1.mSingle().CheckUpdate();
                    }
                    catch
                    {
                        App.Current.Shutdown();
                        return;
                    }
                }
            }
            else //如果程序已经启动，在关闭当前程序后，之前的程序显示到最前
            {
                // The title searched for is the one this process's language gives. A failed lookup
                // yields a zero handle, which is passed to ShowWindow and SetForegroundWindow
                // unchanged.
                string caption = App.Current.FindResource("Upgrade_Title") as string;
                IntPtr ptr = App.FindWindow(null, caption);
                ShowWindow(ptr, 4);
                SetForegroundWindow(ptr);
                this.Shutdown();
            }
        }

        /// <summary>
        /// Shows the text in the shared window's status line and opens it as a non-manual dialog.
        /// Null or empty text does nothing, and any exception is swallowed.
        /// </summary>
        void mSingle_ShowUpdateTextEvent(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    var win = MainWindow1.mSingle();
                    win.mSingle_ShowUpdateTextEvent(text);
                    win.SetManual(false);
                    win.ShowDialog();
                }
                catch { }
            }
        }

        private void LoadLanguage()
        {
            // An empty result covers both a missing Language.ini and a missing key, since
            // ReadIniValue returns its empty default for both.
            string lang = Config.ReadIniValue("Language", "lang", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language.ini"));
            string xaml = "";
            if (string.IsNullOrEmpty(lang)) //如果配置文件不存在
            {
                CultureInfo ci = CultureInfo.InstalledUICulture;
                lang = ci.Name;
                // Only en-US, zh-CN and zh-TW are kept when the culture comes from the system; for
                // example de-DE becomes en-US. A value read from the ini file skips this check.
                if(lang != "en-US" && lang != "zh-CN" && lang != "zh-TW")
                {
                    lang = "en-US";
                }
            }

            // Example: lang zh-TW gives Language\zh-TW.xaml under the application folder.
            xaml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("Language\\{0}.xaml", lang));

            ResourceDictionary rd = null;
            try
            {
                rd = new ResourceDictionary() { Source = new Uri(xaml, UriKind.RelativeOrAbsolute) };
            }
            catch { }
            // rd stays null only when setting Source threw, for example because the file was
            // missing. The en-US retry has no catch of its own, so an exception there escapes
            // OnStartup.
            if (null == rd) //如果有误，读取0409
            {
                xaml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("Language\\{0}.xaml", "en-US"));
                rd = new ResourceDictionary() { Source = new Uri(xaml, UriKind.RelativeOrAbsolute) };
            }
            Resources.MergedDictionaries.Add(rd);
        }
    }

    public delegate void ShowUpdateTextDel(string text);
}
