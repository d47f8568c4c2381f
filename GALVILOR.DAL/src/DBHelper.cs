/*
 * Wraps one open ADO.NET connection per instance and runs text or stored-procedure commands on it,
 * returning tables, data sets, scalars, readers or affected-row counts. Constructors resolve a
 * DbProviderFactory through AssemblyProvider, either by invariant name or by first writing a
 * provider row into the system.data table, then create and open the connection, which stays open
 * until Dispose. Older overloads build into the shared _command field, while QueryModel overloads
 * build a fresh command, fill its parameters from a value dictionary and copy output values back
 * into it. A separate static set of methods opens and closes a new connection per call, using
 * settings stored by getObject.
 */
using System;
using System.Data;
using System.Data.Common;

using GALVILOR.COMMON.Configuration;

using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

using System.Xml.Linq;
using GALVILOR.LOGGER;

namespace GALVILOR.DAL
{
    public class DBHelper : IDisposable
    {

        #region Decl
        /// <summary>
        /// Set only by the IConfig constructor. createCommand and createNewCommand read its
        /// OracleBindByName flag, so instances built by the other constructors never set
        /// BindByName.
        /// </summary>
        private ConfigDatabase _dbConfig;
        /// <summary>
        /// Static, so the lock in the constructors that write provider rows serialises every
        /// instance's edits to the shared system.data provider table.
        /// </summary>
        private static object _syncDBHelper = new object();
        private IDbConnection _connection = null;
        private IDbCommand _command = null;        
        string _connectionString = string.Empty;
        string _providerName = string.Empty;
        AssemblyProvider _assemblyProvider = null;
        DbDataAdapter _dbDataAdapter = null;
        /// <summary>
        /// Starts true for each instance. It is cleared when the configured invariant name already
        /// exists in the provider table, and that makes the constructor remove the row before
        /// adding it again.
        /// </summary>
        bool addProvider = true;

        /// <summary>
        /// Single shared instance handed out by getObject. It is built with the parameterless
        /// constructor and so has no connection of its own.
        /// </summary>
        private static DBHelper _dbHelper;
        #endregion

        #region Transaction
        private IDbTransaction _transaction = null;
        /// <summary>
        /// Only its top entry is read, by the QueryModel ExecuteNonQuery overload, which enlists
        /// its command in that transaction when the stack is not empty.
        /// </summary>
        private Stack<IDbTransaction> _transStack = new Stack<IDbTransaction>();

        public void BeginTransaction()
        {
            // Needs the open connection made by a connecting constructor; with the parameterless
            // constructor _connection is null and this call throws. Only
            // ExecNonQueryWithTrancation assigns this transaction to its command.
            _transaction = _connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            // Committing or rolling back without a prior BeginTransaction throws instead of doing
            // nothing.
            if (_transaction != null)
            {
                _transaction.Commit();
            }
            else
            {
                throw new Exception("Null transaction Exception");
            }
        }

        public void RollbackTransaction()
        {
            if (_transaction != null)
            {
                _transaction.Rollback();
            }
            else
            {
                throw new Exception("Null transaction Exception");
            }
        }
        /// <summary>
        /// Pushes a new transaction on _transStack; the Commit and Rollback below end the newest.
        /// </summary>
        public void BeginNewTransaction()
        {
            _transStack.Push(_connection.BeginTransaction());
        }

        public void CommitNewTransaction()
        {
            if (_transStack.Count > 0)
            {
                _transStack.Pop().Commit();
            }
            else
            {
                throw new Exception("Null transaction Exception");
            }
        }

        public void RollbackNewTransaction()
        {
            if (_transStack.Count > 0)
            {
                _transStack.Pop().Rollback();
            }
            else
            {
                throw new Exception("Null transaction Exception");
            }
        }
        #endregion

        #region .ctor
        public DBHelper()
        {
        }

