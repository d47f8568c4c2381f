using GALVILOR.COMMON.Configuration;
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IdentityModel.Selectors;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using static GALVILOR.COMMON.Constants;
using System.Windows;

namespace GALVILOR.COMMON
{
    /// <summary>
    /// Being static and top-level lets ToBytes, ToDataSet, Compress, UnCompress and CenterString
    /// act as extension methods wherever this namespace is imported. The only state lives in the
    /// public static dictionaries near the end, created once when the class is first used.
    /// GetFormattedString and its relatives read them on every call, so a change made at run time
    /// to one of those tables, such as a NotifData width, shows up in every later notification
    /// line.
    /// </summary>
    public static class CommonMethods
    {
        #region "ENUMS"

        /// <summary>
        /// Callback through which the trace-writing helpers hand over a finished line. Those
        /// helpers pass only the text, so memberName keeps its empty default. Exceptions thrown by
        /// the target are swallowed by the helpers' catch blocks and never reach their callers.
        /// </summary>
        public delegate void WritePT(string error, string memberName = "");

        /// <summary>
        /// Keys for MaxWidthDictionary, one per kind of displayed field. Several order columns
        /// share one key: DQ and MF reuse Amount, and both date columns reuse Date. A change to one
        /// width here therefore widens every column built from it.
        /// </summary>
        public enum MaxWidthConstantsEnum
        {
            SecurityName,
            Amount,
            Price,
            Yield,
            Date,
            OrderNo,
            SettlementType,
            Category,
            Activity,
            Side,
            AmountCondition,
            /// <summary>
            /// The explicit values leave 11, 38 and 39 unassigned, and ConditionRef = 21 matches
            /// the implicit count. The numbers serve only as dictionary keys, so what matters is
            /// that they stay distinct: an explicit value that collides with an implicit one would
            /// make the MaxWidthDictionary initializer throw on a duplicate key.
            /// </summary>
            PriceCondition = 12,
            MktProt,
            TimeCondition,
            GTT,
            TriggerOrderType,
            TriggerRef,
            TriggerPrice,
            TrailAmount,
            LimitOffset,
            ConditionRef = 21,
            Condition,            
            CondRefPriceYield,
            MktMaking,            
            Portfolio,
            Account,
            ClientName,
            CM,
            Market,
            SubMarket,
            ISIN,
            GenSpec,
            Warning,
            Status,
            ExceptionNo,
            Reason,
            TradeNo,
            SubBasketID = 40
        }
        //Order Notification arrangement
        public enum OrderNotifConstantsEnum
        {
            /// <summary>
            /// Members take implicit values from 0 in declaration order. Those numbers are the keys
            /// of NotificationWidthConstants, NotificationTitleConstants and the MessageFields
            /// dictionaries that callers pass in. Inserting or reordering a member renumbers
            /// everything after it, so any int keys stored or built elsewhere would then point at
            /// different columns.
            /// </summary>
            OrderNo,
            /// <summary>
            /// TwoWayID, BasketID, BracketID, RequestType, BalanceAmount, RefPrice, LimitSpread,
            /// TriggerSpread, TriggerTime, Timestamp, LinkCond, OCOAction, TM, IssueType, Module
            /// and the user members have no entry in NotificationWidthConstants. GetFormattedString
            /// therefore never emits them, even when MessageFields holds a value for them.
            /// </summary>
            TwoWayID,
            BasketID,
            BracketID,
            Activity,
            RequestType,
            Side,
            Status,
            SubMkt,
            Security,
            Maturity,
            SettlementType,
            Amount,
            BalanceAmount,
            Price,
            Yield,
            AmountCondition,
            DQ,
            MF,
            PriceYieldCond,
            MktProt,
            TimeCond,
            GTT,
            TriggerOrderType,
            TriggerRef,
            TriggerPrice,
            RefPrice,
            TrailingAmount,
            LimitOffset,
            LimitSpread,
            TriggerSpread,
            RefSecurity,
            CondRef,
            Condition,
            CondRefPriceYield,
            Warning,
            SettlementDate,
            TriggerTime,
            Timestamp,
            LinkCond,
            OCOAction,
            MktMaking,
            Portfolio,
            Account,
            ClientName,
            TM,
            CM,
            Market,
            IssueType,
            Category,
            GenSpec,
            ISIN,
            Reason,
            Module,
            AdminUser,
            CMUser,
            User,
            MakerUser,
            CheckerUser,
            ExceptionNo,
            TradeNo,
            SubBasketID
        }

        //Enum for MaxWidth Dictionary
        public enum MaxWidthConstantsEnumReporting
        {
            /// <summary>
            /// Keys for MaxWidthDictionaryReporting. The members match ReportingNotifConstantsEnum
            /// name for name and in the same order, so both enums give the same number to the same
            /// field. Keep the two lists in step when a field is added.
            /// </summary>
            DealNo,
            Activity,
            Side,
            Status,
            DealCategory,
            Security,
            MaturityDate,
            Dealdate,
            DealTime,
            SettlementType,
            SettlementDate,
            Amount,
            Price,
            Yield,
            ClientName,
            ClearingMember,
            CounterpartyTM,
            CounterpartyClient,
            CounterpartyCM,
            Intermediary,
            BrokerName,
            BrokerageAmount,
            MarketMaking,
            TradeNo,
            Market,
            SubMarket,
            Category,
            ISIN,
            Genspec,
            PortFolio,
            Warning,
            Reason
        }

        //Reporting Notification arrangement - EPR, AUDIT TRAIL, TRANSFORMation
        public enum ReportingNotifConstantsEnum
        {
            /// <summary>
            /// Implicit values from 0 are the keys of NotificationWidthConstantsReporting,
            /// NotificationTitleConstantsReporting and the dictionaries handed to the reporting
            /// formatters. Every member has a width entry, so each one becomes a column.
            /// </summary>
            DealNo,
            Activity,
            Side,
            Status,
            DealCategory,
            Security,
            MaturityDate,
            Dealdate,
            DealTime,
            SettlementType,
            SettlementDate,
            Amount,
            Price,
            Yield,
            ClientName,
            ClearingMember,
            CounterpartyTM,
            CounterpartyClient,
            CounterpartyCM,
            Intermediary,
            BrokerName,
            BrokerageAmount,
            MarketMaking,
            TradeNo,
            Market,
            SubMarket,
            Category,
            ISIN,
            Genspec,
            PortFolio,
            Warning,
            Reason
        }

        public enum TextAlign : int
        {
            /// <summary>
            /// Numbering starts at 1, so default(TextAlign), which is 0, matches no member. A
            /// NotifData made with the parameterless constructor carries that 0, and the formatting
            /// methods then append nothing at all for its column, shifting every later column left.
            /// </summary>
            Left = 1,
            Right,
            Center
        }

        #endregion

        /// <summary>
        /// Number of blank characters added after every notification column, on top of the column's
        /// width. GetPrecision also returns this value when a number has no decimal part. Changing
        /// it therefore alters the column gap, the precision reported for whole numbers, and
        /// through returnStringFormat the rounding done in checkforvalue.
        /// </summary>
        public const Int32 SpaceConstant = 4;

        // Kept for the life of the process, so the collector cannot close the mutex's handle.
        private static Mutex singleInstanceMutex;

        //Locks a single instance of an appication
        public static bool SingleInstanceCheck(string appName)
        {
            bool createdNew = false;
            // The named mutex is requested with initial ownership. createdNew comes back true only
            // when no mutex of that name existed yet. The first process to call with a given
            // appName gets true, and later callers get false while the first process runs.
            singleInstanceMutex = new Mutex(true, appName, out createdNew);
            return createdNew;
        }

        /// <summary>
        /// Collects, as strings, the message numbers of every public field of MessageNumbers that
        /// meets three tests: its declared type is exactly CMessageNumber, it is flagged
        /// IsResponse, and its AppType is either the requested one or the shared common type.
        /// Fields are read with GetValue(null), which suits static fields, and the result follows
        /// the order in which reflection returns them.
        /// </summary>
        public static List<string> GetResponseMessages(ApplicationType appType)
        {
            List<string> pMessageNumberList = new List<string>();
            try
            {
                Type t = typeof(MessageNumbers);
                FieldInfo[] fi = t.GetFields();
                pMessageNumberList = fi.Where(c => c.FieldType == typeof(CMessageNumber))
                    .Where(c => ((CMessageNumber)c.GetValue(null)).IsResponse && (((CMessageNumber)c.GetValue(null)).AppType == appType || ((CMessageNumber)c.GetValue(null)).AppType == ApplicationType.FORXCommon))
                     .Select(c => ((CMessageNumber)c.GetValue(null)).pMessageNumber.ToString()).ToList();
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, so the block hands the exception to
                // the caller unchanged.
                throw;
            }
            return pMessageNumberList;
        }


        /// <summary>
        /// Applies the same filter as the overload above, but the class holding the fields is
        /// loaded at run time from a named assembly, so message tables outside this library can be
        /// scanned.
        /// </summary>
        public static List<string> GetResponseMessages(String sAssemblyName, String sTypeName, ApplicationType appType)
        {
            List<string> pMessageNumberList = new List<string>();
            try
            {
                Assembly assembly = Assembly.Load(sAssemblyName);
                // The full type name is the assembly name, a dot, then sTypeName, so the type must
                // sit in a namespace equal to the assembly name: assembly App.Core with type Codes
                // looks up App.Core.Codes. If no such type exists, t is null and the GetFields
                // call below throws, which reaches the caller through the rethrow.
                Type t = assembly.GetType(sAssemblyName + "." + sTypeName);
               FieldInfo[] fi = t.GetFields();
                pMessageNumberList = fi.Where(c => c.FieldType == typeof(CMessageNumber))
                    .Where(c => ((CMessageNumber)c.GetValue(null)).IsResponse && (((CMessageNumber)c.GetValue(null)).AppType == appType || ((CMessageNumber)c.GetValue(null)).AppType == ApplicationType.FORXCommon))
                     .Select(c => ((CMessageNumber)c.GetValue(null)).pMessageNumber.ToString()).ToList();
            }
            catch (Exception)
            {
                throw;
            }
            return pMessageNumberList;
        }




