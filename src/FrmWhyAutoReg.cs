/*
 * Runs the whole registration when the form loads and then closes the form, so the window never
 * waits for the user. It reads a comma-separated parameter file and builds a wxsfcfg record from
 * it: a database login chosen by product code, an encrypted password, a product name looked up in
 * ConfigApp.xml and a random auth code. The record is inserted through ConfigBll only if no
 * matching server entry exists. A new insert restarts the helper program and refreshes its desktop
 * shortcut; the parameter file is then deleted, and failures are logged through GLog before the
 * form closes.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using System.Text;

namespace WhyAutoReg
{
    public partial class FrmWhyAutoReg : Form
    {
        public FrmWhyAutoReg()
        {
            InitializeComponent();
        }

        private void FrmWhyAutoReg_Load(object sender, EventArgs e)
        {
            GLog.WriteLog("启动注册");
            //让注册器读取不在界面读取文本内容
            var filePath = @"C:\whyreg.txt";
            if (!File.Exists(filePath))
            {
                GLog.WriteLog("注册文件不存在");
                this.Close();
                return;
            }
            else
            {
                string whyreg = string.Empty;
                // Encoding.Default is the system's ANSI code page, so the file is read in that
                // encoding rather than as UTF-8.
                using (StreamReader sr = new StreamReader(filePath, Encoding.Default))
                {
                    whyreg = sr.ReadToEnd();   //读取文本内容
                }


                if (string.IsNullOrWhiteSpace(whyreg))
                {
                    GLog.WriteLog("注册参数不存在");
                    this.Close();
                    return;
                }
                //解析注册参数
                var wxSettintInfo = whyreg.Split(',');
                // Exactly seven comma-separated fields are required, though only the first five
                // are read: address, port, database name, instance and product code, in that
                // order.
                if (wxSettintInfo.Length != 7) {
                    GLog.WriteLog("注册参数不匹配");
                    this.Close();
                    return;
                }
                wxsfcfg m = new wxsfcfg();
                m.shop_user_id = "";
                m.shop_id = "";
                m.shop_pwd = "";
                m.db_ip =wxSettintInfo[0].Trim();
                m.db_port = wxSettintInfo[1].Trim();
                m.db_name = wxSettintInfo[2].Trim();
                m.db_inst = wxSettintInfo[3].Trim();
                //utf8密文加密
                switch (wxSettintInfo[4].Trim())
                {
                    // Each product code selects a fixed database login, and several codes share
                    // one user name.
                    case ("hbposev9"):
                        m.db_uid = "hbv7";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("hbposepro"):
                        m.db_uid = "hbpospro";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("issbakev10"):
                        m.db_uid = "issbakev10";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("estore10"):
                        m.db_uid = "hbv7";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("isszmbalv8"):
                        m.db_uid = "isszmbalv8";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("hbposv10"):
                        m.db_uid = "hbposV10";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("hbposv8"):
                        m.db_uid = "hbposV8";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("okbh10"):
                        m.db_uid = "ok";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("isszmv10"):
                        m.db_uid = "isszmv10";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("eShop5"):
                        m.db_uid = "starishop";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("EYBaby6"):
                        m.db_uid = "starishop";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("issyytv3"):
                        m.db_uid = "issyytv3";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("issabmyv7"):
                        m.db_uid = "issabmyv7";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("isszmbalv3"):
                        m.db_uid = "isszmbalv3";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("issrestv8"):
                        m.db_uid = "isscy4";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("issrestv6"):
                        m.db_uid = "isscy4";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("issplazav5"):
                        m.db_uid = "iss";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;
                    case ("isscymsbs3"):
                        m.db_uid = "issfoodv6";
                        m.db_pwd = "DB_PASSWORD_PLACEHOLDER";
                        break;

                }
                // A product code matching no case leaves db_uid and db_pwd null. DESEncrypt turns
                // the null password into an empty string, and the record can still be saved if
                // ConfigApp.xml knows the code.
                m.db_pwd = Common.DESEncrypt(m.db_pwd);
                var prodType = GetProductName(wxSettintInfo[4].Trim());
                // Registration stops before anything is written when the code has no entry in
                // ConfigApp.xml or that file is missing.
                if (string.IsNullOrWhiteSpace(prodType))
                {
                    GLog.WriteLog("无匹配版本");
                    this.Close();
                    return;
                }
                m.evmetor_prod_type = prodType;
                // New records start inactive, with a 32-character auth code drawn from digits and
                // uppercase letters.
                m.active = "0";
                m.auth_code = Common.CheckRandomCode(32);
                m.communicatetype = "";

                try
                {
                    DataTable dt = ConfigBll.SelectCfg(m.db_ip, m.db_inst, m.db_name);
                    // A server entry is inserted only if it is not already stored, matched on
                    // address, instance and database name; only then does the restart follow. An
                    // existing entry is left untouched, yet the parameter file is still deleted
                    // below.
                    if (dt == null || dt.Rows.Count <= 0)
                    {
                        ConfigBll.InsertCfg(m);
                        GLog.WriteLog("注册信息写入微会员助手成功");
                        ReStartProcess();
                        GLog.WriteLog("重启微会员助手");
                    }

                }
                catch (Exception ex)
                {
                    GLog.WriteLog("本地写配置信息异常:" + ex.Message);
                    // Returning here skips the deletion, so the parameter file stays on disk and a
                    // later run retries the registration.
                    this.Close();
                    return;
                }
                try
                {
                    // Deleting the file marks the registration as consumed. A failure is only
                    // logged, and the form still closes.
                    System.IO.FileInfo t = new System.IO.FileInfo(filePath);
                    t.Delete();
                    GLog.WriteLog("删除注册文件");
                }
                catch (Exception ex)
                {
                    GLog.WriteLog("删除注册文件异常:" + ex.Message);
                }
                this.Close();
            }
        }

        /// <summary>
        /// 重启进程
        /// </summary>
        public void ReStartProcess()
        {
            //获取正在运行的进程
            System.Diagnostics.Process[] pro = System.Diagnostics.Process.GetProcesses();
            // Every running process whose name contains the helper's name is killed and waited
            // for, so the new instance does not start beside an old one. A process that cannot be
            // killed is logged, and the loop goes on.
            for (int i = 0; i < pro.Length; i++)
            {
                System.Diagnostics.Process _process = pro[i];
                if (_process.ProcessName.Contains("WxShopOfflineServerV3"))
                {
                    try
                    {
                        _process.Kill(); 
                        _process.WaitForExit();//等待进程完成退出
                    }
                    catch (Exception ex)
                    {
                        GLog.WriteLog("关闭微会员助手进程异常:"+ex.Message);
                    }
                }
            }

            try
            {
                var wDir = ConfigBll.GetAppPath();
                var wPath = Path.Combine(wDir, "WxShopOfflineServerV3.exe");
                // The executable is looked for in the folder resolved by ConfigDal. If it is
                // absent, nothing is started and no shortcut is made.
                if (!File.Exists(wPath)) return;
                // The working directory is set to that folder, so the started program resolves
                // relative paths there rather than in this program's folder.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = wPath, WorkingDirectory =wDir + @"\" });
                Common.CreatShortCut(wPath);
            }
            catch (Exception ex)
            {
                GLog.WriteLog("启动微会员助手进程异常:" + ex.Message);
            }
        }

        /// <summary>
        /// 获取产品名称
        /// </summary>
        private string GetProductName(string key)
        {
            string productName = string.Empty;
            string filePath = Path.Combine(Application.StartupPath, "ConfigApp.xml");

            if (!File.Exists(filePath))
                return productName;

            XElement root = XElement.Load(filePath);
            if (root == null)
                return productName;

            // The first child element whose key attribute equals the code exactly, case included,
            // supplies its name attribute. No match returns an empty string.
            XElement element = root.Elements().FirstOrDefault(x => x.Attribute("key").Value == key);
            if (element != null)
                productName = element.Attribute("name").Value;

            return productName;
        }
    }
}
