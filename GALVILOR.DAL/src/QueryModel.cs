/*
 * Carries one parsed query definition: id, SQL text, command type, parameterised flag, placeholder
 * and an optional parameter list. DBManager fills it from the query file and passes it to the
 * helper to run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;

namespace GALVILOR.DAL
{
    public class QueryModel
    {
        //Const String to Protect Changes in the ParseParameter Method
        private const string xmlelementParam = "param";
        private int _queryId;
        private string _query;
        private string _placeHolder;
        private CommandType _type;
        /// <summary>
        /// Holds the raw isParameterised text. DBManager parses Parameters only when it is "Y"; for
        /// any other value Parameters stays null.
        /// </summary>
        private string _isparameterised;
        //Private List Storing the query Parameter
        private List<QueryParameter> r_Parameters;

        public QueryModel()
        { }

        //Method to return the list of Query Parameter
        public List<QueryParameter> Parameters { get { return r_Parameters; } set { r_Parameters = value; } }

        public int queryId
        {
            get { return _queryId; }
            set { _queryId = value; }
        }
        //Parse Parameter Element From XMLDoc
        public static List<QueryParameter> ParseParameter(XElement Parameters)
        {
            // Only direct param children are read, in document order. An empty parameters element
            // gives an empty list, and a missing one (a null argument) throws
            // NullReferenceException, which the catch rethrows unchanged.
            List<QueryParameter> _queryParamterList = new List<QueryParameter>();

            try
            {

                foreach (XElement _queryParam in Parameters.Elements(xmlelementParam))
                {
                    _queryParamterList.Add(new QueryParameter(_queryParam));
                }
            }
            catch (Exception)
            {

                throw;
            }

            return _queryParamterList;
        }

        public string query
        {
            get { return _query; }
            set { _query = value; }
        }
        public CommandType type
        {
            get { return _type; }
            set { _type = value; }
        }
        public string isparameterised
        {
            get { return _isparameterised; }
            set { _isparameterised = value; }
        }
        public string placeHolder
        {
            get { return _placeHolder; }
            set { _placeHolder = value; }
        }

    }

}