        /// <summary>
        /// To Log Exception In To the EventViewer
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <param name="appName">Application Name</param>
        public static Boolean LogToEventViewer(Exception ex, string appName)
        {
            try
            {
                // An EventLog with an empty log name is used only as a writer. The log an entry
                // lands in is decided by the source registration made just below.
                EventLog evtLog = new EventLog("");

                // A source must be registered before WriteEntry can use it. The first call for a
                // new appName registers it under the Application log, and every later call finds
                // it and skips this step. Registering a source normally needs administrative
                // rights, and a failure here ends in the catch block, not in the caller.
                if (!EventLog.SourceExists(appName))
                {
                    EventLog.CreateEventSource(appName, "Application");
                }

                evtLog.Source = appName;

                // The first entry joins message, stack trace, source and target method with
                // newlines into one Error record.
                evtLog.WriteEntry(ex.Message + "\n" + ex.StackTrace + "\n" + ex.Source + "\n" + ex.TargetSite, EventLogEntryType.Error);
                // Only one level of inner exception gets its own entry; an inner exception's own
                // inner exception is not written.
                if (ex.InnerException != null)
                {
                    evtLog.WriteEntry(ex.InnerException.Message + "\n" + ex.InnerException.StackTrace, EventLogEntryType.Error);
                }
            }
            catch (Exception ex2)
            {
                // Logging failures are shown in a message box and are never rethrown, so the
                // caller always continues once the box is closed.
                System.Windows.Forms.MessageBox.Show("Exception occured in " + Assembly.GetEntryAssembly().ManifestModule.Name + " : " + ex2.Message);
            }
            return false;
        }

        /// <summary>
        /// Works like the overload above, but the event source is the file name of the entry
        /// assembly's main module, extension included, for example Trader.exe.
        /// </summary>
        public static Boolean LogToEventViewer(Exception ex)
        {
            try
            {
                EventLog evtLog = new EventLog("");
                if (!EventLog.SourceExists(Assembly.GetEntryAssembly().ManifestModule.Name))
                {
                    EventLog.CreateEventSource(Assembly.GetEntryAssembly().ManifestModule.Name, "Application");
                }

                evtLog.Source = Assembly.GetEntryAssembly().ManifestModule.Name;
                evtLog.WriteEntry(ex.Message + "\n" + ex.StackTrace + "\n" + ex.Source + "\n" + ex.TargetSite, EventLogEntryType.Error);
                if (ex.InnerException != null)
                {
                    evtLog.WriteEntry(ex.InnerException.Message + "\n" + ex.InnerException.StackTrace, EventLogEntryType.Error);
                }
            }
            catch (Exception ex2)
            {
                System.Windows.Forms.MessageBox.Show("Exception occured in " + Assembly.GetEntryAssembly().ManifestModule.Name + " : " + ex2.Message);
            }
            return false;
        }

        /// <summary>
        /// To Log Message In To the EventViewer
        /// </summary>
        /// <param name="LogMessage"></param>
        public static Boolean LogToEventViewer(string LogMessage, string appName)
        {
            try
            {
                EventLog evtLog = new EventLog("");
                if (!EventLog.SourceExists(appName))
                {
                    EventLog.CreateEventSource(appName, "Application");
                }

                evtLog.Source = appName;

                // Plain messages are written as Information entries with a trailing newline; no
                // exception details are involved.
                evtLog.WriteEntry(LogMessage + "\n", EventLogEntryType.Information);
            }
            catch (Exception ex2)
            {
                System.Windows.Forms.MessageBox.Show("Exception occured in " + Assembly.GetEntryAssembly().ManifestModule.Name + " : " + ex2.Message);
            }
            return false;
        }

        /// <summary>
        /// Message overload that names the source after the entry assembly's main module, as the
        /// exception overload without appName does.
        /// </summary>
        public static Boolean LogToEventViewer(string LogMessage)
        {
            try
            {
                EventLog evtLog = new EventLog("");
                if (!EventLog.SourceExists(Assembly.GetEntryAssembly().ManifestModule.Name))
                {
                    EventLog.CreateEventSource(Assembly.GetEntryAssembly().ManifestModule.Name, "Application");
                }

                evtLog.Source = Assembly.GetEntryAssembly().ManifestModule.Name;

                evtLog.WriteEntry(LogMessage + "\n", EventLogEntryType.Information);
            }
            catch (Exception ex2)
            {
                System.Windows.Forms.MessageBox.Show("Exception occured in " + Assembly.GetEntryAssembly().ManifestModule.Name + " : " + ex2.Message);
            }

            return false;
        }

        /// <summary>
        /// Get WCF UserNamePasswordValidation Mode
        /// </summary>
        /// <param name="mode">Webconfig Value</param>
        /// <returns>UserNamePasswordValidationMode</returns>
        public static UserNamePasswordValidationMode GetUserNamePasswordValidationMode(string mode)
        {
            // Matching is exact and case-sensitive, so only the upper-case spellings are
            // recognised. Any other text, null included, falls through the switch.
            switch (mode)
            {
                case "CUSTOM":
                    return UserNamePasswordValidationMode.Custom;
                case "MEMBERSHIPPROVIDER":
                    return UserNamePasswordValidationMode.MembershipProvider;
                case "WINDOWS":
                    return UserNamePasswordValidationMode.Windows;
            }

            // Unrecognised values fall back to Windows validation rather than failing.
            return UserNamePasswordValidationMode.Windows;
        }

        /// <summary>
        /// Get Certificate Value Type
        /// </summary>
        /// <param name="locationIndicator"></param>
        /// <returns></returns>
        public static StoreLocation GetCertificateStoreLocation(string locationIndicator)
        {

            // Only upper-case spellings match; null or any other text takes the CurrentUser
            // fallback below.
            switch (locationIndicator)
            {
                case "CURRENTUSER":
                    return StoreLocation.CurrentUser;
                case "LOCALMACHINE":
                    return StoreLocation.LocalMachine;
            }

            return StoreLocation.CurrentUser;
        }

        /// <summary>
        /// Maps a configured store name to StoreName; unknown or null names return My.
        /// </summary>
        public static StoreName GetCertificateStoreName(string storeName)
        {
            switch (storeName)
            {
                case "ADDRESSBOOK":
                    return StoreName.AddressBook;
                // Unlike its neighbours, this label is mixed case, and matching is exact. Only the
                // spelling AuthRoot selects this store; AUTHROOT would fall through to My.
                case "AuthRoot":
                    return StoreName.AuthRoot;
                case "CERTIFICATEAUTHORITY":
                    return StoreName.CertificateAuthority;
                case "DISALLOWED":
                    return StoreName.Disallowed;
                case "MY":
                    return StoreName.My;
                case "ROOT":
                    return StoreName.Root;
                case "TRUSTEDPEOPLE":
                    return StoreName.TrustedPeople;
                case "TRUSTEDPUBLISHER":
                    return StoreName.TrustedPublisher;
            }
            return StoreName.My;
        }

        /// <summary>
        /// Maps an upper-case find-type name to X509FindType by exact match. Anything unrecognised,
        /// null included, yields FindBySubjectName.
        /// </summary>
        public static X509FindType GetCertificateFindType(string fineType)
        {

            switch (fineType)
            {
                case "FINDBYAPPLICATIONPOLICY":
                    return X509FindType.FindByApplicationPolicy;
                case "FINDBYCERTIFICATEPOLICY":
                    return X509FindType.FindByCertificatePolicy;
                case "FINDBYEXTENSION":
                    return X509FindType.FindByExtension;
                case "FINDBYISSUERDISTINGUISHEDNAME":
                    return X509FindType.FindByIssuerDistinguishedName;
                case "FINDBYISSUERNAME":
                    return X509FindType.FindByIssuerName;
                case "FINDBYKEYUSAGE":
                    return X509FindType.FindByKeyUsage;
                case "FINDBYSERIALNUMBER":
                    return X509FindType.FindBySerialNumber;
                case "FINDBYSUBJECTDISTINGUISHEDNAME":
                    return X509FindType.FindBySubjectDistinguishedName;
                case "FINDBYSUBJECTKEYIDENTIFIER":
                    return X509FindType.FindBySubjectKeyIdentifier;
                case "FINDBYSUBJECTNAME":
                    return X509FindType.FindBySubjectName;
                case "FINDBYTEMPLATENAME":
                    return X509FindType.FindByTemplateName;
                case "FINDBYTHUMBPRINT":
                    return X509FindType.FindByThumbprint;
                case "FINDBYTIMEEXPIRED":
                    return X509FindType.FindByTimeExpired;
                case "FINDBYTIMENOTYETVALID":
                    return X509FindType.FindByTimeNotYetValid;
                case "FINDBYTIMEVALID":
                    return X509FindType.FindByTimeValid;
            }
            return X509FindType.FindBySubjectName;
        }

        /// <summary>
        /// Get date in ddMMYYYY format
        /// </summary>
        /// <param name="date">Mateurity Date</param>
        /// <returns>Formatted Date</returns>
        public static string GetExchDateFormat(DateTime date)
        {
            // The hyphens are literal characters in a custom format, so the separators do not
            // change with the current culture. Day and month are always two digits, so a day of 5
            // and a month of 3 come out as 05 and 03.
            return date.ToString("dd-MM-yyyy");
        }

