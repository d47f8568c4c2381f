/*
 * Lazily resolves and caches the ADO.NET DbProviderFactory that DBHelper uses to create
 * connections, commands, parameters and adapters. The factory is looked up either by provider
 * invariant name or from a row of the system.data provider table, whichever the constructor
 * supplied.
 */
using System.Data;
using System.Data.Common;
using GALVILOR.COMMON.Configuration;

using GALVILOR.LOGGER;

namespace GALVILOR.DAL
{
    internal class AssemblyProvider
    {
        string _providerName = string.Empty;
        DbProviderFactory _factory = null;
        DataRow _providerRow = null;

        public AssemblyProvider()
        {
            _providerName=string.Empty;
        }

        public AssemblyProvider(string providerName)
        {
            _providerName = providerName;
        }

        public AssemblyProvider(DataRow providerRow)
        {
            _providerRow = providerRow;
        }

        internal DbProviderFactory Factory
        {
            get 
            {
                if (_factory == null)
                {
                    // A non-empty name wins and an empty name falls back to the row, so the
                    // DataRow constructor depends on _providerName staying empty.
                    if (_providerName != string.Empty)
                    {
                        _factory = DbProviderFactories.GetFactory(_providerName);
                    }
                    else
                    {
                        _factory = DbProviderFactories.GetFactory(_providerRow);
                    }
                }
                return _factory; 
            }
        }
    }
}
