/*
 * Runs ConfigBll against a fresh SQLite file at the path GetAppPath reports. Two rows are inserted
 * and looked up by address, instance and database name; then one row is updated and the table is
 * listed again.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace WhyAutoReg.Tests
{
    public class ConfigStoreTests
    {
        /// <summary>
        /// Builds a config row for one shop user; the other fields are fixed, so rows differ only
        /// in user, address and port.
        /// </summary>
        private static wxsfcfg Cfg(string shopUser, string ip, string port)
        {
            return new wxsfcfg { shop_user_id = shopUser, db_ip = ip, db_port = port, db_inst = "SQL2008", db_name = "pos", db_uid = "hbv7", active = "0" };
        }

        [Fact]
        public void ConfigBllInsertsFindsListsAndUpdatesByShopUser()
        {
            // No install key in the registry: the helper's database lies under ConfigDal's default path.
            Assert.Equal(@"C:\Program Files\EVMETOR\hbposv10\whyhelper", ConfigBll.GetAppPath());
            TestFiles.NewConfigDb(ConfigBll.GetAppPath() + @"\wxsfcfg.db");

            ConfigBll.InsertCfg(Cfg("u1", "10.0.0.1", "1433"));
            ConfigBll.InsertCfg(Cfg("u2", "10.0.0.2", "1433"));
            Assert.Equal(1, ConfigBll.SelectCfg("10.0.0.1", "SQL2008", "pos").Rows.Count);
            // The same address with another instance finds nothing, so SelectCfg matches on the
            // instance as well.
            Assert.Equal(0, ConfigBll.SelectCfg("10.0.0.1", "SQL2012", "pos").Rows.Count);

            var changed = Cfg("u1", "10.0.0.9", "2433");
            changed.phone_code = "13800000000";
            // The row to change is found by shop_user_id, so u1 takes the new address and port.
            ConfigBll.UpdateCfg(changed);

            var rows = ConfigBll.SelectCfg().Rows.Cast<DataRow>().ToDictionary(r => (string)r["shop_user_id"]);
            // Still two rows, so the update added none; ToDictionary would also throw on a
            // duplicate shop_user_id.
            Assert.Equal(2, rows.Count);
            Assert.Equal("10.0.0.9", rows["u1"]["db_ip"]);
            Assert.Equal("2433", rows["u1"]["db_port"]);
            Assert.Equal("10.0.0.2", rows["u2"]["db_ip"]);
        }
    }
}