        /// <summary>
        /// Parses a 14-digit stamp laid out as year, month, day, hour, minute and second, with the
        /// current culture as provider.
        /// </summary>
        public static DateTime returnTimeStamp(string value)
        {
            DateTime tmpdatetime;
            // When parsing fails, the out value is DateTime.MinValue and that is what is returned.
            // Callers spot empty, short or malformed input only by comparing against
            // DateTime.MinValue.
            DateTime.TryParseExact(value, "yyyyMMddHHmmss", null, DateTimeStyles.None, out tmpdatetime);
            return tmpdatetime;
        }
        /// <summary>
        /// Bring All Common Settings which are required by the WCF Clients along with Web Services like 
        ///     Reconnection Attempts,
        ///     Reconnection Delay,
        ///     Binding Open Timeout
        /// </summary>
        /// <param name="reconCount"></param>
        /// <param name="reconDelay"></param>
        /// <param name="openTimeOut"></param>
        public static void GetAutoReconnectSettings(ref int reconCount, ref int reconDelay, ref int openTimeOut)
        {

            // Each setting starts from a default and is then replaced by the CLIAPPDATA
            // configuration value. An empty setting is swapped for the default's own text before
            // parsing, so it keeps 10.
            reconCount = 10;
            String temp = ((ConfigApplication)ConfigManager.GetCurrentInstance().AppConfig["CLIAPPDATA"]).RECONNECT_ATTEMPTS;
            // A non-empty value that is not an integer, or a null value, makes TryParse fail and
            // set reconCount to 0 rather than leaving the default.
            int.TryParse(temp == String.Empty ? reconCount.ToString() : temp, out reconCount);


            reconDelay = 30000;
            temp = ((ConfigApplication)ConfigManager.GetCurrentInstance().AppConfig["CLIAPPDATA"]).RECONNECT_DELAY;
            // The delay follows the same pattern: an empty setting keeps 30000, while non-numeric
            // or null text leaves 0.
            int.TryParse(temp == String.Empty ? reconDelay.ToString() : temp, out reconDelay);

            openTimeOut = 5000;
            openTimeOut = (int)((ConfigWCFServer) ConfigManager.GetCurrentInstance().AppConfig["WCFIICONFIG"]).WCFENDPOINT[0].BINDING.OpenTimeout.TotalMilliseconds;
        }

        /// <summary>
        /// To Parse CSV File into DataTable
        /// </summary>
        /// <param name="file">CSV File</param>
        /// <param name="delimiter">Delimiter Which is used in the file to seprate fields</param>
        /// <returns>DataTable object</returns>
        public static DataTable CSVParser(string file, string delimiter)
        {
            DataTable dt = new DataTable();
            // The whole file is read into memory at once. The first line must be the header, so an
            // empty file fails on this index with IndexOutOfRangeException.
            string[] lines = File.ReadAllLines(file);
            // Every character of delimiter acts as a separator on its own, so passing a comma
            // followed by a space splits on commas and on spaces alike. No quoting is recognised,
            // so a delimiter inside a quoted value still splits it.
            char[] delimiters = delimiter.ToCharArray();
            string[] headerCells = lines[0].Split(delimiters);

            foreach (string h in headerCells)
            {
                bool headerAdded = false;
                string suffix = "";
                int dupCount = 0;
                // Loops until a free column name is found; headerAdded becomes true once the
                // column has been added.
                while (!headerAdded)
                {
                    // The suffix is appended before the #, ' and & characters are stripped, and
                    // the stripped text is what gets checked for duplicates. Headers A#, A and A
                    // become columns A, A_1 and A_2: the first loses its #, the second collides
                    // with A and gets _1, and the third collides with A and A_1 and gets _2.
                    string tmp = h + suffix;
                    tmp = tmp.Replace("#", "");
                    tmp = tmp.Replace("'", "");
                    tmp = tmp.Replace("&", "");


                    if (!dt.Columns.Contains(tmp))
                    {
                        dt.Columns.Add(tmp);
                        headerAdded = true;
                    }
                    else
                    {
                        dupCount++;
                        // The suffix is rebuilt from the counter on each pass rather than
                        // appended, so it grows _1, _2, _3 instead of _1_2.
                        suffix = "_" + dupCount.ToString();
                    }
                }

            }

            for (int i = 1; i < lines.Length; i++)
            {
                // Data lines are split the same way and added as an object array in column order.
                // A line with more values than there are columns makes Rows.Add throw, while a
                // line with fewer leaves the remaining columns at their default. A blank line
                // still yields one empty value and becomes a row.
                string[] vals = lines[i].Split(delimiters);
                dt.Rows.Add(vals);
            }
            return dt;
        }

        /// <summary>
        /// To Get Menu Id if it is present in th defined Format 
        /// </summary>
        /// <param name="strMenuId">MenuId</param>
        /// <returns>MenuId</returns>
        public static string GetMenuId(string strMenuId)
        {
            // Keeps only the text before the first comma: 12,Trade gives 12, and a string without
            // a comma is returned whole. A null argument throws.
            string[] ids = strMenuId.Split(',');
            return ids[0];
        }

        /// <summary>
        /// Deserializes Json data to a specific Data type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_data">Json Data</param>
        /// <returns></returns>
        public static T fromJson<T>(string _data)
        {

            // DataContractJsonSerializer maps JSON onto T by data-contract rules. Malformed JSON
            // or a shape mismatch throws a SerializationException to the caller.
            DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(T));

            // The text is encoded as UTF-8 because the serializer reads bytes; a null string makes
            // GetBytes throw ArgumentNullException.
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(_data));

