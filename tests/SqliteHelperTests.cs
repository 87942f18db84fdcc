/*
 * Tests SqliteHelper on a fresh database per test: xUnit creates a new class instance for each
 * test, and _helper is built in the field initializer. The tests cover the statement-list
 * ExecuteSql, a statement run inside a transaction the caller holds, and the parameterised query
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace WhyAutoReg.Tests
{
    public class SqliteHelperTests
    {
        private readonly SqliteHelper _helper = TestFiles.NewConfigDb(Path.Combine(TestFiles.NewFolder(), "wxsfcfg.db"));

        /// <summary>
        /// One parameterised insert; a list of these is what the list overload of ExecuteSql runs.
        /// </summary>
        private static SqlLiteTranParm Insert(string ip)
        {
            return new SqlLiteTranParm
            {
                CommandText = "insert into wxsfcfg (db_ip, db_name) values (@ip, 'pos')",
                SqlParam = new List<SQLiteParameter> { new SQLiteParameter("@ip", ip) }
            };
        }

        private long Count()
        {
            return (long)_helper.GetSingle("select count(*) from wxsfcfg");
        }

        [Fact]
        public void StatementListIsAppliedAllOrNothing()
        {
            // The second statement names a table that does not exist, so the list must fail as a
            // whole, and the first insert must not remain.
            var failing = new List<SqlLiteTranParm> { Insert("10.0.0.1"), new SqlLiteTranParm { CommandText = "insert into missing values (1)" } };
            Assert.ThrowsAny<Exception>(() => _helper.ExecuteSql(failing));
            Assert.Equal(0, Count());

            // A successful list returns 1 here, not the two rows it inserted.
            Assert.Equal(1, _helper.ExecuteSql(new List<SqlLiteTranParm> { Insert("10.0.0.1"), Insert("10.0.0.2") }));
            Assert.Equal(2, Count());
        }

        [Fact]
        public void CallersTransactionDecidesWhetherTheStatementStays()
        {
            foreach (bool commit in new[] { false, true })
            {
                // Run once rolled back and once committed; the count after each shows whether the
                // caller's choice alone decided the outcome.
                SQLiteTransaction trans = _helper.BeginSQLTrans();
                // The connection is kept so that it can be closed after the transaction ends,
                // leaving Count to use its own connection.
                var conn = trans.Connection;
                Assert.Equal(1, _helper.ExecuteSql("insert into wxsfcfg (db_ip) values (@ip)", new[] { new SQLiteParameter("@ip", "10.0.0.3") }, trans));
                if (commit) trans.Commit(); else trans.Rollback();
                conn.Close();
                Assert.Equal(commit ? 1 : 0, Count());
            }
        }

        [Fact]
        public void QueriesTakeParameters()
        {
            _helper.ExecuteSql(new List<SqlLiteTranParm> { Insert("10.0.0.1"), Insert("10.0.0.2") });
            var ip = new[] { new SQLiteParameter("@ip", "10.0.0.2") };

            Assert.Equal(1L, _helper.GetSingle("select count(*) from wxsfcfg where db_ip=@ip", ip));
            var table = _helper.GetData("select db_ip, db_name from wxsfcfg where db_ip<>@ip", new[] { new SQLiteParameter("@ip", "10.0.0.2") });
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal("10.0.0.1", table.Rows[0]["db_ip"]);
            // A query that matches no row gives null, and a null parameter array is accepted.
            Assert.Null(_helper.GetSingle("select db_ip from wxsfcfg where db_ip='none'", null));
            // GetReader takes its parameters as separate arguments; the using block disposes the
            // reader.
            using (SQLiteDataReader reader = _helper.GetReader("select db_ip from wxsfcfg where db_ip=@ip", new SQLiteParameter("@ip", "10.0.0.2")))
            {
                Assert.True(reader.Read());
                Assert.Equal("10.0.0.2", reader.GetString(0));
                Assert.False(reader.Read());
            }
        }
    }
}
