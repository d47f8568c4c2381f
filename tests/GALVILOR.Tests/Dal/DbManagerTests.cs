/*
 * Runs DBManager against a live database with the shipped configuration and queries, addressed by
 * number. Query 4 inserts a member, 5 reads members back, 6 counts them, 7 returns a count through
 * an out parameter and 8 returns two result sets. xUnit builds a new instance per test, so the
 * constructor runs statements 1 to 3 before every test. The assertions count on the members table
 * starting empty. Dispose releases the manager afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Transactions;
using GALVILOR.COMMON.Configuration;
using GALVILOR.DAL;
using GALVILOR.LOGGER;
using Xunit;

namespace GALVILOR.Tests.Dal
{
    /// <summary>
    /// Runs the shipped Config_DAL.cnf and Queries.xml against the PostgreSQL server they name.
    /// </summary>
    public class DbManagerTests : IDisposable
    {
        /// <summary>
        /// Every helper and test here shares this one manager, including its transaction state.
        /// </summary>
        private readonly DBManager _db;

        public DbManagerTests()
        {
            // Mono's WCF client leaves an ambient transaction on the test thread after the WCF
            // tests, and Npgsql would enlist the connection in it.
            Transaction.Current = null;
            // Written again where ConfigManager looks for it in the test domain.
            TestConfig.Write("DAL", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config_DAL.cnf")));
            ConfigManager config = ConfigManager.GetChangedInstance(new ConfigConstants.APPLICATIONS("DAL"));
            bool isStarted;
            // The logger is created only when no instance exists yet, since earlier test classes
            // in the same process may have started it.
            if (LogWriter.GetInstance() == null)
                LogWriter.GetInstance(config, "DAL", out isStarted);
            _db = new DBManager(config.GetConfig("DATASERVICE"));
            // The tests' counts, such as exactly one row after a single insert, depend on these
            // statements leaving the members table empty.
            _db.instUpdateData(1);
            _db.instUpdateData(2);
            _db.instUpdateData(3);
        }

        public void Dispose()
        {
            _db.Dispose();
        }

        private int Insert(int id, string name)
        {
            // Query 4 binds the id and name keys; the result is the number of rows written, which
            // NonQueryReportsTheRowsItWrote expects to be 1.
            return _db.instUpdateData(4, new Dictionary<string, string> { { "id", id.ToString() }, { "name", name } });
        }

        private object Count()
        {
            // With an empty dictionary query 6 falls back to its parameter defaults and counts
            // every member; callers compare the result to long values.
            return _db.getScalarData(6, new Dictionary<string, string>());
        }

        [Fact]
        public void NonQueryReportsTheRowsItWrote()
        {
            Assert.Equal(1, Insert(1, "Alice"));
        }

        [Fact]
        public void DataTableHoldsTheRowsInOrder()
        {
            // Inserted out of id order, so the assertion shows query 5 sorts by member id rather
            // than returning insertion order.
            Insert(2, "Bob");
            Insert(1, "Alice");

            DataTable table = _db.getDataTable(5);

            Assert.Equal(new[] { "1 Alice", "2 Bob" }, table.Rows.Cast<DataRow>().Select(r => r["member_id"] + " " + r["member_name"]));
        }

        [Fact]
        public void DataSetHoldsATablePerStatement()
        {
            Insert(1, "Alice");

            DataSet data = _db.getData(8);

            // Query 8 yields two tables: member rows first, then a single count read back as a
            // long.
            Assert.Equal(2, data.Tables.Count);
            Assert.Equal("Alice", data.Tables[0].Rows[0]["member_name"]);
            Assert.Equal(1L, data.Tables[1].Rows[0]["members"]);
        }

        [Fact]
        public void ScalarBindsParameterDefaultsWithoutADictionary()
        {
            Insert(1, "Alice");
            Insert(5, "Eve");

            Assert.Equal(2L, _db.getScalarData(6));
            // Binding from to 3 drops the count from 2 to 1: id 1 is excluded and id 5 kept, while
            // the default used without a dictionary keeps both.
            Assert.Equal(1L, _db.getScalarData(6, new Dictionary<string, string> { { "from", "3" } }));
        }

        [Fact]
        public void OutParameterComesBackUnderItsKey()
        {
            Insert(1, "Alice");
            Insert(2, "Anna");
            Insert(3, "Bob");
            Dictionary<string, string> values = new Dictionary<string, string> { { "prefix", "A" } };

            // Query 7 writes its out parameter back into the same dictionary under count, as a
            // string; with prefix A it counts Alice and Anna, giving "2".
            _db.getScalarData(7, values);

            Assert.Equal("2", values["count"]);
        }

        [Fact]
        public void TransactionCommitKeepsAndRollbackDropsTheRows()
        {
            _db.BeginTransaction();
            Insert(1, "Alice");
            _db.CommitTransaction();
            _db.BeginTransaction();
            Insert(2, "Bob");
            _db.RollbackTransaction();

            // Only Alice, committed in the first transaction, survives the rollback of Bob, so
            // Count gives 1.
            Assert.Equal(1L, Count());
        }

        [Fact]
        public void NewTransactionCommitKeepsAndRollbackDropsTheRows()
        {
            _db.BeginNewTransaction();
            Insert(1, "Alice");
            _db.RollbackNewTransaction();
            _db.BeginNewTransaction();
            Insert(2, "Bob");
            _db.CommitNewTransaction();

            Assert.Equal(1L, Count());
            // After CommitNewTransaction no new transaction is open, so a second commit throws
            // with this exact message.
            Assert.Equal("Null transaction Exception", Assert.Throws<Exception>(() => _db.CommitNewTransaction()).Message);
        }

        [Fact]
        public void UploadCsvWritesEveryRowOrNone()
        {
            Assert.True(_db.UploadCSV(4, new MemoryStream(Encoding.ASCII.GetBytes("id,name\n1,Alice\n2,\"Bob, Jr.\"\n"))));
            Assert.Equal(2L, Count());

            // The second file fails on the non-numeric id x in its second row. The count staying
            // at 2 shows that Carol, written first, was dropped too.
            Assert.ThrowsAny<Exception>(() => _db.UploadCSV(4, new MemoryStream(Encoding.ASCII.GetBytes("id,name\n3,Carol\nx,Dave\n"))));
            Assert.Equal(2L, Count());
        }

        [Fact]
        public void UploadCsvLeavesCellsMissingFromARowEmpty()
        {
            // The row "2" has no name cell, and the assertion expects an empty string, not null,
            // in member_name for it.
            Assert.True(_db.UploadCSV(4, new MemoryStream(Encoding.ASCII.GetBytes("id,name\n1,Alice\n2\n"))));

            Assert.Equal(new[] { "Alice", "" }, _db.getDataTable(5).Rows.Cast<DataRow>().Select(r => (string)r["member_name"]));
        }
    }
}
