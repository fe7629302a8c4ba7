using System;
using System.Globalization;
using System.IO;
using System.Windows;
using CheckUpdate;
using RennoNor.DNA.DNALib;

namespace RennoNor.DNA
{
    /// <summary>
    /// Loads Language\&lt;lang&gt;.xaml, starts the engine and shows the main window; on exit
    /// stops and frees the servers.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            LoadLanguage();
            LibManager.mSingle.Start();
            new MainWindow().Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            LibManager.mSingle.Free();
            base.OnExit(e);
        }

        /// <summary>
        /// The language of Language.ini, else of the system (en-US, zh-CN or zh-TW), else en-US,
        /// as CheckUpdate.exe loads it; en-US too when that language's file does not load.
        /// </summary>
        private void LoadLanguage()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string lang = Config.ReadIniValue("Language", "lang", Path.Combine(dir, "Language.ini"));
            if (string.IsNullOrEmpty(lang)) //如果配置文件不存在
            {
                lang = CultureInfo.InstalledUICulture.Name;
                if (lang != "en-US" && lang != "zh-CN" && lang != "zh-TW")
                {
                    lang = "en-US";
                }
            }
            ResourceDictionary rd = null;
            try
            {
                string xaml = Path.Combine(dir, string.Format("Language\\{0}.xaml", lang));
                rd = new ResourceDictionary() { Source = new Uri(xaml, UriKind.RelativeOrAbsolute) };
            }
            catch { }
            if (null == rd) // a missing or broken language file: en-US
            {
                rd = new ResourceDictionary() { Source = new Uri(Path.Combine(dir, "Language\\en-US.xaml"), UriKind.RelativeOrAbsolute) };
            }
            Resources.MergedDictionaries.Add(rd);
        }
    }
}
