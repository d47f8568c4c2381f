/*
 * Checks a wide set of static helpers from GALVILOR.COMMON: password encryption, number precision,
 * order-entry and range validation, correlation ids, session defaults, fixed-width notification
 * lines, serialization and compression, date parsing, CSV headers, response codes, MQ channel
 * status files and event log writing. A few tests load a named configuration first through
 * TestConfig. Others touch the file system (a temp file, a qmstatus folder under the working
 * directory) or the Application event log.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GALVILOR.COMMON;
using Xunit;

namespace GALVILOR.Tests.Common
{
    public class HelperTests
    {
        [Fact]
        public void PasswordRoundTripsWithTheApplicationKeys()
        {
            // The configuration is loaded before any password call.
            TestConfig.Load("PASSWORD", TestConfig.AppData);

            string encrypted = PwdEncryptDecryptHelper.EncryptPassword("Secret#123");

            Assert.NotEqual("Secret#123", encrypted);
            Assert.Equal("Secret#123", PwdEncryptDecryptHelper.decryptPassword(encrypted));
            Assert.True(PwdEncryptDecryptHelper.CheckPassword("Secret#123"));
            // A password containing a space is expected to fail CheckPassword.
            Assert.False(PwdEncryptDecryptHelper.CheckPassword("has space"));
        }

        [Theory]
        [InlineData("12.345", 2, 3, true)]
        [InlineData("123.4", 2, 3, false)]
        [InlineData("1.2345", 2, 3, false)]
        [InlineData("0", 2, 3, true)]
        [InlineData("abc", 2, 3, false)]
        [InlineData("-1.5", 2, 3, false)]
        [InlineData("1.0012", 2, 3, false)]
        public void PrecisionCheckFollowsDigitAndSignRules(string number, int before, int after, bool expected)
        {
            // Before and after are digit limits around the point. "12.345" fits 2 and 3, while
            // "123.4" has three before and "1.2345" and "1.0012" have four after. "-1.5" is
            // refused with the two fixed flags true and false.
            Assert.Equal(expected, CommonMethods.CheckPrecesion(number, before, after, true, false));
        }

        [Fact]
        public void OrderEntryRulesReportTheFirstFault()
        {
            // Only amount, amount type, disclosed quantity and minimum fill vary. They go in the
            // 4th, 12th, 13th and 14th arguments, and the 18th is fixed at "0".
            Func<string, string, string, string, string> validate = (amount, amountType, dq, mf) =>
                CommonValidations.ValidateWebOrderEntry("1", "", "", amount, "", "", "", "", "", "", "", amountType, dq, mf, "", "", "", "0", "", "", "", "", "", "", "", "", "", "", "", "");

            Assert.Equal("Amount cannot be empty", validate("", "1", "", ""));
            // With amount type 2, a disclosed quantity of 1200 against an amount of 1000 gives
            // this message.
            Assert.Equal("Disclosed Quantity cannot be greater than Amount", validate("1000", "2", "1200", ""));
            Assert.Equal("Minimum Fill cannot be zero", validate("1000", "3", "", "0"));
            // An empty string means no fault was found.
            Assert.Equal("", CommonValidations.ValidateOrderPreference("", "", "", "", "100", "", "", "", "", "2", "", new string[0], new string[0], new string[0]));
        }

        [Fact]
        public void ValidatorsApplyTheirRanges()
        {
            // A leading zero is accepted in a LUDD number but a minus sign is not. Port 65536 is
            // one above the largest TCP port.
            Assert.True(CommonValidations.ValidateLUDDNO("01234"));
            Assert.False(CommonValidations.ValidateLUDDNO("-1234"));
            Assert.False(CommonValidations.ValidatePort(65536));
            Assert.False(CommonValidations.ValidateMaxMessageBytes(0));
            Assert.True(CommonValidations.ValidateMaxMessageBytes(2048));
            Assert.False(CommonValidations.ValidateUDPMode("multicast"));
            Assert.True(CommonValidations.ValidateVERSION("1.0.0.0"));
            // A version needs four parts, so "1.0" fails.
            Assert.False(CommonValidations.ValidateVERSION("1.0"));
            // The second argument decides whether the space in "ab 12" is allowed.
            Assert.True(CommonMethods.CheckAlphaNumeric("ab 12", true));
            Assert.False(CommonMethods.CheckAlphaNumeric("ab 12", false));
        }

        [Fact]
        public void CorrelationIdsStayUniqueAcrossThreads()
        {
            ConcurrentBag<string> ids = new ConcurrentBag<string>();

            // Four parallel workers take 50000 ids each from the same getInstance object. 200000
            // ids with no duplicate show the generator holds up under concurrent calls.
            Parallel.For(0, 4, t =>
            {
                for (int i = 0; i < 50000; i++)
                    ids.Add(CommonFunctions.correlationId.getInstance().correlationID());
            });

            Assert.Equal(ids.Count, ids.Distinct().Count());
        }

        [Fact]
        public void SessionOfAUserWithoutLoginDatesShowsDashes()
        {
            // Both login dates are null and are expected to read back as "-".
            WebUserSession session = new WebUserSession("U1", "20002", null, null, 0, 30, 'N', "20261218", "", "", "DEALER1");

            Assert.Equal("-", session.LastUnSuccessfulLoginDate);
            Assert.Equal("-", session.LastSuccessfulLoginDate);
        }

        [Fact]
        public void NotificationLineKeepsColumnsAligned()
        {
            string line = CommonMethods.GetFormattedString(new Dictionary<int, string>
            {
                { (int)CommonMethods.OrderNotifConstantsEnum.Activity, "New" },
                { (int)CommonMethods.OrderNotifConstantsEnum.Amount, "1000" }
            });
            string empty = CommonMethods.GetFormattedString(new Dictionary<int, string>());

            // "New" plus 31 blanks fills 34 characters before the next, unset field, which shows
            // "-". A line with two fields must be as long as one with none, so columns have fixed
            // widths.
            Assert.StartsWith("New" + new string(' ', 31) + "-", line);
            Assert.Equal(empty.Length, line.Length);
            Assert.Contains(new string(' ', 11) + "1000    ", line);
            Assert.Null(CommonMethods.GetFormattedString(null));
            // CenterString(14) on "Buy" leaves 11 blanks, 5 on the left and 6 on the right.
            Assert.Equal("     Buy      ", "Buy".CenterString(14));
        }

        [Fact]
        public void DataAndTextHelpersRoundTrip()
        {
            DataSet set = new DataSet("S");
            DataTable table = set.Tables.Add("T");
            table.Columns.Add("Name");
            table.Rows.Add("GALVILOR");

            // ToBytes and ToDataSet on a fresh DataSet restore tables and rows.
            DataSet copy = new DataSet().ToDataSet(set.ToBytes());

            Assert.Equal("GALVILOR", copy.Tables["T"].Rows[0]["Name"]);
            Assert.Equal("some text to compress", "some text to compress".Compress().UnCompress());
            // Fourteen digits are read as year, month, day, hour, minute and second. A four-digit
            // input to returnTimeStamp gives DateTime.MinValue, and the test's high date is
            // expected to give null.
            Assert.Equal(new DateTime(2026, 12, 18, 9, 30, 5), CommonFunctions.HostFormattoDatetime("20261218093005"));
            Assert.Equal(DateTime.MinValue, CommonMethods.returnTimeStamp("2026"));
            Assert.Null(CommonFunctions.checkDateForSystemHighDate("31-Dec-4700 10:00"));
        }

        [Fact]
        public void CsvParserRenamesRepeatedHeaders()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "A#,A,A\n1,2,3\n");

            DataTable table = CommonMethods.CSVParser(file, ",");

            // The "#" of the first header is expected to be dropped. Repeats get _1 and _2 in
            // order, so the third column is A_2 and holds 3.
            Assert.Equal(new[] { "A", "A_1", "A_2" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("3", table.Rows[0]["A_2"]);
        }

        [Fact]
        public void ResponseMessagesAreTheResponsesOfTheApplication()
        {
            List<string> numbers = CommonMethods.GetResponseMessages(Constants.ApplicationType.CALL);

            // The CALL application's responses are expected to include 813 and 811 but not 213.
            Assert.Contains("813", numbers);
            Assert.Contains("811", numbers);
            Assert.DoesNotContain("213", numbers);
        }

        [Fact]
        public void ChannelStatusIsReadFromTheStatusFiles()
        {
            TestConfig.Load("COMNDAP", TestConfig.AppData);
            // The status files are written in a qmstatus folder relative to the working directory.
            Directory.CreateDirectory("qmstatus");
            File.WriteAllText("qmstatus/output_sndr.txt", "AMQ8417: CHANNEL(TO.HOST) STATUS(RUNNING)");
            File.WriteAllText("qmstatus/output_rcvr.txt", "AMQ8420: Channel Status not found.");

            // The sender status is the text inside STATUS(...). The receiver reads the message
            // after "AMQ8420:" without its final period.
            Assert.Equal("RUNNING", QMStatusHelper.rvvd_chck_sndr_stat());
            Assert.Equal("Channel Status not found", QMStatusHelper.rvvd_chck_rcvr_stat());
        }

        [Fact]
        public void EventViewerReceivesTheEntry()
        {
            // A new GUID makes the marker match only this run's entry in the Application log.
            string marker = "GALVILOR test entry " + Guid.NewGuid();

            CommonMethods.LogToEventViewer(marker, "GALVILORTests");

            Assert.Contains(new EventLog("Application").Entries.Cast<EventLogEntry>(), e => e.Message.Contains(marker));
        }
    }
}
