/*
 * Entry point that allows a single instance system-wide through a named mutex, installs handlers
 * that log unhandled exceptions through GLog, and runs FrmWhyAutoReg. The mutex acquired at
 * startup is held for the life of the process and released in the ApplicationExit handler. A
 * second launch finds the mutex already existing and exits at once.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace WhyAutoReg
{
    static class Program
    {
        /// <summary>
        /// Kept in a static field so the mutex stays referenced until OnApplicationExit releases
        /// it.
        /// </summary>
        static Mutex appMutex = null;

        [STAThread]
        private static void Main() {
            string appName = "WhyAutoReg";
            string mutexName = "Global\\" + appName;                            //指定为全局路径，否则程序重新调用的话，不生效

            bool createdNewMutex = false;
            appMutex = new Mutex(true, mutexName, out createdNewMutex);         //判断进程是否存在
            // createdNewMutex false means another instance already holds the name. This one closes
            // its handle without owning it and returns before any window appears.
            if (!createdNewMutex)  {
                appMutex.Close();
                appMutex = null; 
                return;
            }
            try {
                // CatchException sends UI-thread exceptions to Application_ThreadException instead
                // of ending the process. Exceptions on other threads reach
                // CurrentDomain_UnhandledException.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.ApplicationExit += new EventHandler(OnApplicationExit);
                Application.Run(new FrmWhyAutoReg());
            }
            catch (Exception ex) {
                // Logs the type, message and stack trace of an exception escaping Application.Run,
                // plus the same for one level of inner exception.
                string str = "";
                string strDateInfo = "出现应用程序未处理的异常：" + DateTime.Now.ToString() + "\r\n";
                if (ex != null) {
                    str = string.Format(strDateInfo + "异常类型：{0}\r\n异常消息：{1}\r\n异常信息：{2}\r\n",
                    ex.GetType().Name, ex.Message, ex.StackTrace);
                    if (ex.InnerException != null) {
                        str += string.Format(strDateInfo + "InnerException异常类型：{0}\r\n异常消息：{1}\r\n异常信息：{2}\r\n",
                   ex.InnerException.GetType().Name, ex.InnerException.Message, ex.InnerException.StackTrace);

                    }
                }
                else {
                    str = string.Format("应用程序线程错误:{0}", ex);
                }
                GLog.WriteLog(str);
            }

        }

        private static void OnApplicationExit(object sender, EventArgs e) {
            try {
                // The mutex is released before closing so the name becomes free for the next
                // launch. Any error here is ignored.
                if (appMutex != null) { 
                    appMutex.ReleaseMutex();
                    appMutex.Close();
                }
            }
            catch {
                // 不抛异常
            }
        }

        /// <summary>
        /// Formats the same report as Main's catch block, for exceptions raised on the UI thread.
        /// </summary>
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e) {
            string str = "";
            string strDateInfo = "出现应用程序未处理的异常：" + DateTime.Now.ToString() + "\r\n";
            Exception error = e.Exception;
            if (error != null) {
                str = string.Format(strDateInfo + "异常类型：{0}\r\n异常消息：{1}\r\n异常信息：{2}\r\n", error.GetType().Name, error.Message, error.StackTrace);
                if (error.InnerException != null)
                {
                    str += string.Format(strDateInfo + "InnerException异常类型：{0}\r\n异常消息：{1}\r\n异常信息：{2}\r\n",
                   error.InnerException.GetType().Name, error.InnerException.Message, error.InnerException.StackTrace);

                }
            }
            else {
                str = string.Format("应用程序线程错误:{0}", e);
            }
            GLog.WriteLog(str);
        }
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
            string str = "";
            // ExceptionObject may be something other than an Exception. In that case the cast
            // gives null, and the event arguments object is formatted instead.
            Exception error = e.ExceptionObject as Exception;
            string strDateInfo = "出现应用程序未处理的异常：" + DateTime.Now.ToString() + "\r\n";
            if (error != null) {
                str = string.Format(strDateInfo + "Application UnhandledException:{0};\n\r堆栈信息:{1}", error.Message, error.StackTrace);
                if (error.InnerException != null)
                {
                    str += string.Format(strDateInfo + "InnerException异常类型：{0}\r\n异常消息：{1}\r\n异常信息：{2}\r\n",
                   error.InnerException.GetType().Name, error.InnerException.Message, error.InnerException.StackTrace);

                }

            }
            else
            {
                str = string.Format("Application UnhandledError:{0}", e);
            }
            GLog.WriteLog(str);
        }
    }
}
