using System.Text;
using System.Runtime.InteropServices;

namespace WhyAutoReg
{
    /// <summary>
    /// Thin wrappers over the Win32 INI profile functions.
    /// </summary>
    public static class SIIniFile
    {
        /// <summary>
        /// 写入本地系统参数
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        [DllImport("kernel32")]
        private static extern int WritePrivateProfileString(string strSection, string strKey,
           string strVal, string strFilePath);

        /// <summary>
        /// 读取本地系统参数
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="def"></param>
        /// <param name="retVal"></param>
        /// <param name="size"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string strSection, string strKey,
           string strDef, StringBuilder retVal, int intSize, string strfilePath);

        /// <summary>
        /// 写入本地系统参数
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static long SetLocalSysParam(string section, string key, string value, string filePath)
        {
            // The API returns nonzero on success and zero on failure; the result is widened to
            // long.
            return WritePrivateProfileString(section, key, value, filePath);
        }
        /// <summary>
        /// 读取本地系统参数
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetLocalSysParam(string section, string key, string def, string filePath)
        {
            // Values longer than the 255-character buffer are truncated by the API. A missing key,
            // section or file yields def.
            StringBuilder temp = new StringBuilder(255);
            // The count of copied characters is ignored; the result is whatever is in the buffer.
            GetPrivateProfileString(section, key, def, temp, 255, filePath);
            return temp.ToString();
        }
    }
}
