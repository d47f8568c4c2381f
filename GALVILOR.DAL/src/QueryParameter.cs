/*
 * Builds one read-only parameter definition from a param element of the query file: its text, its
 * key, an optional default value and two flags. QueryModel.ParseParameter creates one for each
 * param element.
 */
using System;
using System.Xml.Linq;

namespace GALVILOR.DAL
{
    public class QueryParameter
    {
        //These are the constant strings to store the xml attribute and tag name
        private const string xmlattributeKey = "key";
        private const string xmlattributeDefaultvalue = "defaultValue";
        private const string _xmlattrIsOraclecursor = "isOraclecursor";
        private const string _xmlattrIsOutParameter = "isOutParameter";

        public readonly string Param;
        public readonly string paramKey;
        public readonly string paramDefaultvalue;
        public readonly bool IsDefaultValSet;
        public readonly bool IsOraclecursor;
        public readonly bool IsOutParameter;

        public QueryParameter(XElement Parameter)
        {
            Param = Parameter.Value;
            // The key attribute is required; without it, .Value throws NullReferenceException.
            paramKey = Parameter.Attribute(xmlattributeKey).Value;

            //Populate Default value
            if (Parameter.Attribute(xmlattributeDefaultvalue) != null)
            {
                // IsDefaultValSet separates a missing default from an empty one: defaultValue=""
                // sets it to true with an empty string.
                IsDefaultValSet = true;
                paramDefaultvalue = Parameter.Attribute(xmlattributeDefaultvalue).Value;
            }

            //Initialize is oracle cursor property
            if (Parameter.Attribute(_xmlattrIsOraclecursor) != null)
            {
                // Only the attribute's presence is tested, so isOraclecursor="false" still sets
                // the flag to true. The isOutParameter check below works the same way.
                IsOraclecursor = true;
            }
            else
            {
                IsOraclecursor = false;
            }

            //Initialize is Out parameter
            if (Parameter.Attribute(_xmlattrIsOutParameter) != null)
            {
                IsOutParameter = true;
            }
            else
            {
                IsOutParameter = false;
            }
        }
    }
}
