/*
 * Example of the data-access library on PostgreSQL. It loads Config_DAL.cnf from beside the
 * program, starts the logger, runs the named queries of Queries.xml through DBManager (make the
 * table and a function, insert, read a table, a scalar and a function's out parameter, upload
 * members.csv) and prints what came back. The logger's threads keep a process alive, so it ends
 * with Environment.Exit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using GALVILOR.COMMON.Configuration;
using GALVILOR.LOGGER;

namespace GALVILOR.DAL.Example
{
    static class Program
    {
        static void Main()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            ConfigManager config = ConfigManager.GetInstance(new ConfigConstants.APPLICATIONS("DAL"));
            bool isStarted;
            LogWriter.GetInstance(config, "DAL", out isStarted);

            using (DBManager db = new DBManager(config.GetConfig("DATASERVICE")))
            {
                db.instUpdateData(1);
                db.instUpdateData(2);
                db.instUpdateData(3);
                Console.WriteLine("inserted: " + db.instUpdateData(4, new Dictionary<string, string> { { "id", "1" }, { "name", "Alice" } }));

                foreach (DataRow row in db.getDataTable(5).Rows)
                    Console.WriteLine("row: " + row["member_id"] + " " + row["member_name"]);
                Console.WriteLine("members: " + db.getScalarData(6));

                Dictionary<string, string> values = new Dictionary<string, string> { { "prefix", "A" } };
                db.getScalarData(7, values);
                Console.WriteLine("names starting with A (out parameter): " + values["count"]);

                using (FileStream csv = File.OpenRead("members.csv"))
                    Console.WriteLine("UploadCSV: " + db.UploadCSV(4, csv));
                foreach (DataRow row in db.getDataTable(5).Rows)
                    Console.WriteLine("row: " + row["member_id"] + " " + row["member_name"]);
            }
            Environment.Exit(0);
        }
    }
}