        /// <summary>
        /// Constructor to initialize instances
        /// </summary>
        /// <param name="_config">database configuration</param>
        public DBHelper(IConfig _config)
        {
            // The lock covers the whole scan, remove and add on the static system.data table plus
            // connection opening, so two instances configuring providers at once cannot interleave
            // their row edits.
            lock (_syncDBHelper)
            {
                // The cast throws InvalidCastException if the configuration passed in is not a
                // ConfigDatabase.
                _dbConfig = (ConfigDatabase)_config;


                _connectionString = _dbConfig.CONNECTIONSTRING;
                _providerName = _dbConfig.PROVIDER;

                // The system.data section is exposed as a DataSet whose first table lists
                // registered providers with the columns Name, Description, InvariantName and
                // AssemblyQualifiedName, keyed on InvariantName.
                DataSet oDataSet = ConfigurationManager.GetSection("system.data") as DataSet;

                // Looks for an existing row whose invariant name equals the configured provider;
                // the string comparison is ordinal and case-sensitive.
                foreach (DataRow dr in oDataSet.Tables[0].Rows)
                {
                    string invariantName = dr["InvariantName"] as string;
                    if (invariantName == _providerName)
                    {
                        addProvider = false;
                        break;
                    }
                }
                DataRow removeRow;
                // The existing row is removed first because InvariantName is the table's key, and
                // adding a second row with the same value would throw a ConstraintException.
                // Removing it also lets the configured values replace the registered ones.
                if (!addProvider)
                {
                    removeRow = oDataSet.Tables[0].Rows.Find(_providerName);
                    oDataSet.Tables[0].Rows.Remove(removeRow);

                }

                // Values go in column order: display name, description, invariant name, then the
                // assembly-qualified factory type that DbProviderFactories.GetFactory(DataRow)
                // later loads.
                oDataSet.Tables[0].Rows.Add(_dbConfig.NAME,//name
                                            _dbConfig.DESCRIPTION,//DESCRIPTION
                                            _dbConfig.PROVIDER,//providername  
                                            _dbConfig.TYPE);//type

                //Fetching the provider factoryName with the providerName
                DataRow drProvider = oDataSet.Tables[0].Rows.Find(_providerName);
                //Initializing provider instance
                if (drProvider != null)
                {
                    // Passing the row rather than the name makes the factory come from the type
                    // stored in this row.
                    _assemblyProvider = new AssemblyProvider(drProvider);
                }
                else
                {
                    throw new Exception("Unable to load provider");

                }

                //Creating and Opening the Connection
                
                createConnection();
                // The connection is opened here and stays open for the instance's lifetime. Every
                // instance method reuses it, and only Dispose closes it.
                openConnection();
            }

        }

        /// <summary>
        /// Constructor to initialize instances
        /// </summary>
        /// <param name="connectionString">connection string value</param>
        /// <param name="providerName">provider name</param>
        public DBHelper(string connectionString, string providerName)
        {
            // Resolves the factory by invariant name alone, so the provider must already be
            // registered in configuration, and nothing is written to the provider table. An
            // unregistered name fails when createConnection first reads Factory.
            _connectionString = connectionString;
            _providerName = providerName;
            //Initializing provider instance
            _assemblyProvider = new AssemblyProvider(providerName);
            //Creating and Opening the Connection
            createConnection();
            openConnection();
        }

