/*
 * Runs the update check and the installer download behind one shared window. CheckUpdate loads the
 * local version file to build request headers, then starts an asynchronous download of the
 * server's version file to the temp folder. Its completion handler compares program name,
 * timestamp and installer version against the local copy. When the server copy is newer, manual
 * mode waits for the user in the open window. Automatic mode asks through a MessageWindow and, on
 * OK, downloads the installer and shows the window. The downloaded installer is checked against
 * the server file's MD5 before the install button appears.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Net;
using System.ComponentModel;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Diagnostics;
using System.Windows.Interop;
using System.Security.Cryptography;

namespace CheckUpdate
{
    /// <summary>
    /// Interaction logic for MainWindow1.xaml
    /// </summary>
    public partial class MainWindow1 : Window
    {
        //版本文件名
        private const string VersionFile = "version_check.xml";

        //远程版本更新文件URL
        private const string VersionUrl = "https://software.rennonor.com.tw/upgrade/DNA/check_version.php";

        /// <summary>
        /// Backing field for mSingle, created on first call and then shared by App and by the
        /// handlers here.
        /// </summary>
        private static MainWindow1 m_MainWindow;

        //下载版本文件名
        private string tempxml;

        //下载安装包文件名
        private string tempsetup;
        /// <summary>
        /// One client field serves both downloads. CheckUpdate and DownloadMainUpdate each replace
        /// it, and each completion handler disposes the one current at that moment.
        /// </summary>
        private WebClient wc;

        /// <summary>
        /// True shows every outcome in the window, while false prompts through MessageWindow or
        /// shuts down. It is set before CheckUpdate, by App or by CheckTest.
        /// </summary>
        private bool isManual = false;

        public bool mIsManual
        {
            set
            {
                isManual = value;
            }
            get
            {
                return isManual;
            }
        }

        /// <summary>
        /// Every caller gets this same instance, so state such as isManual, tempxml and
        /// versionstring is shared between App and the handlers.
        /// </summary>
        public static MainWindow1 mSingle()
        {
            if (m_MainWindow == null)
            {
                m_MainWindow = new MainWindow1();
            }
            return m_MainWindow;
        }

        /// <summary>
        /// Set once the installer download finishes without a transfer error; btn_ok_Click reads it
        /// to choose between starting the download and launching the installer.
        /// </summary>
        private bool isDowned = false;

        /// <summary>
        /// Server installer version, filled by CheckVersion and used in the installer's temp file
        /// name, so CheckVersion must run before DownloadMainUpdate.
        /// </summary>
        private string versionstring = "";

        public MainWindow1()
        {
            InitializeComponent();
            this.KeyDown += new KeyEventHandler(MainWindow1_KeyDown);
        }

        private void MainWindow1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Marshals the text change through the window's dispatcher so any thread can call it; null
        /// text is ignored.
        /// </summary>
        public void mSingle_ShowUpdateTextEvent(object text)
        {
            Action action = () =>
                {
                    if (text != null)
                    {
                        this.pro_text.Text = text.ToString();
                    }
                };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Only true starts a check, on a new thread so the caller can go on to ShowDialog; false
        /// does nothing.
        /// </summary>
        public void SetManual(bool ismanual)
        {
            if (ismanual)
            {
                Thread t = new Thread(CheckTest);
                t.Start();
            }
        }

        /// <summary>
        /// Runs on the worker thread. CheckUpdate only reads the local file and starts the
        /// asynchronous download there, and its completion handler reaches the controls through
        /// Dispatcher.Invoke.
        /// </summary>
        private void CheckTest()
        {
            this.mIsManual = true;
            this.CheckUpdate();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            App.Current.Shutdown();
        }

        /// <summary>
        /// Closes the window and ends the application through the dispatcher, so any thread or
        /// handler can call it. This is not the IDisposable pattern.
        /// </summary>
        public void Dispose()
        {
            Action action = () =>
                {
                    this.Close();
                    App.Current.Shutdown();
                };
            this.Dispatcher.Invoke(action);
        }

        //下载安装包
        private void DownloadMainUpdate()
        {
            //先杀主程序进程
            KillCareProcess("DNA");

            // Reached on the UI thread, from the version completion handler or btn_ok, after
            // CheckVersion has filled versionstring. The kill above ends only the first process
            // found with that name.
            this.wc = new WebClient();

            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, external DTDs or entities named in the downloaded file are not
            // fetched.
            xmldoc.XmlResolver = null;
            xmldoc.Load(tempxml);

            //剥离出下载地址
            string downUrl = ReadXMLAttribute("URI", xmldoc.DocumentElement.SelectSingleNode("binary/item[@name='DNASetup.msi']"));
            tempsetup = Path.Combine(Path.GetTempPath(),string.Format("DNASetup_{0}.msi", versionstring));

            this.pro_text.Text = Application.Current.FindResource("Upgrade_DownProcess").ToString();

            this.wc.DownloadFileCompleted += new AsyncCompletedEventHandler(wc_DownloadFileCompleted);
            this.wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);

            try
            {
                this.btn_ok.Visibility = System.Windows.Visibility.Hidden;
                this.pro_bar.IsIndeterminate = false;
                this.pro_process.Visibility = Visibility.Visible;
                // An empty or malformed URI attribute makes new Uri throw here. The catch swallows
                // it and leaves the progress display shown with no download running.
                this.wc.DownloadFileAsync(new Uri(downUrl), tempsetup);
            }
            catch { }
        }

        /// <summary>
        /// Goes through Dispatcher.Invoke so it works whichever thread raises the event.
        /// ProgressPercentage is shown as a whole number from 0 to 100, such as 42%.
        /// </summary>
        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Action action = () =>
                {
                    double dp = e.ProgressPercentage;
                    this.pro_bar.Value = dp;
                    this.pro_process.Text = string.Format("{0}%", dp);
                };
            this.Dispatcher.Invoke(action);
        }

        #region get md5
        /// <summary>
        /// Returns the MD5 of the string's ASCII bytes as uppercase hex pairs joined by hyphens,
        /// unlike md5_hash, which strips the hyphens.
        /// </summary>
        private string GetMD5(string s)
        {
            string sign = null;
            using (MD5 md5 = MD5.Create())
            {
                byte[] bytes = Encoding.ASCII.GetBytes(s);
                byte[] buffer = md5.ComputeHash(bytes);
                sign = BitConverter.ToString(buffer);
            }
            return sign;
        }

        /// <summary>
        /// Returns the file's MD5 as 32 uppercase hex characters. On any failure it returns the
        /// exception text instead, which cannot equal a hash and so ends in the mismatch message.
        /// </summary>
        public string md5_hash(string path)
        {
            try
            {
                using (FileStream fs = new FileStream(path, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read))
                using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
                {
                    byte[] hash = md5.ComputeHash(fs);
                    string fileMD5 = BitConverter.ToString(hash);
                    fileMD5 = fileMD5.Replace("-", "");
                    return fileMD5;
                }
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
        #endregion

        /// <summary>
        /// Only a transfer error counts as failure. Otherwise isDowned is set before the hash
        /// check, and the install button appears only when the file's hash matches the server's md5
        /// attribute.
        /// </summary>
        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            Action action = () =>
                {
                    if (e.Error != null)
                    {
                        this.pro_text.Text = Application.Current.FindResource("Upgrade_DownError").ToString();
                        this.pro_bar.Visibility = Visibility.Hidden;
                        this.pro_process.Visibility = Visibility.Hidden;
                        this.btn_cancel.Content = Application.Current.FindResource("Upgrade_Close").ToString();
                    }
                    else
                    {
                        this.isDowned = true;

                        XmlDocument xmldoc = new XmlDocument();
                        xmldoc.XmlResolver = null;
                        xmldoc.Load(tempxml);

                        //剥离出MD5信息
                        string md5str = ReadXMLAttribute("md5", xmldoc.DocumentElement.SelectSingleNode("binary/item[@name='DNASetup.msi']"));

                        //计算MD5值,判断是否正确
                        string getMd5 = md5_hash(tempsetup);

                        // Both sides are lowercased, so the comparison ignores hex case. A missing
                        // md5 attribute gives an empty string, which never matches.
                        if (md5str.ToLower() != getMd5.ToLower())
                        {
                            this.pro_text.Text = Application.Current.FindResource("Upgrade_Md5MisMatch").ToString();
                            this.btn_cancel.Content = Application.Current.FindResource("Upgrade_Close").ToString();
                            this.pro_bar.Visibility = Visibility.Hidden;
                            this.pro_process.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            this.pro_text.Text = Application.Current.FindResource("Upgrade_DownDone").ToString();
                            this.btn_ok.Visibility = System.Windows.Visibility.Visible;
                            this.btn_ok.Content = Application.Current.FindResource("Upgrade_Install").ToString();
                            this.pro_bar.Visibility = Visibility.Hidden;
                            this.pro_process.Visibility = Visibility.Hidden;
                        }
                    }
                    // Placed after both branches, so the client is disposed whether the download
                    // failed or succeeded.
                    this.wc.Dispose();
                };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Returns the text of the first node matching the path under the root, or empty for a null
        /// document. A path that matches nothing makes node null and throws.
        /// </summary>
        private string ReadXMLInnerValue(string nodestr, XmlDocument doc)
        {
            if(null != doc)
            {
                XmlNode node = doc.DocumentElement.SelectSingleNode(nodestr);
                return node.InnerText;
            }
            return "";
        }
        /// <summary>
        /// Returns an empty string when either the node or the attribute is missing, so callers
        /// never get null.
        /// </summary>
        private string ReadXMLAttribute(string attrname, XmlNode rootnode)
        {
            if (null != rootnode)
            {
                XmlAttribute attr = rootnode.Attributes[attrname];
                if (null == attr)
                {
                    return "";
                }
                return attr.Value;
            }
            return "";
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        private bool CheckVersion(string localxml, string urlxml)
        {
            // Passes only three gates: the server file's name must equal a fixed string, the
            // server timestamp must differ from the local one and not be smaller, and the server
            // installer version must be strictly greater. Example: local 100 and 1.2.0 against
            // server 105 and 1.3.0 passes all three, while server 105 and 1.2.0 fails the last.
            XmlDocument doc_local = new XmlDocument();
            doc_local.Load(localxml);

            XmlDocument doc_url = new XmlDocument();
            doc_url.XmlResolver = null;
            doc_url.Load(urlxml);

            string programname = this.ReadXMLInnerValue("name", doc_url);

            if (programname != "DNA")
            {
                return false;
            }
            
            //timestamp不同才升级
            string localtimestamp = this.ReadXMLInnerValue("timestamp", doc_local);
            string serverstimestamp = this.ReadXMLInnerValue("timestamp", doc_url);
            if (localtimestamp == serverstimestamp)
            {
                return false;
            }

            //时间戳比较
            ulong loctimestamp = Convert.ToUInt64(localtimestamp);
            ulong srvtimestamp = Convert.ToUInt64(serverstimestamp);
            if (loctimestamp > srvtimestamp)
            {
                return false;
            }

            //剥离出版本信息
            XmlNode LocalRootNode = doc_local.DocumentElement.SelectSingleNode("binary/item[@name='DNASetup.msi']");
            XmlNode UrlRootNode = doc_url.DocumentElement.SelectSingleNode("binary/item[@name='DNASetup.msi']");

            string url_version = ReadXMLAttribute("version", UrlRootNode);
            // Recorded here for DownloadMainUpdate's file name, even when the comparison below
            // returns false.
            versionstring = url_version;

            string loc_version = ReadXMLAttribute("version", LocalRootNode);

            // Version needs two to four numeric parts, so an empty attribute throws here, and the
            // null checks below always pass once reached.
            Version localVersion = new Version(loc_version);
            Version urlVersion = new Version(url_version);

            //如果远程版本比本地版本新
            if (urlVersion != null && localVersion != null && urlVersion.CompareTo(localVersion) > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles the end of the version file download on the UI thread. On error, manual mode
        /// shows a message and automatic mode closes everything. Otherwise CheckVersion decides,
        /// and the result is shown in the window or handled by a prompt or a shutdown.
        /// </summary>
        private void wcversion_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            Action action = () =>
                {
                    //下载有问题
                    if (e.Error != null)
                    {
                        this.wc.Dispose();
                        if (this.isManual)
                        {
                            this.pro_text.Text = Application.Current.FindResource("Upgrade_ErrorDesc").ToString();
                            this.pro_bar.Visibility = Visibility.Hidden;
                            this.pro_process.Visibility = Visibility.Hidden;
                            this.btn_cancel.Content = Application.Current.FindResource("Upgrade_Close").ToString();
                            return;
                        }
                        MainWindow1.mSingle().Dispose();
                        return;
                    }

                    this.wc.Dispose();

                    bool isNewer = false;
                    // A missing temp file counts as no update rather than as an error.
                    if (File.Exists(tempxml))
                    {
                        isNewer = CheckVersion(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, MainWindow1.VersionFile), tempxml);
                    }
                    if (isNewer)
                    {
                        if (this.isManual)
                        {
                            this.pro_text.Text = Application.Current.FindResource("Upgrade_UpgradeTip").ToString();
                            this.pro_bar.Visibility = Visibility.Hidden;
                            this.pro_process.Visibility = Visibility.Hidden;
                            this.btn_ok.Visibility = System.Windows.Visibility.Visible;
                            return;
                        }
                        // ShowWind blocks until the message window closes. Its result stays Cancel
                        // unless OK was pressed, so Escape or closing the window also declines.
                        MessageWindow msg = new MessageWindow();
                        // The tip resource is used as a format string with one fixed argument,
                        // while manual mode shows the same resource without formatting.
                        msg.ShowWind(string.Format(Application.Current.FindResource("Upgrade_UpgradeTip").ToString(), "RennoNor Network Assistant"), Application.Current.FindResource("MessageTip").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Information);


                        if(msg.result == MessageBoxResult.OK)
                        {
                            this.DownloadMainUpdate();
                            // DownloadMainUpdate starts the download and returns at once, so
                            // ShowDialog then shows its progress in this window.
                            this.ShowDialog();
                        }
                        else
                        {
                            MainWindow1.mSingle().Dispose();
                        }
                    }
                    else
                    {
                        if (this.isManual)
                        {
                            this.pro_text.Text = Application.Current.FindResource("Upgrade_UpgradeTip1").ToString();
                            this.btn_cancel.Content = Application.Current.FindResource("Upgrade_Close").ToString();
                            this.pro_bar.Visibility = Visibility.Hidden;
                            this.pro_process.Visibility = Visibility.Hidden;
                            return;
                        }
                        MainWindow1.mSingle().Dispose();
                    }
                };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// 从服务端下载版本文件进行检查
        /// </summary>
        public void CheckUpdate()
        {
            //获取远程服务端的版本文件

            this.wc = new WebClient();

            tempxml = Path.Combine(Path.GetTempPath(),VersionFile);

            CultureInfo cultureInfo = CultureInfo.CurrentCulture;

            XmlDocument sysVersiondoc = new XmlDocument();
            sysVersiondoc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, MainWindow1.VersionFile));
            string programname = this.ReadXMLInnerValue("name", sysVersiondoc);
            XmlNode sysRootNode = sysVersiondoc.DocumentElement.SelectSingleNode("binary/item[@name='DNASetup.msi']");
            string sys_version = ReadXMLAttribute("version", sysRootNode);

            this.wc.Headers.Add(string.Format("Referrer:http://{0}", sys_version));
            this.wc.Headers.Add(string.Format("Accept-Language:{0}", cultureInfo.Name));

            this.wc.DownloadFileCompleted += new AsyncCompletedEventHandler(wcversion_DownloadFileCompleted);
            this.wc.DownloadFileAsync(new Uri(VersionUrl), tempxml);
        }

        /// <summary>
        /// Kills only the first process whose name matches, given without the .exe extension; an
        /// empty result does nothing.
        /// </summary>
        public static void KillCareProcess(string processName)
        {
            Process[] ps = Process.GetProcessesByName(processName);

            if (null != ps && ps.Length >= 1)
            {
                Process p = ps[0];
                p.Kill();
            }
        }

        /// <summary>
        /// Any close of this window, including Escape, ends the application, which the explicit
        /// shutdown mode set in App would not do on its own.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.KeyDown -= new KeyEventHandler(MainWindow1_KeyDown);
            App.Current.Shutdown();
        }

        /// <summary>
        /// The same button first starts the download, while isDowned is false, and afterwards
        /// launches the installer. It stays hidden after a hash mismatch.
        /// </summary>
        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            if (this.isDowned)
            {
                if (File.Exists(tempsetup))
                {
                    // The installer is started by its file path, and Dispose then ends the updater
                    // without waiting for the installer to finish.
                    Process p = new Process();
                    p.StartInfo.FileName = tempsetup;
                    p.Start();
                }
                this.Dispose();
            }
            else
            {
                Action action = () =>
                {
                    this.pro_bar.Visibility = Visibility.Visible;
                    this.pro_process.Visibility = Visibility.Visible;
                    this.DownloadMainUpdate();
                };
                this.Dispatcher.Invoke(action);
            }
        }
    }
}
