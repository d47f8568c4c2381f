/*
 * Loads every query definition from the query file once, at construction. It first tries to
 * decrypt the file text and falls back to reading it as plain XML, then keeps the queries as
 * QueryModel objects found by numeric id. The get, insert/update and scalar methods look a
 * definition up by id and pass it, with a string parameter dictionary, to DBHelper, which runs it.
 * The transaction methods only delegate to the same DBHelper, so begin, commit and rollback calls
 * share its state with the query calls. UploadCSV combines these: the header row gives the
 * parameter names, then each data row runs one query inside a single transaction.
 */
using GALVILOR.COMMON;
using GALVILOR.COMMON.Configuration;
using GALVILOR.LOGGER;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace GALVILOR.DAL
{
    public class DBManager : IDisposable
    {
        string[] _paramStr;
        public string[] param_str
        {
            get
            { return _paramStr; }
            set { _paramStr = value; }
        }

        //Constants to hold XML tag or attribute values
        private const string xmlelementappconfig = "AppConfig";
        private const string xmlelementQueries = "queries";
        private const string xmlelementQuery = "query";
        private const string xmlelementSql = "sql";
        private const string xmlelementParameters = "parameters";
        private const string xmlattributeId = "id";
        private const string xmlattributeCommandtype = "commandType";
        private const string xmlattributeIsparameterised = "isParameterised";

        /// <summary>
        /// Filled only by initializeList. Ids are not checked for uniqueness, so if an id repeats,
        /// FirstOrDefault returns the first one in file order.
        /// </summary>
        List<QueryModel> _queryList;
        string r_sfilePath;
        DBHelper _dbHelper;
        ConfigDatabase _dbConfig;
        /// <summary>
        /// Set to true when the file text decrypted without throwing, and to false when it was read
        /// as plain XML.
        /// </summary>
        bool rvbl_encr_flag = false;

        EncryptDecrypt rvcl_encr_decr_objc = new EncryptDecrypt();

        public DBManager(string _filePath, IConfig config)
        {
            // The cast throws InvalidCastException if the config is not a ConfigDatabase. The path
            // argument takes the place of the QUERYFILE setting that the other constructor reads.
            _dbConfig = (ConfigDatabase)config;
            r_sfilePath = _filePath;
            _dbHelper = new DBHelper(_dbConfig);
            // Queries are loaded here, so a missing or unreadable query file makes construction
            // fail, not the first query call.
            initializeList();
        }
        public DBManager(IConfig _config)
        {
            _dbConfig = (ConfigDatabase)_config;
            r_sfilePath = _dbConfig.QUERYFILE;
            _dbHelper = new DBHelper(_config);
            initializeList();
        }
        //Function to Return DataTable
        public DataTable getDataTable(int _queryId, Dictionary<string,string> _parameterdict=null)
        {
            DataTable dt;

            try
            {
                dt = new DataTable();
                // An id that is not in the file gives null, and that null is passed to the helper
                // unchanged; the other lookup methods work the same way.
                var _queryModel = _queryList.FirstOrDefault(x => x.queryId == _queryId);
                dt = _dbHelper.ExecuteDataTable(_queryModel, _parameterdict);
            
                return dt;
            }
            catch (Exception)
            {
                
                throw;
            }
        }

        //Function to Return DataSet 
        public DataSet getData(int _queryId, Dictionary<string, string> _parameterdict = null)
        {
            DataSet ds;

            try
            {
                ds = new DataSet();
                
                var _queryModel = _queryList.FirstOrDefault(x => x.queryId == _queryId);
                
                ds = _dbHelper.ExecuteDataSet(_queryModel, _parameterdict);
                return ds;
            }
            catch (Exception)
            {
              
                throw;
            }
        }
        /// <summary>
        /// Returns the helper's result for a non-query command and forwards the queryIdentifier
        /// values as given.
        /// </summary>
        public int instUpdateData(int _queryId, Dictionary<string, string> _parameterdict = null,params string[] queryIdentifier )
        {
            int res;
            try
            {
                res = 0;
                var _queryModel = _queryList.FirstOrDefault(x => x.queryId == _queryId);
                res = _dbHelper.ExecuteNonQuery(_queryModel, _parameterdict, queryIdentifier);

                return res;
            }
            catch (Exception)
            {
                
                throw;
            }
        }

        //Function to Return Execute Scalar.
        public object getScalarData(int _queryId, Dictionary<string, string> _parameterdict = null)
        {
            object r_obj;
            try
            {
                r_obj = new object();
                var _queryModel = _queryList.FirstOrDefault(x => x.queryId == _queryId);
                r_obj = _dbHelper.ExecuteScalar(_queryModel, _parameterdict);
                return r_obj;
            }
            catch (Exception)
            {
              
                throw;
            }
        }

        private void initializeList()
        {
            //File reading and sql query parsing will be done here and the pasred query object is assigned to QueryList
            _queryList = new List<QueryModel>();

            // The whole file is read into one string before any decryption or parsing.
            FileStream rvcl_filestrm_objc = new FileStream(r_sfilePath, FileMode.Open, FileAccess.Read);
            StreamReader rvcl_strmrdr_objc = new StreamReader(rvcl_filestrm_objc);
            string sAppConfig = rvcl_strmrdr_objc.ReadToEnd();

            rvcl_filestrm_objc.Flush();
            rvcl_filestrm_objc.Close();

            string r_sXMlData = null;


            try
            {
                // Any exception from Decrypt is taken to mean the text is not encrypted, so a
                // plain XML file loads through the catch branch below.
                r_sXMlData = rvcl_encr_decr_objc.Decrypt(sAppConfig);
                rvbl_encr_flag = true;
            }
            catch (Exception)
            {
                r_sXMlData = sAppConfig;
                rvbl_encr_flag = false;
            }

            XDocument xDoc=null;

            try
            {
                xDoc = XDocument.Parse(r_sXMlData);
            }
            catch (Exception)
            {
                throw;
            }

            // Each query element needs id, commandType and isParameterised attributes and a sql
            // child. If one is missing, .Value throws NullReferenceException, and a non-numeric id
            // throws FormatException. Parameters are parsed only when isParameterised is exactly
            // "Y", so "y" or "N" leaves them null. Every model gets the same PLACEHOLDER from the
            // config.
            _queryList = xDoc.Elements(xmlelementappconfig).Elements(xmlelementQueries).Elements(xmlelementQuery).Select(xml =>
                new QueryModel()
                {
                    queryId = Convert.ToInt32(xml.Attribute(xmlattributeId).Value),
                    query = xml.Element(xmlelementSql).Value,
                    placeHolder = _dbConfig.PLACEHOLDER,
                    type = this.getCommandType(xml.Attribute(xmlattributeCommandtype).Value),
                    isparameterised = xml.Attribute(xmlattributeIsparameterised).Value,
                    Parameters = xml.Attribute(xmlattributeIsparameterised).Value == "Y" ? QueryModel.ParseParameter(xml.Element(xmlelementParameters)) : null
                }).ToList();
        }

        /// <summary>
        /// Only the exact string "1" selects a stored procedure. "0", "SP", an empty string or any
        /// other value runs as text.
        /// </summary>
        private CommandType getCommandType(string type)
        {
            if (type == "1")
                return CommandType.StoredProcedure;
            else
                return CommandType.Text; // default
        }

        public bool UploadCSV(int _queryId, Stream MemStrem)
        {
            QueryModel query = _queryList.FirstOrDefault(x => x.queryId == _queryId);

            // The first row read is the header: its cells become the parameter names, each with an
            // empty value. A repeated header name makes Add throw ArgumentException before any
            // transaction starts.
            CsvFileReader reader = new CsvFileReader(MemStrem);
            CsvRow row = new CsvRow();
            reader.ReadRow(row);
            Dictionary<string, string> _parameterDictionery = new Dictionary<string, string>();
            for (int i = 0; i < row.Count; i++)
                _parameterDictionery.Add(row[i], "");

            _dbHelper.BeginTransaction();
            // ReadRow refills the same row object, so the dictionary values are emptied and
            // overwritten for each line; a name without a cell in the line stays empty. For header
            // a,b and data cells " 1" and "x ", the query runs with a=1 and b=x after trimming.
            while (reader.ReadRow(row))
            {
                try
                {
                    // Values are matched to names by position, using the dictionary's enumeration
                    // order. A row with more cells than the header makes ElementAt throw
                    // ArgumentOutOfRangeException, which leads to the rollback below.
                    foreach (string key in _parameterDictionery.Keys.ToList())
                        _parameterDictionery[key] = "";
                    for (int i = 0; i < row.Count; i++)
                        _parameterDictionery[_parameterDictionery.ElementAt(i).Key] = row[i].Trim();

                    _dbHelper.ExecNonQueryWithTrancation(query, _parameterDictionery);
                }
                catch (Exception)
                {
                    // The first failing row rolls back every row written so far and is logged with
                    // its raw line text, then the exception is rethrown. So true is returned only
                    // when every row succeeded.
                    _dbHelper.RollbackTransaction();
                    LogWriter.GetInstance().writeToGeneralLog("Error Occured while process row : " + row.LineText, System.Reflection.MethodBase.GetCurrentMethod().Name, GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.ERROR);
                    throw;
                }

            }
            // If no data rows follow the header, a transaction is still begun and committed with
            // nothing in it.
            _dbHelper.CommitTransaction();
            return true;
        }


        /// <summary>
        /// These three methods only delegate to DBHelper, so callers must pair begin with commit or
        /// rollback. The New variants below are a separate set that the helper also handles.
        /// </summary>
        public void BeginTransaction()
        {
            _dbHelper.BeginTransaction();
        }

        public void CommitTransaction()
        {
            _dbHelper.CommitTransaction();
        }

        public void RollbackTransaction()
        {
            _dbHelper.RollbackTransaction();
        }


        public void BeginNewTransaction()
        {
            _dbHelper.BeginNewTransaction();
        }
        public void CommitNewTransaction()
        {
            _dbHelper.CommitNewTransaction();
        }
        public void RollbackNewTransaction()
        {
            _dbHelper.RollbackNewTransaction();
        }

        /// <summary>
        /// System.Data.SQLite is loaded by reflection at run time, so no compile-time reference to
        /// it is needed. If the assembly cannot be found, Type.GetType returns null and
        /// CreateInstance throws. The connection opens an existing file (New=False), ChangePassword
        /// sets pwd on it, and the connection is then closed.
        /// </summary>
        public static void EncryptSQLiteFile(string path, string pwd)
        {
            try
            {
                Type connectionType = Type.GetType("System.Data.SQLite.SQLiteConnection, System.Data.SQLite");

                object connection = Activator.CreateInstance(connectionType, new object[] { "Data Source=" + path + ";New=False;Compress=True;" });

                MethodInfo method = connectionType.GetMethod("Open");
                method.Invoke(connection, new object[] { });


                method = connectionType.GetMethod("ChangePassword", new Type[] { typeof(string) });

                method.Invoke(connection, new object[] { pwd });
                method = connectionType.GetMethod("Close");
                method.Invoke(connection, new object[] { });
            }
            catch (Exception)
            {

                throw;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Disposal is delegated entirely to DBHelper.
        /// </summary>
        public void Dispose()
        {
            _dbHelper.Dispose();
        }

        #endregion
    }
}