        /// <summary>
        /// Constructor to initialize instances
        /// </summary>
        /// <param name="connectionString">connection string value</param>
        /// <param name="providerName">provider invariant name</param>
        /// <param name="name">provider name</param>
        /// <param name="description">provider description</param>
        /// <param name="type">factory provider's assemblies</param>
        public DBHelper(string connectionString, string providerName, string name, string description, string type)
        {
            _connectionString = connectionString;
            _providerName = providerName;

            // Takes the same lock as the IConfig constructor, so the two cannot interleave their
            // edits of the shared provider table.
            lock (_syncDBHelper)
            {
                // Repeats the IConfig constructor's remove-then-add of the provider row, using the
                // caller's name, description and assembly-qualified type instead of configuration
                // values.
                DataSet oDataSet = ConfigurationManager.GetSection("system.data") as DataSet;

                foreach (DataRow dr in oDataSet.Tables[0].Rows)
                {
                    string invariantName = dr["InvariantName"] as string;
                    if (invariantName == _providerName)
                    {
                        addProvider = false;
                        break;
                    }
                }
                DataRow removeRow;
                if (!addProvider)
                {
                    removeRow = oDataSet.Tables[0].Rows.Find(_providerName);
                    oDataSet.Tables[0].Rows.Remove(removeRow);

                }

                // Argument order must match the table's column order; passing type in another position
                // would store it as the name or description.
                oDataSet.Tables[0].Rows.Add(name,//name
                                            description,//DESCRIPTION
                                            _providerName,//providername  
                                            type);//type

                //Fetching the provider factoryName with the providerName
                DataRow drProvider = oDataSet.Tables[0].Rows.Find(_providerName);
                //Initializing provider instance
                if (drProvider != null)
                {
                    _assemblyProvider = new AssemblyProvider(drProvider);
                }
                else
                {
                    throw new Exception("Unable to load provider");

                }

                //Creating and Opening the Connection
                createConnection();
                openConnection();
            }

        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Method to create the connection 
        /// </summary>
        /// <remarks>The provider will find the type of connection instance</remarks>
        private void createConnection()
        {
            //Creating connection 
            _connection = _assemblyProvider.Factory.CreateConnection();
            //Assign connection string
            _connection.ConnectionString = _connectionString;
        }

        /// <summary>
        /// Method to open the connection 
        /// </summary> 
        private void openConnection()
        {
            // Opening happens inside the constructor, so a wrong connection string or unreachable
            // server makes construction itself throw.
            _connection.Open();
        }
        /// <summary>
        /// Method to close the connection 
        /// </summary>
        private void closeConnection()
        {
            // Errors while closing are swallowed so that Dispose can still dispose the connection,
            // adapter and command.
            try
            {
                _connection.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// method to create command instance
        /// </summary>
        /// <remarks>The provider will find the type of command instance</remarks>
        public void createCommand()
        {
            // Replaces the shared _command on every call, so methods that use it must not overlap,
            // and Dispose releases only the latest one.
            _command = _assemblyProvider.Factory.CreateCommand();

            // BindByName is attempted only when configuration asks for it. Without it, Oracle
            // commands bind parameters by position rather than by name.
            if (_dbConfig != null && _dbConfig.OracleBindByName)
            {
                try
                {
                    // This workaround is needed to be able to set the BindByName
                    // property on the OracleCommand object without a compile time
                    // dependency on the Oracle provider.

                    var prop = _command.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);

                    // A command with no writable BindByName property is left unchanged, and the
                    // empty catch ignores any reflection failure, so the flag never stops command
                    // creation.
                    if ((null != prop) && prop.CanWrite)
                    {
                        prop.SetValue(_command, true, null);
                    }
                }
                catch { }
            }
        }

        public IDbCommand createNewCommand()
        {
            // Returns a new command instead of touching _command, so the QueryModel overloads
            // leave the shared field alone; Dispose does not track this command.
            IDbCommand command = _assemblyProvider.Factory.CreateCommand();
            if (_dbConfig != null && _dbConfig.OracleBindByName)
            {
                try
                {
                    // This workaround is needed to be able to set the BindByName
                    // property on the OracleCommand object without a compile time
                    // dependency on the Oracle provider.

                    var prop = command.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);

                    if ((null != prop) && prop.CanWrite)
                    {
                        prop.SetValue(command, true, null);
                    }
                }
                catch { }
            }
            return command;
        }
        private DbParameter getParameter()
        {
           // Parameters come from the same factory as the command, so their concrete type matches
           // the command's parameter collection.
            return _assemblyProvider.Factory.CreateParameter();
        }

        private void addParameters(DBParameterCollection _parameterList, string _placeHolder="")
        {
            // A null list adds nothing. Each name is the placeholder prefix plus the stored name:
            // prefix "@" with name "id" gives "@id", and an empty prefix leaves names as stored.
            // Parameters go into _command, so createCommand must run first.
            if (_parameterList != null)
            {
                foreach (DBParameter parameter in _parameterList)
                {
                    DbParameter _param = getParameter();
                    _param.ParameterName = _placeHolder + parameter.parameterName;
                    _param.Value = parameter.parameterValue;
                    _command.Parameters.Add(_param);
                }
            }
        }

        private void addParameters(List<QueryParameter> _queryParameter,Dictionary<string, string> paramValues, IDbCommand localCommand=null)
        {
            // With a parameter list, every query parameter is added, with or without a dictionary.
            // It starts with its default value, which the dictionary entry for its paramKey
            // replaces when one exists. For example, p_id with key "id" and default "0" gets "42"
            // when paramValues holds id=42, and keeps "0" otherwise.
            if (_queryParameter != null)
            {
                foreach (QueryParameter parameter in _queryParameter)
                {
                    DbParameter _param = getParameter();
                    _param.ParameterName = parameter.Param;
                    _param.Value = parameter.paramDefaultvalue;
                    if (parameter.IsOutParameter)
                        _param.Direction = ParameterDirection.Output;
                    // A cursor parameter is rebuilt as the provider's OracleParameter, found by
                    // reflection in the factory's assembly and created with type RefCursor and
                    // Output direction; the dictionary is not consulted for it. First throws if no
                    // type of that name exists, so this path needs an Oracle provider.
                    if (parameter.IsOraclecursor)
                    {
                        var type = _assemblyProvider.Factory.GetType().Assembly.GetTypes().First(c => c.Name == "OracleParameter");
                        var oracleDbType = type.Assembly.GetTypes().First(c => c.Name == "OracleDbType");
                        _param= (DbParameter)Activator.CreateInstance(type, parameter.Param, System.Enum.Parse(oracleDbType, "RefCursor"),ParameterDirection.Output);
                    }
                    else if (paramValues != null && paramValues.ContainsKey(parameter.paramKey))
                    {
                        _param.Value = paramValues[parameter.paramKey];
                    }
                    // A supplied command receives the parameter; otherwise it goes into the shared
                    // _command.
                    if (localCommand == null)
                    {
                        _command.Parameters.Add(_param);
                    }
                    else
                    {
                        localCommand.Parameters.Add(_param);
                    }                    
                }
            }
            else if (_queryParameter != null && _queryParameter.Any(c => c.IsOraclecursor))
            {
                _queryParameter.ForEach(parameter =>
                    {
                        if (parameter.IsOraclecursor)
                        {
                            var type = _assemblyProvider.Factory.GetType().Assembly.GetTypes().First(c => c.Name == "OracleParameter");
                            var oracleDbType = type.Assembly.GetTypes().First(c => c.Name == "OracleDbType");
                          DbParameter  _param = (DbParameter)Activator.CreateInstance(type, parameter.Param, System.Enum.Parse(oracleDbType, "RefCursor"), ParameterDirection.Output);
                            if (localCommand == null)
                            {
                                _command.Parameters.Add(_param);
                            }
                            else
                            {
                                localCommand.Parameters.Add(_param);
                            }  
                        }
                    });
            }
        }

        private void processOutParameters(QueryModel Query, Dictionary<string, string> paramValues, IDbCommand localCommand = null)
        {
            // Runs after execution because providers fill output values only once the command has
            // finished. Each out parameter's value is read under its provider name (Param) and
            // written back into paramValues under its paramKey, overwriting the input, so the
            // caller reads results from the same dictionary.
            if (paramValues != null && Query.Parameters != null)
            {
                foreach (QueryParameter parameter in Query.Parameters)
                {
                    if (parameter.IsOutParameter)
                    {
                        if (localCommand == null)
                        {
                            // Values are stored as strings: an integer output of 7 becomes "7",
                            // and a DBNull output becomes an empty string.
                            paramValues[parameter.paramKey] = ((DbParameter)(_command.Parameters[parameter.Param])).Value.ToString();
                        }
                        else
                        {
                            paramValues[parameter.paramKey] = ((DbParameter)(localCommand.Parameters[parameter.Param])).Value.ToString();
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Method to get dataadapter instance
        /// </summary>
        public DbDataAdapter  getDataAdapter()
        {
            // Each call returns a new adapter. The execute methods keep the most recent one in
            // _dbDataAdapter so that Dispose can release it.
            return _assemblyProvider.Factory.CreateDataAdapter();
        }

        #endregion

        #region Execute Data Table
        /// <summary>
        /// Method to execute query and return datatble object
        /// </summary>
        /// <param name="commandText">Command Text</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>Datatable object</returns>
        public DataTable ExecuteDataTable(string commandText, CommandType commandType, string _placeHolder = "", DBParameterCollection _parameterList=null)
        {        
            DataTable dt = new DataTable();

            try
            {  
                //Creating command
                createCommand();
                //Assigning connection and command texts
                _command.Connection = _connection;
                _command.CommandText = commandText;
                _command.CommandType = commandType;

                // Fill opens and closes a connection only when it finds it closed. This connection
                // is already open, so it stays open after the call.
                addParameters(_parameterList, _placeHolder);
                //Creating data 
                _dbDataAdapter = getDataAdapter();
                //setting the command
                _dbDataAdapter.SelectCommand = (DbCommand)_command;
                //Fetching the datatable
                _dbDataAdapter.Fill(dt);
            }
            catch (Exception)
            {
                // The bare throw rethrows with the original stack trace, so callers see the
                // provider's exception unchanged.
                throw;
            }
            return dt;
        }

        public DataTable ExecuteDataTable(QueryModel Query, Dictionary<string, string> paramValues)
        {
            DataTable dt = new DataTable();

            try
            {
                IDbCommand localCommand = createNewCommand();
                //Assigning connection and command texts
                localCommand.Connection = _connection;
                localCommand.CommandText = Query.query;
                localCommand.CommandType = Query.type;
                
                // The flag comparison is exact and case-sensitive. Any other value, including "y"
                // or null, runs the query without parameters and skips the output copy.
                if (Query.isparameterised == "Y")             
                {
                    addParameters(Query.Parameters, paramValues, localCommand);
                }

                //Creating data 
                _dbDataAdapter = getDataAdapter();
                //setting the command
                _dbDataAdapter.SelectCommand = (DbCommand)localCommand;
                //Fetching the datatable
                _dbDataAdapter.Fill(dt);

                // Output values are read only after Fill, because by then Fill has closed its
                // reader and the provider has set the out parameters.
                if (Query.isparameterised == "Y") 
                {
                    processOutParameters(Query, paramValues, localCommand);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }
        #endregion

        #region Execute Non Query
        /// <summary>
        /// Method to execute non query 
        /// </summary>
        /// <param name="commandText">command text</param>
        /// <param name="commandType">command type</param>
        /// <returns>returns the rows affected for insert or update or delete</returns>
        public int ExecuteNonQuery(string commandText, CommandType commandType, string _placeHolder="", DBParameterCollection _parameterList=null)
        {
            // Returns the provider's affected-row count; ADO.NET providers report -1 for
            // statements other than insert, update and delete. No transaction is assigned to this
            // command.
            int _rowsAffected = 0;
            
            createCommand();
            _command.Connection = _connection;
            _command.CommandText = commandText;
            _command.CommandType = commandType;

            addParameters(_parameterList, _placeHolder);

            _rowsAffected = _command.ExecuteNonQuery();

            
            return _rowsAffected;
        }

        public int ExecNonQueryWithTrancation(QueryModel Query, Dictionary<string, string> paramValues)
        {
            // Requires BeginTransaction first; without a current transaction it throws before
            // building any command.
            if (_transaction == null)
            {
                throw new Exception("Null transaction Exception");
            }
            int _rowsAffected = 0;
            IDbCommand localCommand = createNewCommand();
            //Assigning connection and command texts
            localCommand.Connection = _connection;
            localCommand.CommandText = Query.query;
            localCommand.CommandType = Query.type;

            // Providers such as SqlClient reject a command on a connection with a pending
            // transaction unless the command carries that transaction, so the command is enlisted
            // before it runs.
            localCommand.Transaction = _transaction;
            if (Query.isparameterised == "Y")
            {
                addParameters(Query.Parameters, paramValues, localCommand);
            }
            _rowsAffected = localCommand.ExecuteNonQuery();

            if (Query.isparameterised == "Y")
            {
                processOutParameters(Query, paramValues, localCommand);
            }


            return _rowsAffected;
        }

        public int ExecuteNonQuery(QueryModel Query, Dictionary<string, string> paramValues, params string[] queryIdentifier)
        {
            int _rowsAffected = 0;


            IDbCommand localCommand = createNewCommand();
            localCommand.Connection = _connection;
            // Extra arguments are substituted with string.Format, so "DELETE FROM {0}" with
            // "ORDERS" gives "DELETE FROM ORDERS". With no arguments the text is used as is, so
            // braces are interpreted only when arguments are passed, and a format item without a
            // matching argument throws FormatException.
            localCommand.CommandText = queryIdentifier.Length > 0 ? string.Format(Query.query, queryIdentifier) : Query.query;
            localCommand.CommandType = Query.type;

            if (Query.isparameterised == "Y")
            {
                addParameters(Query.Parameters, paramValues, localCommand);
            }
            // Unlike the other QueryModel overloads, this one enlists its command in the newest
            // transaction on _transStack when the stack is not empty.
            if (_transStack.Count > 0)
            {
                localCommand.Transaction = _transStack.Peek();
            }
            _rowsAffected = localCommand.ExecuteNonQuery();
            if (Query.isparameterised == "Y")
            {
                processOutParameters(Query, paramValues, localCommand);
            }


            return _rowsAffected;
        }
        #endregion

        #region Execute Data Set
        /// <summary>
        /// Method to execute query and return dataset object
        /// </summary>
        /// <param name="commandText">Command Text</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>dataset object</returns>
        public DataSet ExecuteDataSet(string commandText, CommandType commandType, string _placeHolder, DBParameterCollection _parameterList=null)
        {
            DataSet ds = new DataSet();

            try
            {
                createCommand();
                _command.Connection = _connection;
                // In text containing "begin" in any letter case, CRLF is reduced to LF, so
                // "BEGIN\r\n x;\r\nEND;" becomes "BEGIN\n x;\nEND;". The test is a plain substring
                // match, so an identifier such as begin_date in ordinary SQL also triggers it.
                _command.CommandText = commandText.ToLower().Contains("begin") ? commandText.Replace("\r\n", "\n") : commandText;
                _command.CommandType = commandType;

                addParameters(_parameterList, _placeHolder);

                _dbDataAdapter = getDataAdapter();
                _dbDataAdapter.SelectCommand = (DbCommand)_command;
                // Each result set of a batch becomes its own table, named Table, Table1 and so on.
                _dbDataAdapter.Fill(ds);
            }
            catch (Exception)
            {
                throw;
            }
            return ds;
        }

        /// <summary>
        /// Method to execute query and return dataset object
        /// </summary>
        /// <param name="Query">query definition</param>
        /// <param name="paramValues">parameter values</param>
        /// <returns>dataset object</returns>
        public DataSet ExecuteDataSet(QueryModel Query, Dictionary<string, string> paramValues)
        {
            DataSet ds = new DataSet();

            try
            {
                IDbCommand localCommand = createNewCommand();
                //Assigning connection and command texts
                localCommand.Connection = _connection;
                localCommand.CommandText = Query.query;
                localCommand.CommandType = Query.type;

                if (Query.isparameterised == "Y")              
                {
                    addParameters(Query.Parameters, paramValues, localCommand);
                }

                _dbDataAdapter = getDataAdapter();
                _dbDataAdapter.SelectCommand = (DbCommand)localCommand;
                // Each returned result set, such as each RefCursor output of an Oracle procedure,
                // becomes a separate table in ds.
                _dbDataAdapter.Fill(ds);

                if (Query.isparameterised == "Y")
                {
                    processOutParameters(Query, paramValues,localCommand);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return ds;
        }
        #endregion

        #region Execute Scalar
        /// <summary>
        /// Method to execute query and return object object
        /// </summary>
        /// <param name="commandText">Command Text</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>object object</returns>
        public object ExecuteScalar(string commandText, CommandType commandType, string _placeHolder, DBParameterCollection _parameterList=null)
        {
            // Returns the first column of the first row, or null when there are no rows; extra
            // columns and rows are ignored.
            object val = null;
         
            createCommand();
            _command.Connection = _connection;
            _command.CommandText = commandText;
            _command.CommandType = commandType;

            addParameters(_parameterList, _placeHolder);


            val = _command.ExecuteScalar();

            return val;
        }

        /// <summary>
        /// Method to execute query and return object object
        /// </summary>
        /// <param name="commandText">Command Text</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>object object</returns>
        public object ExecuteScalar(string commandText, CommandType commandType)
        {
            object val = null;

            createCommand();
            _command.Connection = _connection;
            _command.CommandText = commandText;
            _command.CommandType = commandType;

            val = _command.ExecuteScalar();

            return val;
        }

        public object ExecuteScalar(QueryModel Query, Dictionary<string, string> paramValues)
        {
             // Output values are copied back after ExecuteScalar returns, so a procedure can
             // return a scalar and set out parameters in one call.
             object val = null;

            IDbCommand localCommand = createNewCommand();
             //Assigning connection and command texts
             localCommand.Connection = _connection;
             localCommand.CommandText = Query.query;
             localCommand.CommandType = Query.type;

            if (Query.isparameterised == "Y")              
            {
                addParameters(Query.Parameters, paramValues, localCommand);
            }
                      
            val = localCommand.ExecuteScalar();
            if (Query.isparameterised == "Y")
            {
                processOutParameters(Query, paramValues, localCommand);
            }

            return val;
        }
        #endregion

        #region Execute Reader
        /// <summary>
        /// Method to execute query and return reader object
        /// </summary>
        /// <param name="commandText">Command Text</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>datareader object</returns>
        public IDataReader ExecuteReader(string commandText, CommandType commandType)
        {
            // The reader is returned open on the instance's shared connection and nothing here
            // closes it. The caller must close it and keep the DBHelper undisposed while reading,
            // because Dispose closes the connection.
            IDataReader dr = null;

         
            createCommand();
            _command.Connection = _connection;
            _command.CommandText = commandText;
            _command.CommandType = commandType;

            dr = _command.ExecuteReader();
            //We cannot close the connection here because the reader still needs it

            return dr;
        }

        #endregion

        #region Static Method


        #region Declaration
        /// <summary>
        /// Static state used only by the s-prefixed methods. Every such call overwrites
        /// _sconnection and _scommand, which each thread holds for itself, so calls on two threads
        /// run on their own connections; getObject overwrites the connection string and provider.
        /// </summary>
        [ThreadStatic]
        private static IDbConnection _sconnection;
        [ThreadStatic]
        private static IDbCommand _scommand;
        static string _sconnectionString = string.Empty;
        static string _sproviderName = string.Empty;
        static AssemblyProvider _sassemblyProvider = null;

        [ThreadStatic]
        static DbDataAdapter _sdbDataAdapter;
        #endregion

        /// <summary>
        /// Returns the same lazily created instance every time, but re-points the static settings
        /// on each call, so the latest call decides which database the static methods reach.
        /// </summary>
        public static DBHelper getObject(string connectionString, string providerName)
        {
            if (_dbHelper == null)
            {
                _dbHelper = new DBHelper();
            }

            _sconnectionString = connectionString;
            _sproviderName = providerName;
            // A new provider wrapper on each call means the factory is resolved again on the next
            // static execute.
            _sassemblyProvider = new AssemblyProvider(providerName);

            return _dbHelper;
        }

        #region Helper Methods
        /// <summary>
        /// Method to create the connection 
        /// </summary>
        /// <remarks>The provider will find the type of connection instance</remarks>
        private static void sCreateConnection()
        {
            //Creating connection 
            _sconnection = _sassemblyProvider.Factory.CreateConnection();
            //Assign connection string
            _sconnection.ConnectionString = _sconnectionString;
        }

        /// <summary>
        /// Method to open the connection 
        /// </summary> 
        private static void sOpenConnection()
        {
            // Must follow sCreateConnection. The static methods open the connection only after the
            // command is set up, and close it themselves after executing.
            _sconnection.Open();
        }
        /// <summary>
        /// Method to close the connection 
        /// </summary>
        private static void sCloseConnection()
        {
            // Unlike closeConnection, errors here are not swallowed and reach the caller.
            _sconnection.Close();
        }

        /// <summary>
        /// method to create command instance
        /// </summary>
        /// <remarks>The provider will find the type of command instance</remarks>
        private static void sCreateCommand()
        {
            // The static command never gets BindByName, whatever the configuration, because the
            // static path has no ConfigDatabase.
            _scommand = _sassemblyProvider.Factory.CreateCommand();
        }

        /// <summary>
        /// Method to get dataadapter instance
        /// </summary>
        private static DbDataAdapter sGetDataAdapter()
        {
            return _sassemblyProvider.Factory.CreateDataAdapter();
        }

        #endregion

        #region Execute Data Table
        /// <summary>
        /// Method to execute query and return datatble object
        /// </summary>
        /// <param name="commandText">Command Text</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>Datatable object</returns>
        public static DataTable sExecuteDataTable(string commandText, CommandType commandType)
        {
            DataTable dt = new DataTable();

            try
            {
                // Requires getObject first; otherwise _sassemblyProvider is null and creating the
                // connection throws.
                sCreateConnection();
                sCreateCommand();

                _scommand.Connection = _sconnection;
                _scommand.CommandText = commandText;
                _scommand.CommandType = commandType;

                // The connection is opened before Fill, so Fill leaves it open and the close in
                // the finally below is what ends it, also when Fill throws.
                sOpenConnection();
                _sdbDataAdapter = sGetDataAdapter();
                _sdbDataAdapter.SelectCommand = (DbCommand)_scommand;
                _sdbDataAdapter.Fill(dt);
            }
            catch (Exception)
            {
                throw;

            }
            finally
            {
                sCloseConnection();
            }
          
            return dt;
        }
        #endregion
      
        #region Execute Non Query
        /// <summary>
        /// Method to execute non query 
        /// </summary>
        /// <param name="commandText">command text</param>
        /// <param name="commandType">command type</param>
        /// <returns>returns the rows affected for insert or update or delete</returns>
        public static int sExecuteNonQuery(string commandText, CommandType commandType)
        {
            int _rowsAffected = 0;
            
         
            // Each call uses a new connection opened and closed around a single statement, so no
            // connection state carries over between static calls.
            sCreateConnection();
            sCreateCommand();

            _scommand.Connection = _sconnection;
            _scommand.CommandText = commandText;
            _scommand.CommandType = commandType;

            try
            {
                sOpenConnection();
                _rowsAffected = _scommand.ExecuteNonQuery();
            }
            finally
            {
                sCloseConnection();
            }

            return _rowsAffected;
        }
        #endregion
      
        #region Execute Data Set
        /// <summary>
        /// Method to execute query and return dataset object
        /// </summary>
        /// <param name="commandText">Command Text</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>dataset object</returns>
        public static DataSet sExecuteDataSet(string commandText, CommandType commandType)
        {
            DataSet ds = new DataSet();

            try
            {
                sCreateConnection();
                sCreateCommand();

                _scommand.Connection = _sconnection;
                _scommand.CommandText = commandText;
                _scommand.CommandType = commandType;

                sOpenConnection();
                _sdbDataAdapter = sGetDataAdapter();
                _sdbDataAdapter.SelectCommand = (DbCommand)_scommand;
                _sdbDataAdapter.Fill(ds);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                sCloseConnection();
            }

            return ds;
        }
        #endregion

        #region Execute Scalar
        /// <summary>
        /// Method to execute query and return object object
        /// </summary>
        /// <param name="commandText">Command Text</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>object object</returns>
        public static object sExecuteScalar(string commandText, CommandType commandType)
        {
            object val = null;

            sCreateConnection();
            sCreateCommand();

            _scommand.Connection = _sconnection;
            _scommand.CommandText = commandText;
            _scommand.CommandType = commandType;

            try
            {
                sOpenConnection();
                val = _scommand.ExecuteScalar();
            }
            finally
            {
                sCloseConnection();
            }

            return val;
        }
        #endregion

        #region Execute Reader
        /// <summary>
        /// Method to execute query and return reader object
        /// </summary>
        /// <param name="commandText">Command Text</param>
        /// <param name="commandType">Command Type</param>
        /// <returns>datareader object</returns>
        public static IDataReader sExecuteReader(string commandText, CommandType commandType)
        {
            IDataReader dr = null;


            sCreateConnection();
            sCreateCommand();

            _scommand.Connection = _sconnection;
            _scommand.CommandText = commandText;
            _scommand.CommandType = commandType;

            sOpenConnection();
            // CloseConnection ties the connection's lifetime to the reader: closing or disposing
            // the returned reader closes the connection, and until then it stays open. When no
            // reader comes back, the connection is closed here.
            try
            {
                dr = _scommand.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception)
            {
                sCloseConnection();
                throw;
            }

            return dr;
        }

        #endregion

        #endregion

        #region Overridden ToString()
        public override string ToString()
        {
            // Reports the provider's connection class name, for example
            // System.Data.SqlClient.SqlConnection. It needs a connection, so the instance from the
            // parameterless constructor throws here.
            return _connection.GetType().FullName;
        }
        #endregion

        #region GetConnection
        /// <summary>
        /// Method to get the connection object 
        /// </summary>
        public IDbConnection GetConnection
        {
            get
            {
                // Exposes the live, open connection so callers can build their own commands on it.
                // Disposing it from outside breaks every later call on this instance.
                return _connection;
            }
        }
        #endregion

        /// <summary>
        /// Releases everything the instance holds; the helper cannot run commands afterwards
        /// because its connection is disposed.
        /// </summary>
        public void Dispose()
        {
            // Dispose of resources held by this instance.
            Dispose(true);

            // Suppress finalization of this disposed instance.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) 
        { 
            // Managed objects are touched only when disposing is true. From the finalizer the flag
            // is false and nothing is released, because those objects may already have been
            // finalized.
            if (disposing) 
            {
                // Dispose managed resources. 

                if (_connection != null)
                {
                    // Only an open connection is closed, and closeConnection swallows any error so
                    // disposal continues.
                    if (_connection.State ==ConnectionState.Open )
                    {
                        closeConnection();
                    }
                    _connection.Dispose();
                }

                // Dropping the reference is all that is done for the provider, since
                // AssemblyProvider holds nothing disposable.
                if (_assemblyProvider != null) 
                {
                    _assemblyProvider = null;
                }

                // Only the most recent adapter and the shared _command are released; commands from
                // createNewCommand are not tracked here.
                if (_dbDataAdapter != null)
                {
                    _dbDataAdapter.Dispose();
                }

                if (_command != null)
                {
                    _command.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs only if Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~DBHelper()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(true) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }
    }
}