            return (T)deserializer.ReadObject(ms);

        }

        /// <summary>
        /// To Get Date in DDMMYYYY format
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string getDateInDDMMYYYY(string date)
        {
            string convertedDate = string.Empty;
            string day = string.Empty;
            string month = string.Empty;
            string year = string.Empty;
            try
            {
                // Each part re-parses the string with Convert.ToDateTime, which follows the
                // current culture's date order, so the same text can yield different days on
                // machines with different regional settings. A null string parses to
                // DateTime.MinValue instead of failing and gives 01-01-1.
                if (Convert.ToDateTime(date).Day < 10)
                {
                    day = "0" + Convert.ToDateTime(date).Day.ToString();
                }
                else
                {
                    day = Convert.ToDateTime(date).Day.ToString();
                }

                if (Convert.ToDateTime(date).Month < 10)
                {
                    month = "0" + Convert.ToDateTime(date).Month.ToString();
                }
                else
                {
                    month = Convert.ToDateTime(date).Month.ToString();
                }

                // The year is not padded, so years below 1000 come out with fewer than four
                // digits, as the null case above shows.
                year = Convert.ToDateTime(date).Year.ToString();
                convertedDate = day + "-" + month + "-" + year;
            }
            catch (Exception ex)
            {
                // Any parse failure is rethrown as a plain Exception whose message carries the
                // input and the original message. The original exception type and stack are not
                // kept.
                throw new Exception("Could not parse date : " + date + " Exception : " + ex.Message);
            }
            return convertedDate;
        }

        /// <summary>
        /// To Get Date in DDMMYYYY format
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string getDateInDDMMYYYYWithSpace(string date)
        {
            string convertedDate = string.Empty;
            string day = string.Empty;
            string month = string.Empty;
            string year = string.Empty;
            try
            {
                if (Convert.ToDateTime(date).Day < 10)
                {
                    day = "0" + Convert.ToDateTime(date).Day.ToString();
                }
                else
                {
                    day = Convert.ToDateTime(date).Day.ToString();
                }

                if (Convert.ToDateTime(date).Month < 10)
                {
                    month = "0" + Convert.ToDateTime(date).Month.ToString();
                }
                else
                {
                    month = Convert.ToDateTime(date).Month.ToString();
                }

                year = Convert.ToDateTime(date).Year.ToString();
                // Uses the same parsing and padding as getDateInDDMMYYYY, joined with single
                // spaces, so a day of 7 and a month of 11 give 07 11 followed by the year.
                convertedDate = day + " " + month + " " + year;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not parse date : " + date + " Exception : " + ex.Message);
            }
            return convertedDate;
        }

        /// <summary>
        /// To Get Date in DDMMYYYY/ YYYYMMDD format
        /// </summary>
        /// <param name="date"></param>
        /// <param name="reverseFormat">If Yes than Format used will be YYYYMMDD</param>
        /// <returns></returns>
        public static string getDateInDDMMYYYYWithoutHyphen(string date, string reverseFormat)
        {
            string convertedDate = string.Empty;
            string day = string.Empty;
            string month = string.Empty;
            string year = string.Empty;
            try
            {
                if (Convert.ToDateTime(date).Day < 10)
                {
                    day = "0" + Convert.ToDateTime(date).Day.ToString();
                }
                else
                {
                    day = Convert.ToDateTime(date).Day.ToString();
                }

                if (Convert.ToDateTime(date).Month < 10)
                {
                    month = "0" + Convert.ToDateTime(date).Month.ToString();
                }
                else
                {
                    month = Convert.ToDateTime(date).Month.ToString();
                }

                year = Convert.ToDateTime(date).Year.ToString();
                // Only the exact lower-case text reverse selects year-month-day; any other value,
                // null included, gives day-month-year. Neither form has separators, so day 7 and
                // month 11 give 0711 followed by the year, or the year followed by 1107.
                if (reverseFormat == "reverse")
                {
                    convertedDate = year + month + day;
                }
                else
                {
                    convertedDate = day + month + year;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not parse date : " + date + " Exception : " + ex.Message);
            }
            return convertedDate;
        }

        /// <summary>
        /// To Get Precision of any decimal value
        /// </summary>
        /// <param name="input">Decimal Value</param>
        /// <returns></returns>
        public static int GetPrecision(decimal? input)
        {
            try
            {
                string[] valueSplit = new string[0];
                // The value is turned into text with the current culture and split on '.', so the
                // count relies on a culture that writes a dot. With a comma separator no dot is
                // found and the fallback below applies.
                valueSplit = input.ToString().Split('.');
                if (valueSplit.Length == 2)
                {
                    // Digits after the point are counted as written, trailing zeros included,
                    // because decimal keeps its scale: 1.250 gives 3 and 0.05 gives 2.
                    return valueSplit[1].Length;
                }
                else
                {
                    // Whole numbers such as 5, and null (whose text is empty), report
                    // SpaceConstant, which is 4, not 0.
                    return SpaceConstant;
                }

            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// To Get the number of digits before the decimal point
        /// </summary>
        /// <param name="input">Decimal Value</param>
        /// <returns></returns>
        public static int GetDigits(decimal? input)
        {
            try
            {
                string[] valueSplit = new string[0];
                // Counts the characters before the point in the culture-formatted text, so a minus
                // sign counts: 123.45 gives 3, -12.5 gives 3, and null, which formats as an empty
                // string, gives 0.
                valueSplit = input.ToString().Split('.');
                return valueSplit[0].Length;
            }
            catch (Exception)
            {
                return 0;
            }
        }


        /// <summary>
        /// To Get the padded coupon string of entered decimal value
        /// </summary>
        /// <param name="input">Decimal Value</param>
        /// <returns></returns>
        public static string GetCouponPadding(decimal? input)
        {
            if (input.HasValue)
            {
                // Because each branch tests against its smaller bound, the first three branches
                // amount to inputs up to 0.1, up to 1.1 and up to 99.9, each with fewer than two
                // decimals. All three use the #00.00 pattern, which pads to two integer and two
                // decimal digits: 0.1 gives 00.10, 0.5 gives 00.50, 7.5 gives 07.50, 12.5 gives
                // 12.50 and -5.5 gives -05.50.
                if (input <= Convert.ToDecimal(0.9) && input <= Convert.ToDecimal(0.1) && GetPrecision(input) < 2)
                {
                    return input.Value.ToString("#00.00",CultureInfo.InvariantCulture);
                }
                else if (input <= Convert.ToDecimal(9.9) && input <= Convert.ToDecimal(1.1) && GetPrecision(input) < 2)
                {
                    return input.Value.ToString("#00.00", CultureInfo.InvariantCulture);
                }
                else if (input <= Convert.ToDecimal(99.9) && input <= Convert.ToDecimal(11.1) || (input <= Convert.ToDecimal(99.9) && input >= Convert.ToDecimal(11.1)))
                {
                    if (GetPrecision(input) < 2)
                    {
                        return input.Value.ToString("#00.00", CultureInfo.InvariantCulture);
                    }
                }

                // Values reaching here have at least two decimals, no decimal part (GetPrecision
                // reports 4 for whole numbers), or exceed 99.9. With two or more integer digits, a
                // value already showing a point keeps its own text (12.375 stays 12.375), and a
                // whole value gets two zero decimals (12 gives 12.00, 100 gives 100.00).
                if (GetDigits(input) > 1)
                {
                    if (input.ToString().Contains('.'))
                    {
                        return input.ToString();
                    }
                    else
                    {
                        return input.Value.ToString("#00.00", CultureInfo.InvariantCulture);
                    }
                }
                else
                {

                    // With one integer digit, a leading zero is prepended to the plain text, so
                    // 8.25 gives 08.25; a whole 8 gives 08.00 through the pattern.
                    if (input.ToString().Contains('.'))
                    {
                        return "0" + input.ToString();
                    }
                    else
                    {
                        return input.Value.ToString("#00.00", CultureInfo.InvariantCulture);
                    }
                }
            }
            // A null input yields null, not an empty string.
            return null;
        }

        /// <summary>
        /// Reads comma-separated text from a seekable stream into a DataTable of string columns.
        /// Quoted fields are honoured, so commas inside quotes stay in the value.
        /// </summary>
        public static DataTable GetDataTabletFromCSVFile(Stream stream, bool groupHeader = false)
        {
            DataTable objDt = new DataTable();
            try
            {
                // Rewinding first lets a stream that was just written, or already read, be parsed
                // from its start. A stream that cannot seek throws NotSupportedException here.
                stream.Seek(0, SeekOrigin.Begin);
                using (TextFieldParser csvReader = new TextFieldParser(stream))
                {
                    csvReader.SetDelimiters(new string[] { "," });  
                    csvReader.HasFieldsEnclosedInQuotes = true;     

                    // With groupHeader set, the first record is read and thrown away, so the
                    // second record supplies the column names.
                    if(groupHeader)
                    {
                        csvReader.ReadFields();
                    }

                    //Read columns from CSV file  
                    string[] colFields = csvReader.ReadFields();
                    //Add Columns  
                    foreach (string column in colFields)
                    {
                        // Column names come straight from the header record with no renaming, so a
                        // repeated header name makes Columns.Add throw DuplicateNameException,
                        // unlike CSVParser, which adds numbered suffixes. An empty stream gives no
                        // header record, and the loop over it then fails.
                        DataColumn datacolumn = new DataColumn(column);
                        datacolumn.AllowDBNull = true;
                        objDt.Columns.Add(datacolumn);
                    }
                    //Read Row Data
                    while (!csvReader.EndOfData)
                    {
                        string[] fieldData = csvReader.ReadFields();
                        for (int i = 0; i < fieldData.Length; i++)
                        {
                            // Empty fields are passed as null instead of empty strings, so the row
                            // stores no value for them.
                            if (fieldData[i] == "")
                            {
                                fieldData[i] = null;
                            }
                        }
                        // A record with more fields than the header has columns makes Rows.Add
                        // throw, and the exception reaches the caller through the rethrow below.
                        objDt.Rows.Add(fieldData); 

                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return objDt;
        }

        /// <summary>
        /// Accepts anything double.TryParse accepts under the current culture, so thousands
        /// separators, a leading sign and exponent notation all count as numbers. Null or empty
        /// text returns false.
        /// </summary>
        public static bool CheckWhetherNumber(string number)
        {
            bool IsNumber = false;
            try
            {
                double mynum;
                IsNumber = double.TryParse(number, out mynum);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return IsNumber;
        }

        /// <summary>
        /// Checks that a numeric string fits a given count of digits before and after the decimal
        /// point, with flags for whether zero and negative values are acceptable.
        /// </summary>
        public static bool CheckPrecesion(string number, int beforedec, int afterdec, bool allowzeroFlag, bool allownegativeFlag)
        {
            bool returnvalue = false;
            string[] decSplit = new string[2];
            double mynum = 0;
            try
            {
                // Text that does not parse as a double returns false straight away.
                returnvalue = double.TryParse(number, out mynum);
                if (returnvalue == true)
                {
                    // The split assumes '.' as the decimal separator, while the parse above
                    // follows the current culture.
                    decSplit = number.Split('.');
                    //Zero chack
                    if (Convert.ToDouble(number) != 0)
                    {
                        //Negative Check
                        if (number.Contains('-') == false)
                        {
                            if (decSplit.Length > 1)
                            {
                                // Whole digits are counted after a round trip through Int32, so
                                // leading zeros drop out; decimals are counted as written, so
                                // 1.0012 has four. With beforedec 2 and afterdec 3, 12.345 passes
                                // because 12 has two digits and 345 has three, while 123.4 fails
                                // on the first test.
                                if (Convert.ToInt32(decSplit[0]).ToString().Length <= beforedec)
                                {
                                    if (decSplit[1].Length <= afterdec)
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (Convert.ToInt32(decSplit[0]).ToString().Length <= beforedec)
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            if (allownegativeFlag == true)
                            {
                                if (decSplit.Length > 1)
                                {
                                    if (Math.Abs(Convert.ToInt32(decSplit[0])).ToString().Length <= beforedec)
                                    {
                                        if (decSplit[1].Length <= afterdec)
                                        {
                                            return true;
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    if (Math.Abs(Convert.ToInt32(decSplit[0])).ToString().Length <= beforedec)
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // Zero is decided here by allowzeroFlag alone.
                        if (allowzeroFlag == true)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return returnvalue;
        }

        public static bool CheckDateFormat(string date, string format)
        {
            bool returnvalue=false;
            try
            {
                DateTime tmpDate;
                // Parsing uses the invariant culture and the exact pattern given, so separators
                // and field widths must match format literally. Null input simply returns false.
                returnvalue = DateTime.TryParseExact(date, format, CultureInfo.InvariantCulture, DateTimeStyles.None,out tmpDate);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return returnvalue;
        }

        public static bool CheckStringLength(string text, int length)
        {
            bool returnValue = false;
            try
            {
                // A text exactly as long as length passes; only longer text fails. A null text
                // throws inside the try, which shows a message box and returns false.
                if (text.Length > length)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return returnValue;
        }

        /// <summary>
        /// Launches the updater executable kept in the Updater folder under the application's base
        /// directory and returns without waiting for it.
        /// </summary>
        public static void StartUpdater() {
            ProcessStartInfo Info = null;
            // BaseDirectory ends with a path separator, so plain concatenation yields a full path.
            // A missing executable makes Process.Start throw, and nothing here catches it.
            Info = new ProcessStartInfo(AppDomain.CurrentDomain.BaseDirectory + "Updater\\GALVILOR.UPDATER.exe");
            Process.Start(Info);
        }

        /// <summary>
        /// Rounds a value to the number of decimals in size, the tick size. returnStringFormat
        /// turns that precision into a run of zeros used in a #. pattern, and the formatted text is
        /// parsed back into a decimal. With size 0.0025 the pattern is #.0000, so 101.23456 becomes
        /// 101.2346. A null value returns null.
        /// </summary>
        public static decimal? checkforvalue(decimal? nullable, decimal? size)
        {
            decimal? ret = null;
            string decimalFormat = string.Empty;
            if (nullable.HasValue)
            {
                // A whole or null size reports precision 4 through GetPrecision's fallback, so it
                // also rounds to four decimals.
                decimalFormat = returnStringFormat(size);
                if (!string.IsNullOrEmpty(decimalFormat))
                {
                    // The # before the point drops a leading zero, so 0.5 formats as .5000, which
                    // Convert.ToDecimal still reads back as 0.5000 under a culture that uses '.'.
                    // The rounding itself is done by the formatter, which rounds halves away from
                    // zero.
                    ret = Convert.ToDecimal(nullable.Value.ToString("#." + returnStringFormat(size)));
                }
                else
                {
                    ret = nullable.Value;
                }
            }
            return ret;
        }

        /// <summary>
        /// Text form of checkforvalue for display: the value is rounded to the tick size's
        /// precision and returned as a string, while null and zero both come back as a dash. For
        /// example, 0.25 with tick 0.05 uses #.00 and returns 0.25.
        /// </summary>
        public static string checkforvalueReturnstring(decimal? nullable, decimal? size)
        {
            decimal? ret = null;
            string decimalFormat = string.Empty;

            if (nullable.HasValue)
            {
                if (nullable != 0 || !nullable.HasValue)
                {

                    decimalFormat = returnStringFormat(size);
                    if (!string.IsNullOrEmpty(decimalFormat))
                    {
                        ret = Convert.ToDecimal(nullable.Value.ToString("#." + decimalFormat));
                    }
                    else
                    {
                        ret = nullable.Value;
                    }

                    return ret.ToString();
                }
            }

            // The dash placeholder matches what the notification formatters print for missing
            // fields.
            return "-";
        }

        /// <summary>
        /// Builds one zero per decimal of the tick size: 0.05 gives 00, 0.0025 gives 0000, and a
        /// whole or null tick gives four zeros through GetPrecision's fallback.
        /// </summary>
        private static string returnStringFormat(decimal? tickSize)
        {
            string tmp = "";
            int precision = GetPrecision(tickSize);
            for (int i = 0; i < precision; i++)
            {
                tmp += "0";
            }
            return tmp;
        }

        /// <summary>
        /// Returns true when input holds only ASCII letters, digits and, when allowSpace is true,
        /// whitespace. The pattern uses *, so an empty string also passes. A null input makes
        /// IsMatch throw, and the swallowed exception leaves the result false.
        /// </summary>
        public static bool CheckAlphaNumeric(string input, bool allowSpace)
        {
            bool retVal = false;
            try
            {
                Regex r = new Regex(allowSpace ? "^[a-zA-Z0-9\\s]*$" : "^[a-zA-Z0-9]*$");
                retVal = r.IsMatch(input);
            }
            catch (Exception)
            {
            }
            return retVal;
        }
        /// <summary>
        /// Prefixes the message with ptlogseqno when one is given, with no separator, then passes
        /// it to ptWriter: 42 and Hello give 42Hello.
        /// </summary>
        public static void WriteQueryMsgToPT(WritePT ptWriter, string ptlogseqno, string message)
        {
            try
            {
                if (ptlogseqno != null)
                    message = ptlogseqno + message;

                // Any exception from the writer is swallowed, so a failing trace target never
                // interrupts the caller.
                ptWriter(message);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decodes the raw message bytes as ASCII text and passes them to ptWriter; bytes above 127
        /// become question marks in the output. A null msg makes the decoding throw, and because
        /// the exception is swallowed, nothing is written.
        /// </summary>
        public static void WriteReqMsgToPT(WritePT ptWriter, byte[] msg = null, string prefix = "", Int64 msgSeqNo = 0, string userNo = "")
        {
            try
            {
                string sMessage = Encoding.ASCII.GetString(msg);
                ptWriter((sMessage));
            }
            catch (Exception)
            {
            }
        }

        public static void WriteResMsgToPT(WritePT ptWriter, byte[] msg = null, string prefix = "", Int64 msgSeqNo = 0, string userNo = "")
        {
            try
            {
                // Response bytes are decoded the same way as requests. Any exception in this
                // block, including one from a null msg, is swallowed, and the line is then not
                // written.
                string sMessage = Encoding.ASCII.GetString(msg);
                msgSeqNo = System.BitConverter.ToInt64(msg, 6);
                ptWriter((sMessage));
            }
            catch (Exception)
            {
            }
        }

        #region Start : Upgraded to .Net 4.5

        /// <summary>
        /// Writes the bytes to _FileName, creating the file or overwriting an existing one, and
        /// returns true on success. Any failure, such as a missing folder or null data, is printed
        /// to the console and reported as false, never thrown.
        /// </summary>
        public static bool ByteArrayToFile(string _FileName, byte[] streamdata)
        {
            // convert byte array to memory stream

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {

                    ms.Write(streamdata, 0, streamdata.Length);

                    // FileMode.Create truncates an existing file, so previous content is lost even
                    // when the new data is shorter.
                    using (FileStream fs = new FileStream(_FileName, System.IO.FileMode.Create))
                    {
                        // The memory stream's position sits at the end after the write, so it must
                        // be rewound or CopyTo would copy nothing.
                        ms.Seek(0, System.IO.SeekOrigin.Begin);
                        ms.CopyTo(fs);
                    }
                }
                return true;
            }
            catch (Exception e)
            {

                Console.WriteLine("Exception caught in process: {0}", e.ToString());

            }

            return false;
        }

        /// <summary>
        /// Serializes the data set, schema included, as XML and gzip-compresses it into a byte
        /// array; ToDataSet reverses the process.
        /// </summary>
        public static byte[] ToBytes(this DataSet dataSet)
        {
            byte[] array = null;

            using (var stream = new MemoryStream())
            {
                using (var gzipStream = new GZipStream(stream, CompressionMode.Compress))
                {
                    // WriteSchema stores table and column definitions alongside the rows, which is
                    // what lets ReadSchema rebuild typed columns on the other side.
                    dataSet.WriteXml(gzipStream, XmlWriteMode.WriteSchema);

                    // Closing the gzip stream flushes its buffered output and writes the gzip
                    // footer; reading the memory stream before this would give truncated,
                    // undecodable data. MemoryStream.ToArray still works after the gzip stream has
                    // closed it.
                    gzipStream.Close();

                    array = stream.ToArray();

                    stream.Close();
                }
            }

            return array;
        }

        /// <summary>
        /// Inflates bytes made by ToBytes into a new DataSet. The instance the method is called on
        /// is replaced, not filled, so callers must use the returned data set.
        /// </summary>
        public static DataSet ToDataSet(this DataSet dataSet, byte[] bytes)
        {
            dataSet = new DataSet();

            using (var stream = new MemoryStream(bytes))
            {
                using (var gzipStream = new GZipStream(stream, CompressionMode.Decompress))
                {
                    // ReadSchema relies on the schema written by ToBytes, and bytes that are not
                    // gzip data throw while reading.
                    dataSet.ReadXml(gzipStream, XmlReadMode.ReadSchema);

                    gzipStream.Close();

                    stream.Close();
                }
            }

            return dataSet;
        }

        /// <summary>
        /// Encodes the string as UTF-8, gzip-compresses it and returns Base64 text, so the result
        /// can travel as an ordinary string. UnCompress undoes the three steps in reverse order.
        /// </summary>
        public static string Compress(this string str)
        {
            var bytes = Encoding.UTF8.GetBytes(str);

            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                // The inner using must end before mso.ToArray is called, because disposing the
                // gzip stream is what writes its final block and footer.
                using (var gs = new System.IO.Compression.GZipStream(mso, System.IO.Compression.CompressionMode.Compress))
                {
                    CopyTo(msi, gs);
                }

                return Convert.ToBase64String(mso.ToArray());
            }
        }

        public static string UnCompress(this string str)
        {
            // Input that is not valid Base64 throws FormatException here; Base64 that does not
            // hold gzip data fails inside the copy below.
            var bytes = Convert.FromBase64String(str);

            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                using (var gs = new System.IO.Compression.GZipStream(msi, System.IO.Compression.CompressionMode.Decompress))
                {
                    CopyTo(gs, mso);
                }

                // The bytes are read back as UTF-8, matching the encoding Compress used.
                return Encoding.UTF8.GetString(mso.ToArray());
            }
        }

        //helper function

        static void CopyTo(Stream src, Stream dest)
        {
            // Copies src into dest through a 4096-byte buffer until Read returns 0, which marks
            // the end of src. Neither stream is rewound or closed.
            byte[] bytes = new byte[4096];

            int cnt;

            while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
            {
                dest.Write(bytes, 0, cnt);
            }
        }

        #endregion End

        #region Yield (YTM / ASW)

        /// <summary>
        /// Returns a decimal with at least four decimal places by re-formatting values that show
        /// fewer than five: 12.5 becomes 12.5000, 7 becomes 7.0000 and 1.2345 stays 1.2345, while
        /// 3.12345 and 1.123456 are returned untouched. Null input, and any formatting or parsing
        /// failure, give null.
        /// </summary>
        public static decimal? GetStockDecimal(decimal? input)
        {
            try
            {
                if (input != null)
                {
                    string[] valueSplit = new string[0];
                    valueSplit = input.ToString().Split('.');
                    if (valueSplit.Length == 2)
                    {
                        if (valueSplit[1].Length >= 5)
                        {
                            return input;
                        }
                        else
                        {
                            // The #.0000 pattern rounds to four places, and the parse keeps those
                            // trailing zeros because decimal stores its scale; 0.5 formats as
                            // .5000 and still parses back. Formatting and parsing both use the
                            // current culture, so they agree on the separator.
                            return Convert.ToDecimal(input.Value.ToString("#.0000"));
                        }
                    }
                    else
                    {
                        return Convert.ToDecimal(input.Value.ToString("#.0000"));
                    }
                }
                else
                {
                    return null;
                }

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a power of ten to divide raw yield figures by: 10^12 by default, or 10 raised to
        /// the YTM_DIVISOR application parameter. The configuration is read on each call.
        /// </summary>
        public static double GetYieldMasterDivisor()
        {
            double divisor = Math.Pow(10, 12);

            int configval = 12;
            if (((ConfigApplication)ConfigManager.GetCurrentInstance().AppConfig["CLIAPPDATA"]).APP_PARAMS.ContainsKey("YTM_DIVISOR"))
            {
                // A YTM_DIVISOR of 8 gives 100000000. A value that is not an integer makes
                // TryParse set configval to 0, so the divisor becomes 10^0 = 1 rather than the
                // default.
                int.TryParse(((ConfigApplication)ConfigManager.GetCurrentInstance().AppConfig["CLIAPPDATA"]).APP_PARAMS["YTM_DIVISOR"], out configval);
                divisor = Math.Pow(10, configval);
            }
            return divisor;
        }

        /// <summary>
        /// Maps one specific figure to null and passes every other value, and null, through
        /// unchanged.
        /// </summary>
        public static decimal? checkForDefaultYieldValue(decimal? input)
        {
            if (input.HasValue)
            {
                // Decimal equality ignores scale, so 999999999, 999999999.0 and 999999999.000 all
                // match.
                if (input != 999999999.000m)
                {
                    return input;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// To Get Formatted String by Comparing max width limit and current field length
        /// </summary>
        /// <param name="MessageFields"></param>
        /// <returns></returns>
        public static string GetFormattedString(Dictionary<int,string> MessageFields)
        {
            // Builds one fixed-width line for an order notification. MessageFields maps
            // OrderNotifConstantsEnum numbers to display text, and each column's width and
            // alignment come from NotificationWidthConstants. A column takes its width plus
            // SpaceConstant characters when the text fits; longer text is not cut and pushes the
            // following columns to the right.
            StringBuilder finalString = new StringBuilder();
            try
            {
                // Column order follows the entries of the width table, not the enum numbers or
                // MessageFields, so Activity comes first and OrderNo near the end. That table is
                // built by a static initializer that reads MaxWidthDictionary. Static field
                // initializers run in source order, so MaxWidthDictionary must stay declared above
                // it or the class fails to initialise.
                foreach (int i in NotificationWidthConstants.Keys)
                {
                    if (MessageFields.ContainsKey(i))
                    {
                        if (!string.IsNullOrEmpty(MessageFields[i]))
                        {
                            if (NotificationWidthConstants[i].TextAlignment == TextAlign.Left)
                            {
                                // Left-aligned text is padded on the right to width plus
                                // SpaceConstant in one step; for Activity, width 30, a value New
                                // fills 34 characters.
                                finalString.AppendFormat("{0, -" + (NotificationWidthConstants[i].Width + SpaceConstant) + "}", MessageFields[i]);
                            }

                            else if (NotificationWidthConstants[i].TextAlignment == TextAlign.Right)
                            {
                                // Right-aligned values are padded on the left to the bare width,
                                // then the gap is appended separately, so numbers line up at their
                                // right edge with the gap after them. For Amount, width 15, the
                                // value 1000 prints as eleven spaces and 1000, then four spaces.
                                finalString.AppendFormat("{0, " + NotificationWidthConstants[i].Width + "}", MessageFields[i]);
                                finalString.AppendFormat("{0, -" + SpaceConstant + "}", " ");
                            }

                            else if (NotificationWidthConstants[i].TextAlignment == TextAlign.Center)
                            {
                                // Centered columns put the text in the middle of the full width
                                // plus gap, as the header row does.
                                finalString.Append(CenterString(MessageFields[i], NotificationWidthConstants[i].Width + SpaceConstant));
                            }
                        }
                        else
                        {
                            if (NotificationWidthConstants[i].TextAlignment == TextAlign.Left)
                            {
                                // An empty or null value is shown as a single dash, aligned the
                                // same way real text would be.
                                finalString.AppendFormat("{0, -" + (NotificationWidthConstants[i].Width + SpaceConstant) + "}", "-");
                            }
                            else if (NotificationWidthConstants[i].TextAlignment == TextAlign.Right)
                            {
                                finalString.AppendFormat("{0, " + NotificationWidthConstants[i].Width + "}", "-");
                                finalString.AppendFormat("{0, -" + SpaceConstant + "}", " ");
                            }
                            else if (NotificationWidthConstants[i].TextAlignment == TextAlign.Center)
                            {
                                finalString.Append(CenterString("-", NotificationWidthConstants[i].Width + SpaceConstant));
                            }
                        }
                    }
                    else
                    {
                        // A field missing from MessageFields is also shown as a dash, so every
                        // line has every column and stays aligned with the header.
                        if (NotificationWidthConstants[i].TextAlignment == TextAlign.Left)
                        {
                            finalString.AppendFormat("{0, -" + (NotificationWidthConstants[i].Width + SpaceConstant) + "}", "-");
                        }
                        else if (NotificationWidthConstants[i].TextAlignment == TextAlign.Right)
                        {
                            finalString.AppendFormat("{0, " + NotificationWidthConstants[i].Width + "}", "-");
                            finalString.AppendFormat("{0, -" + SpaceConstant + "}", " ");
                        }
                        else if (NotificationWidthConstants[i].TextAlignment == TextAlign.Center)
                        {
                            finalString.Append(CenterString("-", NotificationWidthConstants[i].Width + SpaceConstant));
                        }
                    }
                }

            }
            catch (Exception)
            {
                // Any failure, for example a null MessageFields, returns null instead of a partial
                // line, so callers must check for null.
                return null;
            }

            return finalString.ToString();
        }

        /// <summary>
        /// To Get Formatted String by Comparing max width limit and current field length
        /// </summary>
        /// <param name="MessageFields"></param>
        /// <returns></returns>
        public static string GetFormattedStringReporting(Dictionary<int, string> MessageFields)
        {
            StringBuilder finalString = new StringBuilder();
            try
            {
                // Follows the same layout rules as GetFormattedString, driven by
                // NotificationWidthConstantsReporting and keyed by ReportingNotifConstantsEnum.
                // Every member of that enum has an entry, so each line holds all 32 columns,
                // starting with Activity.
                foreach (int i in NotificationWidthConstantsReporting.Keys)
                {
                    if (MessageFields.ContainsKey(i))
                    {
                        if (!string.IsNullOrEmpty(MessageFields[i]))
                        {
                            if (NotificationWidthConstantsReporting[i].TextAlignment == TextAlign.Left)
                            {
                                finalString.AppendFormat("{0, -" + (NotificationWidthConstantsReporting[i].Width + SpaceConstant) + "}", MessageFields[i]);
                            }

                            else if (NotificationWidthConstantsReporting[i].TextAlignment == TextAlign.Right)
                            {
                                finalString.AppendFormat("{0, " + NotificationWidthConstantsReporting[i].Width + "}", MessageFields[i]);
                                finalString.AppendFormat("{0, -" + SpaceConstant + "}", " ");
                            }

                            else if (NotificationWidthConstantsReporting[i].TextAlignment == TextAlign.Center)
                            {
                                finalString.Append(CenterString(MessageFields[i], NotificationWidthConstantsReporting[i].Width + SpaceConstant));
                            }
                        }
                        else
                        {
                            if (NotificationWidthConstantsReporting[i].TextAlignment == TextAlign.Left)
                            {
                                finalString.AppendFormat("{0, -" + (NotificationWidthConstantsReporting[i].Width + SpaceConstant) + "}", "-");
                            }
                            else if (NotificationWidthConstantsReporting[i].TextAlignment == TextAlign.Right)
                            {
                                finalString.AppendFormat("{0, " + NotificationWidthConstantsReporting[i].Width + "}", "-");
                                finalString.AppendFormat("{0, -" + SpaceConstant + "}", " ");
                            }
                            else if (NotificationWidthConstantsReporting[i].TextAlignment == TextAlign.Center)
                            {
                                finalString.Append(CenterString("-", NotificationWidthConstantsReporting[i].Width + SpaceConstant));
                            }
                        }
                    }
                    else
                    {
                        if (NotificationWidthConstantsReporting[i].TextAlignment == TextAlign.Left)
                        {
                            finalString.AppendFormat("{0, -" + (NotificationWidthConstantsReporting[i].Width + SpaceConstant) + "}", "-");
                        }
                        else if (NotificationWidthConstantsReporting[i].TextAlignment == TextAlign.Right)
                        {
                            finalString.AppendFormat("{0, " + NotificationWidthConstantsReporting[i].Width + "}", "-");
                            finalString.AppendFormat("{0, -" + SpaceConstant + "}", " ");
                        }
                        else if (NotificationWidthConstantsReporting[i].TextAlignment == TextAlign.Center)
                        {
                            finalString.Append(CenterString("-", NotificationWidthConstantsReporting[i].Width + SpaceConstant));
                        }
                    }
                }

            }
            catch (Exception)
            {
                // Failures return null here as well.
                return null;
            }

            return finalString.ToString();
        }

        /// <summary>
        /// To Get Formatted Header String by Comparing max width limit and current field length
        /// </summary>
        /// <param name="MessageFields"></param>
        /// <returns></returns>
        public static string GetHeaderFormattedString(Dictionary<int,string> MessageFields)
        {
            StringBuilder finalString = new StringBuilder();
            try
            {
                // Header cells are always centered, whatever the body column's alignment, but they
                // take the same width plus SpaceConstant. A titles dictionary keyed like
                // NotificationTitleConstants therefore produces a row that lines up with
                // GetFormattedString output. Missing or empty titles show as a dash.
                foreach (int i in NotificationWidthConstants.Keys)
                {
                    if (MessageFields.ContainsKey(i))
                    {
                        if (!string.IsNullOrEmpty(MessageFields[i]))
                        {
                            // For Activity the cell is 34 characters: the 8-character title
                            // Activity gets 13 spaces on each side.
                            finalString.Append(CenterString(MessageFields[i], NotificationWidthConstants[i].Width + SpaceConstant));
                        }
                        else
                        {
                            finalString.Append(CenterString("-", NotificationWidthConstants[i].Width + SpaceConstant));
                        }
                    }
                    else
                    {
                        finalString.Append(CenterString("-", NotificationWidthConstants[i].Width + SpaceConstant));
                    }
                }
            }
            catch (Exception)
            {
                // Failures return null rather than a partial header.
                return null;
            }
            return finalString.ToString();

        }

        /// <summary>
        /// To Get Formatted Header String by Comparing max width limit and current field length
        /// </summary>
        /// <param name="MessageFields"></param>
        /// <returns></returns>
        public static string GetHeaderFormattedStringReporting(Dictionary<int, string> MessageFields)
        {
            StringBuilder finalString = new StringBuilder();
            try
            {
                // Builds the reporting header from centered cells sized by
                // NotificationWidthConstantsReporting, so it lines up with
                // GetFormattedStringReporting lines.
                foreach (int i in NotificationWidthConstantsReporting.Keys)
                {
                    if (MessageFields.ContainsKey(i))
                    {
                        if (!string.IsNullOrEmpty(MessageFields[i]))
                        {
                            finalString.Append(CenterString(MessageFields[i], NotificationWidthConstantsReporting[i].Width + SpaceConstant));
                        }
                        else
                        {
                            finalString.Append(CenterString("-", NotificationWidthConstantsReporting[i].Width + SpaceConstant));
                        }
                    }
                    else
                    {
                        finalString.Append(CenterString("-", NotificationWidthConstantsReporting[i].Width + SpaceConstant));
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return finalString.ToString();

        }

        /// <summary>
        /// To Center Align any String
        /// </summary>
        /// <param name="stringToCenter">The String which has to be Center Aligned</param>
        /// <param name="totalLength">Size of the String</param>
        /// <returns></returns>
        public static string CenterString(this string stringToCenter, int totalLength)
        {
            // Left padding is half the free space, rounded down, and the rest goes to the right,
            // so an odd remainder puts the extra space on the right: Buy in 14 characters gets 5
            // spaces before and 6 after. Text longer than totalLength is returned unchanged, and a
            // null string throws.
            return stringToCenter.PadLeft(((totalLength - stringToCenter.Length) / 2) + stringToCenter.Length)
                                 .PadRight(totalLength);
        }

        #region MaxWidthDictionaryData

        /// <summary>
        /// MaxDictionary Values
        /// </summary>
        public static Dictionary<int, int> MaxWidthDictionary = new Dictionary<int, int>()
        {
            {(int)MaxWidthConstantsEnum.SecurityName, 25},
            {(int)MaxWidthConstantsEnum.Amount, 15},
            {(int)MaxWidthConstantsEnum.Price, 9},
            {(int)MaxWidthConstantsEnum.Yield, 9},
            {(int)MaxWidthConstantsEnum.Date, 12},
            {(int)MaxWidthConstantsEnum.OrderNo, 20},
            {(int)MaxWidthConstantsEnum.SettlementType, 10},
            {(int)MaxWidthConstantsEnum.Category, 5},
            {(int)MaxWidthConstantsEnum.Activity, 30},
            {(int)MaxWidthConstantsEnum.Side, 10},
            {(int)MaxWidthConstantsEnum.AmountCondition, 10},
            {(int)MaxWidthConstantsEnum.PriceCondition, 11},
            {(int)MaxWidthConstantsEnum.MktProt, 10},
            {(int)MaxWidthConstantsEnum.TimeCondition, 10},
            {(int)MaxWidthConstantsEnum.GTT, 5},
            {(int)MaxWidthConstantsEnum.TriggerOrderType, 22},
            {(int)MaxWidthConstantsEnum.TriggerRef, 10},
            {(int)MaxWidthConstantsEnum.TriggerPrice, 13},
            {(int)MaxWidthConstantsEnum.TrailAmount, 13},
            {(int)MaxWidthConstantsEnum.LimitOffset, 12},
            {(int)MaxWidthConstantsEnum.ConditionRef,10},
            {(int)MaxWidthConstantsEnum.Condition,5},            
            {(int)MaxWidthConstantsEnum.CondRefPriceYield,16},
            {(int)MaxWidthConstantsEnum.MktMaking,9},
            {(int)MaxWidthConstantsEnum.Portfolio,20},
            {(int)MaxWidthConstantsEnum.Account,11},
            {(int)MaxWidthConstantsEnum.ClientName,35},
            {(int)MaxWidthConstantsEnum.CM,35},
            {(int)MaxWidthConstantsEnum.Market,10},
            {(int)MaxWidthConstantsEnum.SubMarket,8},
            {(int)MaxWidthConstantsEnum.ISIN,12},
            {(int)MaxWidthConstantsEnum.GenSpec,12},
            {(int)MaxWidthConstantsEnum.Warning,7},
            {(int)MaxWidthConstantsEnum.Status,20},
            {(int)MaxWidthConstantsEnum.ExceptionNo,15},
            {(int)MaxWidthConstantsEnum.Reason,100},
            {(int)MaxWidthConstantsEnum.TradeNo,20},
            {(int)MaxWidthConstantsEnum.SubBasketID,26}
        };

        /// <summary>
        /// Section for the Reporting Message Notification
        /// </summary>
        public static Dictionary<int, int> MaxWidthDictionaryReporting = new Dictionary<int, int>()
        {
            {(int)MaxWidthConstantsEnumReporting.Activity,30},
            {(int)MaxWidthConstantsEnumReporting.Amount,15},
            {(int)MaxWidthConstantsEnumReporting.BrokerageAmount,16},
            {(int)MaxWidthConstantsEnumReporting.BrokerName,35},
            {(int)MaxWidthConstantsEnumReporting.Category,6},
            {(int)MaxWidthConstantsEnumReporting.ClearingMember,35},
            {(int)MaxWidthConstantsEnumReporting.ClientName,35},
            {(int)MaxWidthConstantsEnumReporting.CounterpartyClient,35},
            {(int)MaxWidthConstantsEnumReporting.CounterpartyCM,35},
            {(int)MaxWidthConstantsEnumReporting.CounterpartyTM,35},
            {(int)MaxWidthConstantsEnumReporting.DealCategory,10},
            {(int)MaxWidthConstantsEnumReporting.Dealdate,12},
            {(int)MaxWidthConstantsEnumReporting.DealNo,20},
            {(int)MaxWidthConstantsEnumReporting.DealTime,8},
            {(int)MaxWidthConstantsEnumReporting.Genspec,11},
            {(int)MaxWidthConstantsEnumReporting.Intermediary,12},
            {(int)MaxWidthConstantsEnumReporting.ISIN,13},
            {(int)MaxWidthConstantsEnumReporting.Market,10},
            {(int)MaxWidthConstantsEnumReporting.MarketMaking,8},
            {(int)MaxWidthConstantsEnumReporting.MaturityDate,12},
            {(int)MaxWidthConstantsEnumReporting.PortFolio,30},
            {(int)MaxWidthConstantsEnumReporting.Price,12},
            {(int)MaxWidthConstantsEnumReporting.Reason,35},
            {(int)MaxWidthConstantsEnumReporting.Security,25},
            {(int)MaxWidthConstantsEnumReporting.SettlementDate,15},
            {(int)MaxWidthConstantsEnumReporting.SettlementType,12},
            {(int)MaxWidthConstantsEnumReporting.Side,10},
            {(int)MaxWidthConstantsEnumReporting.Status,20},
            {(int)MaxWidthConstantsEnumReporting.SubMarket,8},
            {(int)MaxWidthConstantsEnumReporting.TradeNo,25},
            {(int)MaxWidthConstantsEnumReporting.Warning,8},
            {(int)MaxWidthConstantsEnumReporting.Yield,12},
        };
        #endregion

        #region NotificationTitles

        /// <summary>
        /// Order Notification Title enum
        /// </summary>
        public static Dictionary<int, string> NotificationTitleConstantsReporting = new Dictionary<int, string>()
        {
            {(int) ReportingNotifConstantsEnum.Activity, "Activity"},
            {(int) ReportingNotifConstantsEnum.Amount, "Amt."},
            {(int) ReportingNotifConstantsEnum.BrokerageAmount, "Brokerage Amt."},
            {(int) ReportingNotifConstantsEnum.BrokerName, "Broker Name"},
            {(int) ReportingNotifConstantsEnum.Category, "Category"},
            {(int) ReportingNotifConstantsEnum.ClearingMember, "Clearing Member"},
            {(int) ReportingNotifConstantsEnum.ClientName, "Client Name"},
            {(int) ReportingNotifConstantsEnum.CounterpartyClient, "Counterparty Client"},
            {(int) ReportingNotifConstantsEnum.CounterpartyCM, "Counterparty Clearing Member"},
            {(int) ReportingNotifConstantsEnum.CounterpartyTM, "Counterparty Trading Member"},
            {(int) ReportingNotifConstantsEnum.DealCategory, "Deal Catg."},
            {(int) ReportingNotifConstantsEnum.Dealdate, "Deal Dt."},
            {(int) ReportingNotifConstantsEnum.DealNo, "Deal No."},
            {(int) ReportingNotifConstantsEnum.DealTime, "DealTime"},
            {(int) ReportingNotifConstantsEnum.Genspec, "Genspec"},
            {(int) ReportingNotifConstantsEnum.Intermediary, "Intermediary"},
            {(int) ReportingNotifConstantsEnum.ISIN, "ISIN"},
            {(int) ReportingNotifConstantsEnum.Market, "Market"},
            {(int) ReportingNotifConstantsEnum.MarketMaking, "Mkt Maker"},
            {(int) ReportingNotifConstantsEnum.MaturityDate, "Mat. Dt."},
            {(int) ReportingNotifConstantsEnum.PortFolio, "Portfolio"},
            {(int) ReportingNotifConstantsEnum.Price, "Price (₹)"},
            {(int) ReportingNotifConstantsEnum.Reason, "Reason"},
            {(int) ReportingNotifConstantsEnum.Security, "Security"},
            {(int) ReportingNotifConstantsEnum.SettlementDate, "Sett. Dt"},
            {(int) ReportingNotifConstantsEnum.SettlementType, "Sett. Type"},
            {(int) ReportingNotifConstantsEnum.Side, "Side"},
            {(int) ReportingNotifConstantsEnum.Status, "Status"},
            {(int) ReportingNotifConstantsEnum.SubMarket, "Sub Market"},
            {(int) ReportingNotifConstantsEnum.TradeNo, "Trade No."},
            {(int) ReportingNotifConstantsEnum.Warning, "Warning"},
            {(int) ReportingNotifConstantsEnum.Yield, "Yield (%)"},

        };

        /// <summary>
        /// FO Order notification titles
        /// </summary>
        public static Dictionary<int, string> NotificationTitleConstants = new Dictionary<int, string>()
        {
            {(int) OrderNotifConstantsEnum.OrderNo, "Order No"},
            {(int) OrderNotifConstantsEnum.Security, "Security"},
            {(int) OrderNotifConstantsEnum.SettlementType, "Sett type"},
            {(int) OrderNotifConstantsEnum.Price, "Price (₹)"},
            {(int) OrderNotifConstantsEnum.Activity, "Activity"},
            {(int) OrderNotifConstantsEnum.Side, "Side"},
            {(int) OrderNotifConstantsEnum.Maturity, "Mat. Dt."},
            {(int) OrderNotifConstantsEnum.SettlementDate, "Sett. Dt."},
            {(int) OrderNotifConstantsEnum.Amount, "Amt."},
            {(int) OrderNotifConstantsEnum.Yield, "Yield (%)"},
            {(int) OrderNotifConstantsEnum.AmountCondition, "Amt. Cndt."},
            {(int) OrderNotifConstantsEnum.DQ, "DQ"},
            {(int) OrderNotifConstantsEnum.MF, "MF"},
            {(int) OrderNotifConstantsEnum.PriceYieldCond, "Price Cndt."},
            {(int) OrderNotifConstantsEnum.MktProt, "Mkt. Prot."},
            {(int) OrderNotifConstantsEnum.TimeCond, "Time Cndt."},
            {(int) OrderNotifConstantsEnum.GTT, "GTT"},
            {(int) OrderNotifConstantsEnum.TriggerOrderType, "Trigr Order Type"},
            {(int) OrderNotifConstantsEnum.TriggerRef, "Trigr Ref."},
            {(int) OrderNotifConstantsEnum.TriggerPrice, "Trigger Price"},
            {(int) OrderNotifConstantsEnum.TrailingAmount, "Trail Amount"},
            {(int) OrderNotifConstantsEnum.LimitOffset, "Limit Offset"},
            {(int) OrderNotifConstantsEnum.RefSecurity, "Ref. Security"},
            {(int) OrderNotifConstantsEnum.CondRef, "Cndt. Ref."},
            {(int) OrderNotifConstantsEnum.Condition, "Cndt."},
            {(int) OrderNotifConstantsEnum.CondRefPriceYield, "Cndt. Ref. Price"},
            {(int) OrderNotifConstantsEnum.MktMaking, "Mkt Maker"},
            {(int) OrderNotifConstantsEnum.Portfolio, "Portfolio"},
            {(int) OrderNotifConstantsEnum.Account, "Account"},
            {(int) OrderNotifConstantsEnum.ClientName, "Client Name"},
            {(int) OrderNotifConstantsEnum.CM, "Clearing Member"},
            {(int) OrderNotifConstantsEnum.Market, "Market"},
            {(int) OrderNotifConstantsEnum.SubMkt, "Sub Mkt"},
            {(int) OrderNotifConstantsEnum.Category, "Catg."},
            {(int) OrderNotifConstantsEnum.ISIN, "ISIN"},
            {(int) OrderNotifConstantsEnum.GenSpec, "Genspec"},
            {(int) OrderNotifConstantsEnum.Warning, "Warning"},
            {(int) OrderNotifConstantsEnum.Status, "Status"},
            {(int) OrderNotifConstantsEnum.ExceptionNo,"Excptn. No." },
            {(int) OrderNotifConstantsEnum.Reason, "Reason" },
            {(int) OrderNotifConstantsEnum.TradeNo, "Trade No." },
            {(int) OrderNotifConstantsEnum.SubBasketID,"Two Way / Bracket / Basket" }
        };

        #endregion

        #region NotificationWidthDictionary

        /// <summary>
        /// Order Notification WidthSetailConstants
        /// </summary>
        public static Dictionary<int, NotifData> NotificationWidthConstants = new Dictionary<int, NotifData>()
        {
            {(int) OrderNotifConstantsEnum.Activity, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Activity], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.Side, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Side], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.Security, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.SecurityName], TextAlign.Left)}, 
            {(int) OrderNotifConstantsEnum.Maturity, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Date], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.SettlementType, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.SettlementType], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.SettlementDate, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Date], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.Amount, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Amount], TextAlign.Right)},
            {(int) OrderNotifConstantsEnum.Price, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Price], TextAlign.Right)},
            {(int) OrderNotifConstantsEnum.Yield, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Yield], TextAlign.Right)},
            {(int) OrderNotifConstantsEnum.AmountCondition,new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.AmountCondition],TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.DQ, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Amount], TextAlign.Right)},
            {(int) OrderNotifConstantsEnum.MF, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Amount], TextAlign.Right)},
            {(int) OrderNotifConstantsEnum.PriceYieldCond, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.PriceCondition], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.MktProt, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.MktProt], TextAlign.Right)},
            {(int) OrderNotifConstantsEnum.TimeCond,new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.TimeCondition],TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.GTT, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.GTT], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.TriggerOrderType, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.TriggerOrderType], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.TriggerRef, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.TriggerRef], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.TriggerPrice, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.TriggerPrice], TextAlign.Right)},
            {(int) OrderNotifConstantsEnum.TrailingAmount, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.TrailAmount], TextAlign.Right)},
            {(int) OrderNotifConstantsEnum.LimitOffset, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.LimitOffset], TextAlign.Right)},
            {(int) OrderNotifConstantsEnum.RefSecurity, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.SecurityName], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.CondRef,new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.ConditionRef],TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.Condition, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Condition], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.CondRefPriceYield, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.CondRefPriceYield], TextAlign.Right)},
            {(int) OrderNotifConstantsEnum.MktMaking,new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.MktMaking],TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.Portfolio, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Portfolio], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.Account, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Account], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.ClientName, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.ClientName], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.CM, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.CM], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.Market, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Market], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.SubMkt, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.SubMarket], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.Category, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Category], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.ISIN, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.ISIN], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.GenSpec, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.GenSpec], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.TradeNo,new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.TradeNo],TextAlign.Right)},
            {(int) OrderNotifConstantsEnum.OrderNo,new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.OrderNo],TextAlign.Right)},
            {(int) OrderNotifConstantsEnum.SubBasketID,new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.SubBasketID],TextAlign.Right)},
            {(int) OrderNotifConstantsEnum.Warning, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Warning], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.Status, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Status], TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.ExceptionNo,new NotifData(MaxWidthDictionary[(int)MaxWidthConstantsEnum.ExceptionNo],TextAlign.Left)},
            {(int) OrderNotifConstantsEnum.Reason, new NotifData(MaxWidthDictionary[(int) MaxWidthConstantsEnum.Reason], TextAlign.Left)}
        };

        /// <summary>
        /// Section for the Reporting Message Notification
        /// </summary>
        public static Dictionary<int, NotifData> NotificationWidthConstantsReporting = new Dictionary<int, NotifData>()
        {
            {(int) ReportingNotifConstantsEnum.Activity, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.Activity], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.Side, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.Side], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.DealCategory, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.DealCategory], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.Security, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.Security], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.MaturityDate, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.MaturityDate], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.Dealdate, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.Dealdate], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.DealTime, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.DealTime], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.SettlementType, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.SettlementType], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.SettlementDate, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.SettlementDate], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.Amount, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.Amount], TextAlign.Right)},
            {(int) ReportingNotifConstantsEnum.Price, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.Price], TextAlign.Right)},
            {(int) ReportingNotifConstantsEnum.Yield, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.Yield], TextAlign.Right)},
            {(int) ReportingNotifConstantsEnum.ClientName, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.ClientName], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.ClearingMember, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.ClearingMember], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.CounterpartyTM, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.CounterpartyTM], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.CounterpartyClient, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.CounterpartyClient], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.CounterpartyCM, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.CounterpartyCM], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.Intermediary, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.Intermediary], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.BrokerName, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.BrokerName], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.BrokerageAmount, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.BrokerageAmount], TextAlign.Right)},
            {(int) ReportingNotifConstantsEnum.MarketMaking,new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.MarketMaking],TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.DealNo, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.DealNo], TextAlign.Right)},
            {(int) ReportingNotifConstantsEnum.TradeNo, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.TradeNo], TextAlign.Right)},
            {(int) ReportingNotifConstantsEnum.Market, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.Market], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.SubMarket, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.SubMarket], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.Category, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.Category], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.ISIN, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.ISIN], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.Genspec, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.Genspec], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.PortFolio, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.PortFolio], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.Warning, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.Warning], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.Status, new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.Status], TextAlign.Left)},
            {(int) ReportingNotifConstantsEnum.Reason,new NotifData(MaxWidthDictionaryReporting[(int) MaxWidthConstantsEnumReporting.Reason],TextAlign.Left)}

        };
        #endregion

        /// <summary>
        /// Notification Width Data
        /// </summary>
        public class NotifData
        {
            private int width;
            /// <summary>
            /// Number of characters a column may hold before the SpaceConstant gap; the formatters
            /// read it on every call.
            /// </summary>
            public int Width
            {
                get { return width; }
                set { width = value; }
            }

            private TextAlign textAlignment;
            /// <summary>
            /// Sets how the formatters place text within the column; only Left, Right and Center
            /// produce output.
            /// </summary>
            public TextAlign TextAlignment
            {
                get { return textAlignment; }
                set { textAlignment = value; }
            }

            /// <summary>
            /// Leaves Width at 0 and TextAlignment at 0, which matches no TextAlign member. Such an
            /// entry needs an alignment set before use, or its column is left out of formatted
            /// lines.
            /// </summary>
            public NotifData() { }

            /// <summary>
            /// The width is copied from the max-width tables when the notification tables are
            /// built, so later edits to those tables do not reach existing NotifData entries.
            /// </summary>
            public NotifData(int width, TextAlign textAlignment)
            {
                this.Width = width;
                this.TextAlignment = textAlignment;
            }
        }
    }
}
