/*
 * Stores and reads registration settings in a local SQLite table named wxsfcfg. The constructor
 * locates the install folder from the registry, falls back to a fixed path when it is missing, and
 * points the helper at a database file in a subfolder of it. The query and write methods then run
 * parameterised SQL through that helper.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace WhyAutoReg {
    public class ConfigDal {
        private SqliteHelper _liteHelper;
        /// <summary>
        /// Folder holding the database file. It is also exposed through ConfigBll.GetAppPath as the
        /// folder of the program that FrmWhyAutoReg restarts.
        /// </summary>
        public string apppath = string.Empty;

        #region Public Constructors

        public ConfigDal() {
            _liteHelper = new SqliteHelper();

            apppath = CheckSetupPath();
           
            // An empty registry result selects a fixed default folder. Otherwise the subfolder is
            // appended to the registered path; for example, a registered D:\App becomes
            // D:\App\whyhelper.
            if (apppath != "") apppath += @"\whyhelper"; else apppath = @"C:\Program Files\EVMETOR\hbposv10\whyhelper";

            var localdbpath = apppath + @"\wxsfcfg.db";
            _liteHelper.ConnectString = @"Data Source=" + localdbpath + @";Emulator=True;Encoding=UTF8;";
            _liteHelper.LocalDbPath = localdbpath;
        }

        public string CheckSetupPath() {
            string appPath = "";
            Microsoft.Win32.RegistryKey reg = null;
            // On a 64-bit system the key is read from the Wow6432Node view, where 32-bit
            // installers register. A missing key and a missing Path value both yield an empty
            // string.
            if (Environment.Is64BitOperatingSystem) {
                reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\EVMETOR\hbpos\" + "10.0");
            }
            else {
                reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\EVMETOR\hbpos\" + "10.0");
            }

            //若无返回空
            if (reg == null) {
                return appPath;
            }
            //存在则返回软件路径
            object path = reg.GetValue("Path");
            reg.Close();
            if (path != null) {
                appPath = path.ToString();
            }
            return appPath;
        }
        #endregion


        public DataTable SelectCfg() {
            string sqlStr = "select * from wxsfcfg";
            return _liteHelper.GetData(sqlStr);
        }

        /// <summary>
        /// 是否有这个服务器配置信息
        /// </summary>
        /// <param name="db_ip"></param>
        /// <returns></returns>
        public DataTable SelectCfg(string db_ip, string db_inst, string db_name) {
            // Selecting the constant 1 only reports existence: the row count tells the caller
            // whether a match exists, and no column values come back.
            string sqlStr = "select 1 from wxsfcfg where db_ip=@db_ip and db_inst=@db_inst and db_name=@db_name";
            SQLiteParameter[] parms = new SQLiteParameter[]{
                new SQLiteParameter("@db_ip", db_ip),
                new SQLiteParameter("@db_inst", db_inst),
                new SQLiteParameter("@db_name",db_name)
            };
            return _liteHelper.GetData(sqlStr, parms);
        }

        public void InsertCfg(wxsfcfg m) {
            // Writes all twelve listed columns from the model, including the generated auth code
            // and active flag. shop_pwd and phone_code are not stored by this insert.
            string strSql = @"
            insert into wxsfcfg (shop_user_id,shop_id,db_ip,db_port,db_inst,db_uid,db_pwd,db_name,auth_code,active,evmetor_prod_type,communicatetype) 
            values(@shop_user_id,@shop_id,@db_ip,@db_port,@db_inst,@db_uid,@db_pwd,@db_name,@auth_code,@active,@evmetor_prod_type,@communicatetype)";
            SQLiteParameter[] parms = new SQLiteParameter[]{
                        new SQLiteParameter("@shop_user_id",m.shop_user_id),
                        new SQLiteParameter("@shop_id",m.shop_id),
                        new SQLiteParameter("@db_ip",m.db_ip),
                        new SQLiteParameter("@db_port", m.db_port),
                        new SQLiteParameter("@db_inst", m.db_inst),
                        new SQLiteParameter("@db_uid", m.db_uid),
                        new SQLiteParameter("@db_pwd", m.db_pwd),
                        new SQLiteParameter("@db_name",m.db_name),
                        new SQLiteParameter("@auth_code",m.auth_code),
                        new SQLiteParameter("@active",m.active),
                        new SQLiteParameter("@evmetor_prod_type",m.evmetor_prod_type),
                        new SQLiteParameter("@communicatetype",m.communicatetype)
                        
            };
            _liteHelper.ExecuteSql(strSql, parms);
        }

        /// <summary>
        /// 更新数据库配置信息(完善配置信息)
        /// </summary>
        /// <param name="m"></param>
        public void UpdateCfg(wxsfcfg m) {
            // Updates only the database connection fields of the row whose shop_user_id matches.
            // If no row matches, nothing changes.
            string strSql = @"
            update  wxsfcfg set db_ip=@db_ip,db_port=@db_port,db_inst=@db_inst,
            db_uid=@db_uid,db_pwd=@db_pwd,db_name=@db_name 
            where shop_user_id=@shop_user_id";

            // Null model fields are replaced by empty strings, so those columns receive empty text
            // instead of the model's null.
            SQLiteParameter[] parms = new SQLiteParameter[]{
                new SQLiteParameter("@shop_user_id",m.shop_user_id==null?"":m.shop_user_id),
                new SQLiteParameter("@db_ip",m.db_ip==null?"":m.db_ip),
                new SQLiteParameter("@db_port",m.db_port==null?"":m.db_port),
                new SQLiteParameter("@db_inst",m.db_inst==null?"":m.db_inst),
                new SQLiteParameter("@db_uid",m.db_uid==null?"":m.db_uid),
                new SQLiteParameter("@db_pwd",m.db_pwd==null?"":m.db_pwd),
                new SQLiteParameter("@db_name",m.db_name==null?"":m.db_name),
                new SQLiteParameter("@phone_code",m.phone_code==null?"":m.phone_code)
            };
            _liteHelper.ExecuteSql(strSql, parms);
        }
    }
}
