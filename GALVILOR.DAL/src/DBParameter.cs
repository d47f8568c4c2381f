/*
 * Holds a parameter as a name and string value pair. Such pairs are collected in a list that
 * callers fill with AddParameter and can copy out as an array.
 */
using System.Collections.Generic;
using System.Linq;

namespace GALVILOR.DAL
{
    public class DBParameter
    {
        string _parameterName;
        public string parameterName
        {
            get { return _parameterName; }
            set { _parameterName = value; }
        }
        string _parameterValue;
        public string parameterValue
        {
            get { return _parameterValue; }
            set { _parameterValue = value; }
        }
    }
    public class DBParameterCollection : List<DBParameter>
    {
        public DBParameterCollection()
        { }

        public void AddParameter(string _parameterName, string _parameterValue)
        {
            this.Add(new DBParameter { parameterName = _parameterName, parameterValue = _parameterValue });
        }

        /// <summary>
        /// ToArray copies the current items, so parameters added later do not appear in the
        /// returned array.
        /// </summary>
        public DBParameter[] convertToArray()
        {
            return this.ToArray();
        }

    }
}
