using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml;
using CmServiceTradeIndiaMart.BLL;
using Xunit;

namespace CmServiceTradeIndiaMart.Tests
{
    /// <summary>
    /// Imports through the SQL Server and portal stand-ins that stubs/start.sh starts, on its demo data.
    /// Each test begins with only the inquiry entered by hand.
    /// </summary>
    public class ImportTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Five folders above the test binaries is where the repository root is expected to be; the
        /// portal files are copied from its stubs/Portals folder.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));

        public ImportTests()
        {
            Directory.CreateDirectory(folder);
            // The deletes run in this order. UDF rows go first because they refer to details rows.
            // Then come the details that carry an API detail id, meaning the imported ones. Last
            // come the inquiry headers left without any details, so only the hand-entered inquiry
            // survives.
            Execute("DELETE FROM SalesInquiryDetailsUDF");
            Execute("DELETE FROM SalesInquiryDetails WHERE GodownMasterAPIDetailId IS NOT NULL");
            Execute("DELETE FROM SalesInquiry WHERE SalesInquiryId NOT IN (SELECT SalesInquiryId FROM SalesInquiryDetails)");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CycleStoresEachLeadOfBothPortalsOnce()
        {
            var service = new TradeIndiaMartService();

            service.RunCycle();
            // API detail 1 holds the IndiaMart leads and detail 2 the TradeIndia ones; the first
            // cycle stores three of each.
            Assert.Equal(new[] { "2001", "2002", "2003" }, StoredIds(1));
            Assert.Equal(new[] { "7001", "7002", "7003" }, StoredIds(2));
            DataRow lead = Query("SELECT UDF_APIDate_205, UDF_BuyerName_205, UDF_Email_205 FROM SalesInquiryDetailsUDF U INNER JOIN SalesInquiryDetails D ON D.SalesInquiryDetailsId = U.SalesInquiryDetailsId WHERE APIUniqueId = 2001").Rows[0];
            Assert.Equal(new DateTime(2026, 12, 1), lead["UDF_APIDate_205"]);
            Assert.Equal("Ravi Kumar", lead["UDF_BuyerName_205"]);
            Assert.Equal("ravi@example.com", lead["UDF_Email_205"]);
            // Row rules: a text longer than its Precision is cut to it; a non-numeric quantity is 0.001.
            Assert.Equal(200, Query("SELECT UDF_Message_205 FROM SalesInquiryDetailsUDF U INNER JOIN SalesInquiryDetails D ON D.SalesInquiryDetailsId = U.SalesInquiryDetailsId WHERE APIUniqueId = 2002").Rows[0][0].ToString().Length);
            // The quantities are ordered by lead id, 7001, 7002 and 7003. The 0.001 comes from
            // 7002, whose quantity is not a number.
            Assert.Equal(new[] { 25m, 0.001m, 12.5m }, Query("SELECT Quantity FROM SalesInquiryDetails WHERE GodownMasterAPIDetailId = 2 ORDER BY APIUniqueId").AsEnumerable().Select(r => r.Field<decimal>(0)));

            // The second cycle adds the new leads 2004, 2005 and 7004. Each earlier id still
            // appears once, which shows already stored leads are skipped.
            service.RunCycle();
            Assert.Equal(new[] { "2001", "2002", "2003", "2004", "2005" }, StoredIds(1));
            Assert.Equal(new[] { "7001", "7002", "7003", "7004" }, StoredIds(2));
        }

        [Theory]
        [InlineData("IndiaMart", 1, "IsReadFileIndiaMart", "indiamart.xml", new[] { "3001", "3002" })]
        [InlineData("TradeIndia", 2, "IsReadFileTradeIndia", "tradeindia.xml", new[] { "8001" })]
        public void FileModeStoresTheLeadsOfTheFile(string inquiryFor, int apiDetailId, string setting, string file, string[] expectedIds)
        {
            // The file's name tells the portal; the folder is a temporary one, whose path names neither.
            File.Copy(Path.Combine(Root, "stubs", "Portals", file), Path.Combine(folder, file));
            string apiUrl = Query("SELECT APIURL FROM GodownMasterAPIDetail WHERE GodownMasterAPIDetailId = @id", "@id", apiDetailId).Rows[0][0].ToString();
            // Only the part of the stored URL before '?' is swapped for the copied file's path;
            // the query string is kept, e.g. "<folder>/indiamart.xml?" followed by the original
            // query. The stored URL must contain a '?', otherwise Split(...)[1] throws.
            Execute("UPDATE GodownMasterAPIDetail SET APIURL = @url WHERE GodownMasterAPIDetailId = @id", "@url", Path.Combine(folder, file) + "?" + apiUrl.Split('?')[1], "@id", apiDetailId);
            try
            {
                // Mono reads appSettings once in an AppDomain: the import runs in one of its own, on a
                // copy of this config file that switches the setting on.
                string config = Path.Combine(folder, "file-mode.config");
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
                ((XmlElement)xmlDoc.SelectSingleNode("//appSettings/add[@key='" + setting + "']")).SetAttribute("value", "Y");
                xmlDoc.Save(config);
                // The new domain shares the test's base directory, so the same assemblies load,
                // but it reads the edited config file.
                AppDomain domain = AppDomain.CreateDomain(setting, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
                try
                {
                    // DoCallBack takes a static parameterless method, so its arguments go across
                    // as domain data and are read back in TrackInThisDomain.
                    domain.SetData("inquiryFor", inquiryFor);
                    domain.SetData("folder", folder);
                    domain.DoCallBack(TrackInThisDomain);
                }
                finally
                {
                    // Unloading in finally removes the domain even when the import throws, before
                    // the URL is restored.
                    AppDomain.Unload(domain);
                }
            }
            finally
            {
                Execute("UPDATE GodownMasterAPIDetail SET APIURL = @url WHERE GodownMasterAPIDetailId = @id", "@url", apiUrl, "@id", apiDetailId);
            }

            // The ids are checked only after the original URL is back, so a failed assertion does
            // not leave the file path stored.
            Assert.Equal(expectedIds, StoredIds(apiDetailId));
        }

        [Theory]
        // The portal refuses the key: its answer carries isAnyValidation.
        [InlineData("GodownMasterAPIDetail", "APIURL", "IM-DEMO-KEY", "IM-WRONG-KEY")]
        // The mandatory UDF_APIDate_205 is mapped from a key that the answer lacks.
        [InlineData("GodownMasterAPIDetailFieldMapping", "APIDetailFieldName", "QUERY_TIME", "QUERY_DATE")]
        // Nothing is mapped to UDF_APIDate_205.
        [InlineData("GodownMasterAPIDetailFieldMapping", "GridFieldName", "UDF_APIDate_205", "UDF_APIDate")]
        public void NothingIsSavedForARefusedAnswerOrAnIncompleteMapping(string table, string column, string demoValue, string faultyValue)
        {
            // REPLACE rewrites the value in every row of the column. Running the same statement
            // with the two values swapped puts the demo value back.
            string replace = "UPDATE " + table + " SET " + column + " = REPLACE(" + column + ", @from, @to)";
            Execute(replace, "@from", demoValue, "@to", faultyValue);
            try
            {
                Track("IndiaMart", folder);
            }
            finally
            {
                Execute(replace, "@from", faultyValue, "@to", demoValue);
            }

            Assert.Empty(StoredIds(1));
        }

        static void Track(string inquiryFor, string logFolder)
        {
            // All imports target Company01 with the credentials and connection string kept in
            // DatabaseTests.
            new BLLB2BServiceConfigSetup().TrackTradeIndiaMart(inquiryFor, DatabaseTests.Server, "Company01", DatabaseTests.User, DatabaseTests.Password, logFolder, DatabaseTests.Company01);
        }

        static void TrackInThisDomain()
        {
            Track((string)AppDomain.CurrentDomain.GetData("inquiryFor"), (string)AppDomain.CurrentDomain.GetData("folder"));
        }

        static string[] StoredIds(int apiDetailId)
        {
            // The inner join counts only details rows that have a UDF row, and the ids come back
            // as strings.
            return Query("SELECT APIUniqueId FROM SalesInquiryDetails D INNER JOIN SalesInquiryDetailsUDF U ON U.SalesInquiryDetailsId = D.SalesInquiryDetailsId WHERE GodownMasterAPIDetailId = @id ORDER BY APIUniqueId", "@id", apiDetailId)
                .AsEnumerable().Select(r => r[0].ToString()).ToArray();
        }

        static DataTable Query(string sql, params object[] parameters)
        {
            using (var connection = new SqlConnection(DatabaseTests.Company01))
            using (var command = Command(sql, connection, parameters))
            {
                var dt = new DataTable();
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    // Load reads the reader to its end before the connection closes.
                    dt.Load(reader);
                }
                return dt;
            }
        }

        static void Execute(string sql, params object[] parameters)
        {
            using (var connection = new SqlConnection(DatabaseTests.Company01))
            using (var command = Command(sql, connection, parameters))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        static SqlCommand Command(string sql, SqlConnection connection, object[] parameters)
        {
            var command = new SqlCommand(sql, connection);
            // The parameters are read as name/value pairs. For example, ("@url", x, "@id", 2) adds
            // @url = x and @id = 2, while an odd count fails at i + 1.
            for (int i = 0; i < parameters.Length; i += 2)
            {
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
            }
            return command;
        }
    }
}
