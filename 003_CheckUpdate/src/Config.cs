/*
 * Reads single string values from INI files through the Win32 profile API; App uses it to fetch
 * the configured language.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace CheckUpdate
{
    public class Config
    {
        #region ini配置文件读写说明
        //section=配置节点名称   [xx] xx=section
        //key=键名        键名=
        //val=数据      
        //filePath=INI文件路径    
        #endregion


        #region ini配置文件write

        //声明写INI文件的API函数
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        #endregion

        #region ini配置文件read

        //声明读INI文件的API函数
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

        #endregion

        /// <summary>
        /// 读Ini文件
        /// </summary>
        public static string ReadIniValue(string Section, string Key, string _path)
        {
            // The 500-character buffer limits the value, so longer values come back cut short. A
            // missing file, section or key yields the empty default passed in.
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(500);
            GetPrivateProfileString(Section, Key, "", buffer, 500, _path);
            return buffer.ToString();
        }
    }
}
