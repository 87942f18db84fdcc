/*
 * Appends timestamped lines to one text file per day, creating the log folder on first use. Errors
 * while opening or writing the file are swallowed after closing whatever was opened.
 */
using System;
using System.Linq;
using System.IO;

namespace WhyAutoReg
{
    public class GLog
    {
        public static string logDir = string.Empty;

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="strLog"></param>
        public static void WriteLog(string strLog) {
            if (string.IsNullOrWhiteSpace(strLog))  return;
            // An unset folder defaults to Log under the application base directory and is kept in
            // the static field for later calls.
            if (string.IsNullOrWhiteSpace(logDir))
                logDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "Log";

            if (!Directory.Exists(logDir)) {
                Directory.CreateDirectory(logDir);
            }

            FileStream fs = null;
            StreamWriter sw = null;
            // The file name carries the current day in yyyyMMdd form, so a new file starts each
            // day. Append mode creates the file when it is missing.
            try {
                //创建日志文件 "yyyyMMdd"
                string log = string.Format("{0}\\Log{1}.txt", logDir, DateTime.Now.ToString("yyyyMMdd"));
                //针对CE版本特殊处理 如果文件已经存在，那么先将其改成普通文件
                if (File.Exists(log) && File.GetAttributes(log) != FileAttributes.Normal)
                    File.SetAttributes(log, FileAttributes.Normal);
                //如果文件不存在，创建文件
                fs = new FileStream(log, FileMode.Append, FileAccess.Write);
                sw = new StreamWriter(fs);
                //写服务端收到信息的时间及内容
                sw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + strLog);
                sw.Close();
                fs.Close();
            }
            catch {
                if (sw != null)
                    sw.Close();
                if (fs != null)
                    fs.Close();
            }
        }
    
    }
}
