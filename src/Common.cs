/*
 * Holds helpers used during registration: DES encryption and decryption of strings, a random code
 * generator over digits and uppercase letters, and desktop shortcut creation. The one-argument DES
 * overloads supply a fixed built-in key and delegate to the two-argument forms. Those forms derive
 * the key and IV identically, so output of one decrypts with the other. Every DES failure is
 * swallowed and reported as an empty string, the same result as empty input.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

namespace WhyAutoReg
{
    public class Common
    {
        #region 加、解密
        /// <summary>
        /// 加密数据
        /// </summary>
        /// <param name="originalValue">原始值</param>
        /// <returns>返回加密后的字符串</returns>
        public static string DESEncrypt(string originalValue) {
            if (string.IsNullOrEmpty(originalValue))  return "";
            return DESEncrypt(originalValue, "DES_KEY_PLACEHOLDER");
        }
        /// <summary>
        /// 加密数据
        /// </summary>
        /// <param name="originalValue">原始值</param>
        /// <param name="key">密钥</param>
        /// <returns>返回加密后的字符串</returns>
        public static string DESEncrypt(string originalValue, string key) {
            try {
                // Padding with digits guarantees at least 8 characters before cutting. The IV is
                // built from the already padded key, so after both cuts the IV equals the key; for
                // example, key "abc" gives "abc12345" for both.
                key = key + "12345678";
                string iv = key + "12345678";
                key = key.Substring(0, 8);
                iv = iv.Substring(0, 8);

                SymmetricAlgorithm des = new DESCryptoServiceProvider();
                // DES needs exactly 8 key bytes. If the first 8 characters include non-ASCII ones,
                // UTF-8 yields more bytes, the setter throws, and the catch returns an empty
                // string.
                des.Key = System.Text.Encoding.UTF8.GetBytes(key);
                des.IV  = System.Text.Encoding.UTF8.GetBytes(iv);

                ICryptoTransform desEncrypt = des.CreateEncryptor();
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(originalValue);
                MemoryStream memStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memStream, desEncrypt, CryptoStreamMode.Write);
                cryptoStream.Write(buffer, 0, buffer.Length);
                // FlushFinalBlock writes the padded last block, so the memory buffer holds the
                // complete ciphertext only after it. Base64 makes the bytes storable as text.
                cryptoStream.FlushFinalBlock();
                cryptoStream.Close();
                return Convert.ToBase64String(memStream.ToArray());
            }  catch { }
            
            return "";
        }

        /// <summary>
        /// 解密数据
        /// </summary>
        /// <param name="encryptedValue">已加密的值</param>
        /// <returns>返回解密后的字符串</returns>
        public static string DESDecrypt(string encryptedValue)
        {
            if (string.IsNullOrEmpty(encryptedValue)) return "";
            return DESDecrypt(encryptedValue, "DES_KEY_PLACEHOLDER");
        }
        /// <summary>
        /// 解密数据
        /// </summary>
        /// <param name="encryptedValue">已加密的值</param>
        /// <param name="key">密钥</param>
        /// <returns>返回解密后的字符串</returns>
        public static string DESDecrypt(string encryptedValue, string key) {
            try {
                key = key + "12345678";
                string iv = key + "12345678";
                key = key.Substring(0, 8);
                iv = iv.Substring(0, 8);

                SymmetricAlgorithm des = new DESCryptoServiceProvider();
                des.Key = System.Text.Encoding.UTF8.GetBytes(key);
                des.IV  = System.Text.Encoding.UTF8.GetBytes(iv);

                ICryptoTransform desDecrypt = des.CreateDecryptor();
                // Input that is not valid Base64, or whose ciphertext does not decrypt with this
                // key, throws here or at FlushFinalBlock and ends as an empty string.
                byte[] buffer = Convert.FromBase64String(encryptedValue);
                MemoryStream memStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memStream, desDecrypt, CryptoStreamMode.Write);
                cryptoStream.Write(buffer, 0, buffer.Length);
                cryptoStream.FlushFinalBlock();
                cryptoStream.Close();
                return System.Text.Encoding.UTF8.GetString(memStream.ToArray());
            }
            catch { }

            return "";
        }
        #endregion

        #region 获取随机数

        /// <summary>
        /// 生成校验码(0~9, A~Z)
        /// </summary>
        /// <param name="len">长度(20)</param>
        public static string CheckRandomCode(int len)
        {
            char[] str = new char[] { '0', '1', '2', '3', '4', '5', '6', '7',  '8', '9',
                    'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };
            string randomStr = "";
            using (RNGCryptoServiceProvider rnd = new RNGCryptoServiceProvider())
            {
                byte[] randomBytes = new byte[4];
                for (int i = 0; i < len; ++i)
                {
                    rnd.GetBytes(randomBytes);
                    // Each character takes four fresh random bytes, read as an unsigned integer
                    // and reduced modulo 36. For example, a value of 100 gives index 28, which is
                    // 'S'. A len of zero or less yields an empty string.
                    randomStr += str[BitConverter.ToUInt32(randomBytes, 0) % (uint)str.Length];
                }
            }

            return randomStr;
        }

        #endregion

        /// <summary>
        /// 创建快捷方式
        /// </summary>
        /// <param name="strPath"></param>
        public static void CreatShortCut(string strPath) {
            // A shell link object is given the target path, then saved to disk through its
            // IPersistFile interface.
            IShellLink link = (IShellLink)new ShellLink();
            link.SetPath(strPath);
            System.Runtime.InteropServices.ComTypes.IPersistFile file = (System.Runtime.InteropServices.ComTypes.IPersistFile)link;
            string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
            string newName = Path.Combine(desktopPath, "思迅微小店助手.lnk");
            //覆盖旧的快捷方式
            if (File.Exists(newName))
                File.Delete(newName);
           
            // Any existing file of that name on the desktop is deleted first, so each call leaves
            // a link pointing at the latest path.
            file.Save(newName, false);
        }
    }

}
