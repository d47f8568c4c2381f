/*
 * Holds one web user's login details as read-only values fixed in the constructor. The constructor
 * also turns the two raw login timestamps into display text, or into "-" when they are blank.
 */
using System;

namespace GALVILOR.COMMON
{
    public class WebUserSession
    {
        string _UserId;
        string _LoginId;
        string _MemberNo;
        /// <summary>
        /// Stored as ready-to-show text, not as a DateTime, so callers cannot compare or sort on it
        /// without parsing it again.
        /// </summary>
        string _LastUnSuccessfulLoginDate;
        string _LastSuccessfulLoginDate;
        Int32 _NoOfUnsuccessfulAttempt;
        Int32 _PasswordExpiryPeriod;
        Char _PasswordResetFlag;
        string _DMAUserNo;
        string _DMAMemberNo;
        string _BusinessDate;

        /// <summary>
        /// Public static and mutable, so it is shared by every session in the process rather than
        /// belonging to one user.
        /// </summary>
        public static long SequenceNumber = 0;

        #region property
        public string DMAUserNo
        {
            get { return _DMAUserNo; }
        }
        public string DMAMemberNo
        {
            get { return _DMAMemberNo; }
        }
        
        public string UserId
        {
            get { return _UserId; }
        }
        public string LoginId
        {
            get { return _LoginId; }
        }
        public string MemberNo
        {
            get { return _MemberNo; }
        }
        public string LastUnSuccessfulLoginDate
        {
            get { return _LastUnSuccessfulLoginDate; }
        }
        public string LastSuccessfulLoginDate
        {
            get { return _LastSuccessfulLoginDate; }
        }        
        public Int32 NoOfUnsuccessfulAttempt
        {
            get { return _NoOfUnsuccessfulAttempt; }
        }
        
        public Int32 PasswordExpiryPeriod
        {
            get { return _PasswordExpiryPeriod; }
        }
        public Char PasswordResetFlag
        {
            get { return _PasswordResetFlag; }
        }
        public string BusinessDate
        {
            get { return _BusinessDate; }
        }
        #endregion
        #region public methods
        
        /// <summary>
        /// Parameter order differs from the field layout: the DMA member number comes before the
        /// DMA user number, and the login id is last. Positional callers must follow this exact
        /// order.
        /// </summary>
        public WebUserSession(string sUserId, string sMemberNo, string sLastUnSuccessfulLoginDate, string sLastSuccessfulLoginDate, Int32 iNoOfUnsuccessfulAttempt, Int32 iPasswordExpiryPeriod,Char sPasswordResetFlag, string sBusinessDate, string sDmaMemberNo, string sDmaUserNo, string sLoginId)
        {
            try
            {
                _UserId = sUserId;
                _MemberNo = sMemberNo;
                _LoginId = sLoginId;
                // Null, empty or whitespace input gives "-". Otherwise the host-format text is
                // parsed and shown as day, abbreviated month name, four-digit year and 24-hour
                // time. The month name follows the current culture.
                if(!String.IsNullOrWhiteSpace(sLastUnSuccessfulLoginDate)) {
                    _LastUnSuccessfulLoginDate= CommonFunctions.HostFormattoDatetime(sLastUnSuccessfulLoginDate).ToString("dd-MMM-yyyy HH:mm:ss");
                }
                else {
                    _LastUnSuccessfulLoginDate = "-";
                }                
                if(!String.IsNullOrWhiteSpace(sLastSuccessfulLoginDate)) {
                    _LastSuccessfulLoginDate = CommonFunctions.HostFormattoDatetime(sLastSuccessfulLoginDate).ToString("dd-MMM-yyyy HH:mm:ss");
                }
                else {
                    _LastSuccessfulLoginDate = "-";
                }
                _NoOfUnsuccessfulAttempt = iNoOfUnsuccessfulAttempt;
                _PasswordExpiryPeriod = iPasswordExpiryPeriod;
                _PasswordResetFlag = sPasswordResetFlag;
                _DMAUserNo = sDmaUserNo;
                _DMAMemberNo = sDmaMemberNo;
                _BusinessDate = sBusinessDate;
            }
            catch (Exception ex)
            {
               // A parse failure in either date conversion is rethrown, so no half-built session
               // is returned.
               throw ex;
            }
        }
        #endregion
    }
}
