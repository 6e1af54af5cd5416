/*
 * Runs the lead import as a Windows service. OnStart arms a one-shot timer that fires at once, and
 * each firing runs RunCycle and only then rearms the timer, so a cycle ends before the next is
 * scheduled. A cycle finds the munimconfig.xml folder, reads the server details from it, tests
 * that server and lists the company databases from MunimMaster. For each database it asks
 * BLLB2BServiceConfigSetup to track IndiaMart and then TradeIndia leads, using a connection string
 * built from that database's row. Log lines go through Helper and are written or skipped by the
 * WriteLog app setting.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.ServiceProcess;
using System.Threading;
using CmServiceTradeIndiaMart.BLL;
using CmServiceTradeIndiaMart.BLL.Helpers;

namespace CmServiceTradeIndiaMart
{
    /// <summary>
    /// Imports the IndiaMart and TradeIndia leads of every company database that takes inquiries:
    /// one cycle at start, and again 5 minutes after each cycle ends.
    /// </summary>
    public class TradeIndiaMartService : ServiceBase
    {
        #region Fields

        static readonly TimeSpan CycleInterval = TimeSpan.FromMinutes(5);
        static readonly string[] InquiryFors = { "IndiaMart", "TradeIndia" };
        Helper helper = new Helper();
        /// <summary>
        /// The WriteLog setting must be present because its value is upper-cased here; any value
        /// but N, in either case, turns logging on.
        /// </summary>
        bool IsWriteLog = ConfigurationManager.AppSettings["WriteLog"].ToUpper() != "N";
        // One instance of each for the service's life: the second-request flags last across cycles.
        BLLGlobal bllGlobal;
        BLLB2BServiceConfigSetup bllB2BServiceConfigSetup;
        Timer timer;

        #endregion

        #region Constructor

        public TradeIndiaMartService()
        {
            ServiceName = "TradeIndiaMartService";
            bllGlobal = new BLLGlobal();
            bllB2BServiceConfigSetup = new BLLB2BServiceConfigSetup();
        }

        #endregion

        #region ServiceMethods

        protected override void OnStart(string[] args)
        {
            // The timer is due at once with an infinite period, so it fires once; OnTimer rearms
            // it after each cycle.
            timer = new Timer(OnTimer, null, TimeSpan.Zero, Timeout.InfiniteTimeSpan);
        }

        protected override void OnStop()
        {
            // Nulling the field means that a cycle still running at stop finds timer null in
            // OnTimer and does not rearm.
            timer?.Dispose();
            timer = null;
        }

        private void OnTimer(object state)
        {
            RunCycle();
            // Rearming only after RunCycle returns counts the 5 minutes from the end of a cycle,
            // so a slow cycle never overlaps the next.
            timer?.Change(CycleInterval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// One import over every database of MunimMaster's CompanyGroup that takes inquiries. An
        /// exception for one database, or for the whole cycle, is logged and not thrown.
        /// </summary>
        public void RunCycle()
        {
            // This is declared outside the try so that the outer catch logs to the same folder; it
            // stays empty if SetMunimConfigPath throws.
            string munimConfigPath = string.Empty;
            try
            {
                munimConfigPath = bllGlobal.SetMunimConfigPath();
                helper.WriteLog("Service cycle start....", "TradeIndiaMart", munimConfigPath, "MunimMaster", IsWriteLog);
                Hashtable server = bllGlobal.GetServerConnectionDetails();
                // A null means munimconfig.xml lacks the server details; the cycle ends after
                // logging, and OnTimer still rearms the timer.
                if (server == null)
                {
                    helper.WriteLog("Server details are missing in munimconfig.xml.", "TradeIndiaMart", munimConfigPath, "MunimMaster", IsWriteLog);
                    return;
                }
                // A missing key makes ToString throw, and the outer catch logs it as a cycle
                // exception.
                string serverName = server["ServerName"].ToString(), userId = server["UserId"].ToString(), password = server["Password"].ToString();
                if (!bllGlobal.TestConnection(serverName, userId, password))
                {
                    helper.WriteLog("Connection failed to server " + serverName, "TradeIndiaMart", munimConfigPath, "MunimMaster", IsWriteLog);
                    return;
                }
                // Each returned row carries its own server and credentials, and those are used
                // below instead of the munimconfig.xml ones.
                DataTable dtDatabases = bllGlobal.GetDatabaseList(serverName, userId, password, "MunimMaster", string.Empty);
                foreach (DataRow dr in dtDatabases.Rows)
                {
                    string databaseName = dr["DatabaseName"].ToString();
                    // The per-database try keeps one failing database from stopping the rest; its
                    // error is logged under that database's name.
                    try
                    {
                        string connectionString = "Data Source=" + dr["ServerName"] + ";Initial Catalog=" + databaseName + ";User Id=" + dr["ServerUserName"] + ";Pwd=" + dr["ServerPassword"];
                        // IndiaMart runs before TradeIndia; an exception during IndiaMart skips
                        // TradeIndia for that database in this cycle.
                        foreach (string inquiryFor in InquiryFors)
                        {
                            bllB2BServiceConfigSetup.TrackTradeIndiaMart(inquiryFor, dr["ServerName"].ToString(), databaseName, dr["ServerUserName"].ToString(), dr["ServerPassword"].ToString(), munimConfigPath, connectionString);
                        }
                    }
                    catch (Exception ex)
                    {
                        helper.WriteLog("Service cycle exception " + ex.ToString(), "TradeIndiaMart", munimConfigPath, databaseName, IsWriteLog);
                    }
                }
                helper.WriteLog("Service cycle end....", "TradeIndiaMart", munimConfigPath, "MunimMaster", IsWriteLog);
            }
            catch (Exception ex)
            {
                helper.WriteLog("Service cycle exception " + ex.ToString(), "TradeIndiaMart", munimConfigPath, "MunimMaster", IsWriteLog);
            }
        }

        #endregion
    }
}
