/*
 * Exposes a static front over one shared ConfigDal instance, so every call uses the database path
 * and connection string that instance resolved once when the class was first used. Each method
 * forwards its arguments unchanged.
 */
using System.Data;
using System.Data.SQLite;

namespace WhyAutoReg {
    public class ConfigBll {
        #region Private Field

        private static ConfigDal _liteDal = new ConfigDal();

        #endregion

        #region Public Interface

        /// <summary>
        /// 获取当前路径
        /// </summary>
        /// <returns></returns>
        public static string GetAppPath() {
            return _liteDal.apppath;
        }

        /// <summary>
        /// 查询整个表只有一条数据，不需要条件 
        /// </summary>
        /// <returns></returns>
        public static DataTable SelectCfg() {
            return _liteDal.SelectCfg();
        }

        /// <summary>
        /// 判断服务器信息是否存在
        /// </summary>
        /// <param name="db_ip"></param>
        /// <returns></returns>
        public static DataTable SelectCfg(string db_ip,string db_inst,string db_name) {
            // Returns rows only for configurations matching all three of server address, instance
            // and database name. An empty table means none is stored.
            return _liteDal.SelectCfg(db_ip,db_inst,db_name);
        }

        /// <summary>
        /// 新增数据
        /// </summary>
        /// <param name="m"></param>
        public static void InsertCfg(wxsfcfg m) {
            _liteDal.InsertCfg(m);
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="m"></param>
        public static void UpdateCfg(wxsfcfg m) {
            _liteDal.UpdateCfg(m);
        }

        #endregion
    }
}
