using System.Data;
using System.Linq;
using CmServiceTradeIndiaMart.BLL;
using Xunit;

namespace CmServiceTradeIndiaMart.Tests
{
    /// <summary>
    /// Through the SQL Server stand-in on the demo data that stubs/start.sh loads.
    /// </summary>
    public class DatabaseTests
    {
        public const string Server = "127.0.0.1", User = "sa", Password = "MunimSql";
        public const string Company01 = "Data Source=127.0.0.1;Initial Catalog=Company01;User Id=sa;Pwd=MunimSql";

        [Fact]
        public void TestConnectionChecksThePassword()
        {
            var bllGlobal = new BLLGlobal();

            Assert.True(bllGlobal.TestConnection(Server, User, Password));
            Assert.False(bllGlobal.TestConnection(Server, User, "wrong"));
        }

        [Fact]
        public void GetDataReturnsTheQueryRows()
        {
            DataTable dt = new BLLGlobal().getData("SELECT AccountMasterId, AccountName FROM Accountmaster ORDER BY AccountMasterId", Company01);

            Assert.Equal(new[] { "IndiaMart", "TradeIndia", "O'Neil" }, dt.AsEnumerable().Select(r => r.Field<string>("AccountName")));
            // The id column comes back as a decimal, so it is compared with 1m rather than with an
            // int.
            Assert.Equal(1m, dt.Rows[0]["AccountMasterId"]);
        }

        [Fact]
        public void GetDatabaseListReturnsOnlyDatabasesThatTakeInquiries()
        {
            DataTable dt = new BLLGlobal().GetDatabaseList(Server, User, Password, "MunimMaster", string.Empty);

            Assert.Equal(new[] { "Company01" }, dt.AsEnumerable().Select(r => r["DatabaseName"].ToString()));
            // Each row carries the server password as well, here the same one that was passed in.
            Assert.Equal("MunimSql", dt.Rows[0]["ServerPassword"]);
        }

        [Fact]
        public void GetBranchSetupDataReturnsTheSetupOfTheAccount()
        {
            var setup = new BLLB2BServiceConfigSetup();

            DataTable dt = setup.GetBranchSetupData("IndiaMart", Company01, "Company01", System.IO.Path.GetTempPath());
            Assert.Single(dt.Rows);
            Assert.Equal(new System.DateTime(2026, 12, 1), dt.Rows[0]["StartDate"]);
            Assert.Equal(1m, dt.Rows[0]["GodownMasterAPIDetailId"]);

            // A name containing an apostrophe must give an empty table rather than a failed query.
            Assert.Empty(setup.GetBranchSetupData("O'Neil", Company01, "Company01", System.IO.Path.GetTempPath()).Rows);
        }
    }
}
