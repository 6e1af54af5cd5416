/*
 * Pulls sales inquiries from B2B portal URLs and saves them as sales inquiry records.
 * TrackTradeIndiaMart reads the setup rows whose account name equals InquiryFor through
 * GetBranchSetupData, loads each branch's API detail rows by reflection, and passes each matching
 * URL to GetSetApiData. GetSetApiData works out a date window from the latest date already stored
 * for that API detail, calls the portal reader (live or file-based, per config), checks the
 * returned columns against the field mapping and grid schema, drops ids already stored, builds
 * grid rows with defaults and sends them to ServiceSalesInquiryInsertUpdate. Every reflective call
 * follows one order: load the data-access type, check the connection, get the business type,
 * invoke, then release the request session on both the success and the failure path. The two
 * public Send...SecondRquest flags are instance state shared across calls, so once a request
 * returns rows, later requests on the same instance first wait the configured minutes.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using CmServiceTradeIndiaMart.BLL.Helpers;
using CMServiceTradeIndiaMart.Repository.Service;
using VellaNo.Global;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace CmServiceTradeIndiaMart.BLL
{
    /// <summary>
    /// One instance keeps its two wait flags across every setup row and URL it processes, so only a
    /// new instance starts with no wait before its first request.
    /// </summary>
    public class BLLB2BServiceConfigSetup
    {
        #region Fields

        /// <summary>
        /// Used only by GetBranchSetupData, which runs its setup query as raw SQL through it.
        /// </summary>
        RP_Global rp_Global;
        /// <summary>
        /// Writes every log line; each call passes InquiryFor, munimConfigPath, DataBases and
        /// IsWriteLog so the helper can decide where and whether to write.
        /// </summary>
        Helpers.Helper helper;
        /// <summary>
        /// Read when the instance is created; a missing WriteLog key leaves null here, and the
        /// ToUpper call in the constructor then throws, so the key has to be present.
        /// </summary>
        string writeLog = ConfigurationManager.AppSettings["WriteLog"].ToString();
        /// <summary>
        /// Defaults to true and is passed to every WriteLog call; only the constructor can turn it
        /// off.
        /// </summary>
        bool IsWriteLog = true;
        BLLGlobal bllGlobal;
        /// <summary>
        /// A missing wait key counts as 0; an empty or non-numeric value makes Convert.ToInt16
        /// throw.
        /// </summary>
        Int16 IndiaMartApiCallWaitMinute = Convert.ToInt16(ConfigurationManager.AppSettings["IndiaMartApiCallWaitMinute"]);
        /// <summary>
        /// Minutes to wait before each TRADEINDIA day request, parsed the same way as the field
        /// above; it only takes effect once SendTradeIndiaSecondRquest is true.
        /// </summary>
        Int16 TreadIndiaApiCallWaitMinute = Convert.ToInt16(ConfigurationManager.AppSettings["TreadIndiaApiCallWaitMinute"]);
        /// <summary>
        /// Starts false and is set true after a live GET call for an INDIAMART URI returns rows.
        /// Nothing in this class sets it back, so from then on every INDIAMART request made by this
        /// instance first waits IndiaMartApiCallWaitMinute minutes. Being public, callers can also
        /// set or clear it between runs.
        /// </summary>
        public bool SendIndiaMartSecondRquest = false;
        /// <summary>
        /// Set true when the accumulated TRADEINDIA response holds rows after a live GETTradeIndia
        /// call; from then on each single-day request of this instance waits
        /// TreadIndiaApiCallWaitMinute minutes first.
        /// </summary>
        public bool SendTradeIndiaSecondRquest = false;
        #endregion

        #region Constructor

        /// <summary>
        /// Creates the three helpers every method shares and applies the WriteLog setting.
        /// </summary>
        public BLLB2BServiceConfigSetup()
        {
            rp_Global = new RP_Global();
            helper = new Helpers.Helper();
            bllGlobal = new BLLGlobal();
            // The value is upper-cased before comparing, so both "N" and "n" turn logging off; any
            // other value, including an empty one, leaves it on.
            if (writeLog.ToUpper() == "N")
            {
                IsWriteLog = false;
            }
        }

        #endregion

        #region ServiceMethods

        /// <summary>
        /// Entry point for one account name. Each setup row gives a branch and an API detail id;
        /// the branch's API detail rows are fetched, filtered to that id, and each matching APIURL
        /// is handed to GetSetApiData with the setup row as header. Errors from the setup query or
        /// the API detail lookup are logged and rethrown, ending the run, but GetSetApiData logs
        /// and swallows its own errors, so one failing URL does not stop the remaining rows.
        /// </summary>
        public void TrackTradeIndiaMart(string InquiryFor, string ServerName, string DataBases, string UserName, string Password, string munimConfigPath,string ConnectionString)
        {
            try
            {
                DataTable dtGetBranchSetup = new DataTable();
                // GetBranchSetupData returns an empty table rather than null when the query yields
                // no DataTable, so the guard below also covers an account with no setup rows.
                dtGetBranchSetup = GetBranchSetupData(InquiryFor, ConnectionString, DataBases, munimConfigPath);

                if (dtGetBranchSetup != null && dtGetBranchSetup.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtGetBranchSetup.Rows)
                    {
                        // ErrorInfo starts null for each setup row; GetBLLObject receives it by
                        // ref, and that same array is then passed to the invoked method and to
                        // ReleaseCMRequestSession.
                        string[] ErrorInfo = null; Type typDALDatabaseFunctions; Type typBLLGodownMasterAPI;
                        // The data-access type is loaded and the connection checked before the
                        // business type is requested; the same order is repeated before every
                        // reflective call in this class.
                        typDALDatabaseFunctions = bllGlobal.GetTypeLoad("VellaNo.Business.Logic.DataAccess.DALDatabaseFunctions", "VellaNo.DataAccess.dll");
                        bllGlobal.connectionCheck(typDALDatabaseFunctions, ConnectionString, ErrorInfo);
                        typBLLGodownMasterAPI = bllGlobal.GetBLLObject("VellaNo.Business.Logic.BLLGodownMasterAPIDetail", ConnectionString, ref ErrorInfo);

                        // Convert.ToDecimal throws on a DBNull id; that exception reaches the
                        // outer catch and stops the remaining setup rows too.
                        decimal branchGodownMasterId = Convert.ToDecimal(dr["BranchGodownMasterId"]);
                        helper.WriteLog(" BranchGodownMasterId " + branchGodownMasterId.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                        DataTable dtGetBranchApiDetails = new DataTable();
                        try
                        {
                            // Get is invoked by name with an empty-string target, and the result
                            // is cast to DataTable, so a member returning anything else throws
                            // InvalidCastException. The session is released here and again in the
                            // catch, so it is freed whether or not the call throws.
                            dtGetBranchApiDetails = (DataTable)typBLLGodownMasterAPI.InvokeMember("Get", BindingFlags.InvokeMethod, Type.DefaultBinder, "", new object[] { branchGodownMasterId, ErrorInfo });
                            bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                        }
                        catch (Exception ex)
                        {
                            helper.WriteLog(" TrackTradeIndiaMart execption " + ex.Message.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            helper.WriteLog(" TrackTradeIndiaMart Inner execption " + ex.InnerException.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                            throw;
                        }
                        
                        if (dtGetBranchApiDetails != null && dtGetBranchApiDetails.Rows.Count > 0)
                        {
                            helper.WriteLog(" dtGetBranchApiDetails " + dtGetBranchApiDetails.Rows.Count.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            // DataTable.Select keeps only the branch's API detail rows whose id
                            // equals this setup row's GodownMasterAPIDetailId; for example an id
                            // of 12 gives the filter GodownMasterAPIDetailId = 12, and rows for
                            // the branch's other ids are ignored.
                            helper.WriteLog(" length " + dtGetBranchApiDetails.Select("GodownMasterAPIDetailId = " + Convert.ToDecimal(dr["GodownMasterAPIDetailId"]).ToString()).Length.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog); 
                            if (dtGetBranchApiDetails.Select("GodownMasterAPIDetailId = " + Convert.ToDecimal(dr["GodownMasterAPIDetailId"]).ToString()).Length > 0)
                            {
                                foreach (DataRow drAPIDetail in dtGetBranchApiDetails.Select("GodownMasterAPIDetailId = " + Convert.ToDecimal(dr["GodownMasterAPIDetailId"]).ToString()))
                                {
                                    string uri = string.Empty; decimal godownMasterAPIDetailId = default(decimal);
                                    uri = drAPIDetail["APIURL"].ToString();
                                    // A blank id becomes 0 instead of throwing; any other text
                                    // must convert to decimal.
                                    godownMasterAPIDetailId = (drAPIDetail["GodownMasterAPIDetailId"].ToString() == string.Empty) ? 0 : Convert.ToDecimal(drAPIDetail["GodownMasterAPIDetailId"]);
                                    // StartDate is the window start used when nothing has been
                                    // stored yet for this API detail; the setup row dr is passed
                                    // whole and later becomes the header of the insert.
                                    GetSetApiData(uri, godownMasterAPIDetailId, branchGodownMasterId, Convert.ToDateTime(dr["StartDate"]), ConnectionString, dr, DataBases, munimConfigPath, InquiryFor);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs and rethrows, so a failure outside GetSetApiData ends the whole run for
                // this InquiryFor; the null-conditional keeps the inner-exception line from
                // throwing when there is no inner exception.
                helper.WriteLog(" TrackTradeIndiaMart execption " + ex.Message.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                helper.WriteLog(" TrackTradeIndiaMart Inner execption " + ex.InnerException?.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                throw;
            }
        }
        /// <summary>
        /// Runs a raw SELECT joining B2BServiceConfigSetup to Accountmaster on the party account
        /// and keeps the rows whose AccountName equals InquiryFor under the database's own string
        /// comparison. Returns the DataTable from ExecuteQuery, or an empty table with no columns
        /// when the response is null or of another type. Errors are logged and rethrown to
        /// TrackTradeIndiaMart.
        /// </summary>
        public DataTable GetBranchSetupData(string InquiryFor, string connectionString, string DataBases, string munimConfigPath)
        {
            try
            {
                DataTable dt = new DataTable();
                string sqlQuery = " SELECT B2BServiceConfigSetupId, CompanyMasterid, B2BSCS.BranchGodownMasterId, B2BSCS.DivisionMasterId, B2BSCS.CategoryMasterId, PartyAccountMasterId, StartDate, GodownMasterAPIDetailId, AM.AccountName  ";
                sqlQuery = sqlQuery + " FROM B2BServiceConfigSetup B2BSCS ";
                sqlQuery = sqlQuery + " INNER JOIN Accountmaster AM on  B2BSCS.PartyAccountMasterId = AM.AccountMasterId ";
                // Single quotes are doubled so the name stays one string literal: A'B becomes
                // 'A''B'; a null InquiryFor is searched as an empty name.
                sqlQuery = sqlQuery + " WHERE AccountName = '" + (InquiryFor ?? string.Empty).Replace("'", "''") + "'";

                helper.WriteLog(" sqlQuery " + sqlQuery.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                // Pauses the calling thread for 500 ms before each setup query, so every call to
                // this method takes at least that long.
                System.Threading.Thread.Sleep(500);
                // "Reader" is passed as ExecuteQuery's mode argument; only a DataTable result is
                // kept, any other object is ignored.
                object response = rp_Global.ExecuteQuery(sqlQuery, "Reader", connectionString);
                if (response != null)
                {
                    if (response is DataTable)
                    {
                        dt = response as DataTable;
                    }
                }
                return dt;
            }
            catch(Exception ex)
            {
                helper.WriteLog(" GetBranchSetupData execption " + ex.Message.ToString(), InquiryFor,  munimConfigPath, DataBases, IsWriteLog);
                helper.WriteLog(" GetBranchSetupData Inner execption " + ex.InnerException?.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                throw;
            }
        }
        /// <summary>
        /// Processes one API detail: loads its field mapping, requires a mapping to grid field
        /// UDF_APIDate_205, fetches records for a date window, validates columns, removes records
        /// already stored, turns the rest into SalesInquiryDetails grid rows and saves them with
        /// dtHeader. Every exception inside is logged and not rethrown, so the caller moves on to
        /// its next API detail. An empty mapping table ends the method with only the mapping count
        /// logged.
        /// </summary>
        private void GetSetApiData(string uri, decimal godownMasterAPIDetailId, decimal branchGodownMasterId, DateTime startDate, string ConnectionString, DataRow dtHeader, string DataBases, string munimConfigPath, string InquiryFor)
        {
            try
            {
                DataTable dtResponse;

                helper.WriteLog(" godownMasterAPIDetailId " + godownMasterAPIDetailId.ToString(),InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                helper.WriteLog(" PartyAccountMaster id " + dtHeader["PartyAccountMasterId"]?.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                // The mapping pairs each API key (APIDetailFieldName) with a grid column
                // (GridFieldName). dtGridSchemaDetails, declared just below, gets its columns from
                // the UDF schema later and receives one row per new API record before being sent
                // to the insert.
                DataTable dtAPIDetailFieldMapping = new DataTable();

                //Get  GodownMasterAPIDetailFieldMapping
                DataTable dtGridSchemaDetails = new DataTable();
                string[] ErrorInfo = null; Type typDALDatabaseFunctions; Type typBLLGodownMasterAPIDetailFieldMapping;
                typDALDatabaseFunctions = bllGlobal.GetTypeLoad("VellaNo.Business.Logic.DataAccess.DALDatabaseFunctions", "VellaNo.DataAccess.dll");
                bllGlobal.connectionCheck(typDALDatabaseFunctions, ConnectionString, ErrorInfo);
                helper.WriteLog(" check connection ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                typBLLGodownMasterAPIDetailFieldMapping = bllGlobal.GetBLLObject("VellaNo.Business.Logic.BLLGodownMasterAPIDetailFieldMapping", ConnectionString, ref ErrorInfo);
                try
                {
                    // The mapping is fetched for this API detail within this branch, with both ids
                    // passed in that order ahead of ErrorInfo.
                    dtAPIDetailFieldMapping = (DataTable)typBLLGodownMasterAPIDetailFieldMapping.InvokeMember("Get", BindingFlags.InvokeMethod, Type.DefaultBinder, "", new object[] { godownMasterAPIDetailId, branchGodownMasterId, ErrorInfo });
                    bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                }
                catch (Exception ex)
                {
                    helper.WriteLog(" dtAPIDetailFieldMapping execption " + ex.Message.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                    helper.WriteLog(" dtAPIDetailFieldMapping Inner execption " + ex.InnerException.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                    helper.WriteLog(" dtAPIDetailFieldMapping stack " + ex.StackTrace.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                    bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                    throw;
                }
                helper.WriteLog(" dtAPIDetailFieldMapping " + dtAPIDetailFieldMapping.Rows.Count.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                string newURI = String.Empty;
                bool isAnyValidation = false;

                // Both flags are read through the older ConfigurationSettings API; a missing key
                // throws on ToString and the method-wide catch logs it. "N" selects the live
                // portal calls (GET, GETTradeIndia); any other value selects GETXML.
                string IsReadFileIndiaMart = System.Configuration.ConfigurationSettings.AppSettings["IsReadFileIndiaMart"].ToString();
                string IsReadFileTradeIndia = System.Configuration.ConfigurationSettings.AppSettings["IsReadFileTradeIndia"].ToString();

                if (dtAPIDetailFieldMapping != null && dtAPIDetailFieldMapping.Rows.Count > 0)
                {
                    // The UDF_APIDate_205 mapping is required because the stored value of that
                    // field is where the next window starts; without it the method logs the
                    // missing mapping and returns.
                    if (dtAPIDetailFieldMapping.Select("GridFieldName = 'UDF_APIDate_205'").Any())
                    {
                        // Filled further down from the stored ids and only written to the log.
                        Int64 maxApiUniqueId = 0;
                        // dtResponse starts with no columns; the TRADEINDIA branch tests
                        // Columns.Count == 0 to copy the first day's schema into it.
                        dtResponse = new DataTable();

                        DateTime firstDate;

                        Type typDALDatabaseFunctions1 = bllGlobal.GetTypeLoad("VellaNo.Business.Logic.DataAccess.DALDatabaseFunctions", "VellaNo.DataAccess.dll");
                        bllGlobal.connectionCheck(typDALDatabaseFunctions1, ConnectionString, ErrorInfo);
                        helper.WriteLog(" check connection ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                        Type typBLLGlobalFunction = bllGlobal.GetBLLObject("VellaNo.Business.Logic.BLLGlobalFunction", ConnectionString, ref ErrorInfo);
                        try
                        {
                            // Reads the latest UDF_APIDate_205 saved for this API detail, with
                            // ISNULL turning no rows into an empty string; the returned object is
                            // cast straight to DateTime, so a result of any other type throws
                            // InvalidCastException.
                            firstDate = (DateTime)typBLLGlobalFunction.InvokeMember("GetFieldValue", BindingFlags.InvokeMethod, Type.DefaultBinder, "", new object[] {
                                                                                                                           " ISNULL(MAX(UDF_APIDate_205), '') AS UDF_APIDate_205",
                                                                                                                           " SalesInquiryDetailsUDF SIDU INNER JOIN SalesInquiryDetails SID ON SID.SalesInquiryDetailsId = SIDU.SalesInquiryDetailsId ",
                                                                                                                           " SID.GodownMasterAPIDetailId = " + godownMasterAPIDetailId.ToString() + " ORDER BY 1 DESC",false, ErrorInfo });
                            bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                        }
                        catch (Exception ex)
                        {
                            helper.WriteLog(" dtAPIDetailFieldMapping execption " + ex.Message.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            helper.WriteLog(" dtAPIDetailFieldMapping Inner execption " + ex.InnerException.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            helper.WriteLog(" dtAPIDetailFieldMapping stack " + ex.StackTrace.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                            throw;
                        }

                        // With nothing usable stored (MinValue or any year before 2000) the window
                        // starts at the setup row's StartDate instead.
                        if (firstDate == DateTime.MinValue || firstDate.Year < 2000)
                        {
                            helper.WriteLog(" startDate :" + startDate.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            firstDate = startDate;
                        }
     
                        // fromDate is the window start and tempDate its end; both begin on the
                        // same day. The branch is chosen from the URI upper-cased, so the text
                        // matches in any letter case, and a URI containing neither word fetches
                        // nothing.
                        var fromDate = firstDate;
                        var tempDate = firstDate;

                        if (uri.ToUpper().Contains("INDIAMART"))
                        {
                            helper.WriteLog(" uri : " + uri.ToUpper(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            // A start in year 2000 or earlier skips this block, leaving start and
                            // end on the same day.
                            if (fromDate == DateTime.MinValue || fromDate.Year > 2000)
                            {
                                // A start after today is pulled back to today so the request never
                                // asks for future days.
                                if (fromDate > DateTime.Now.Date)
                                {
                                    helper.WriteLog(" firstDate : " + fromDate.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                    fromDate = DateTime.Now.Date;
                                }

                                // Window length in days: IndiaMartDaysAdd when the key exists and
                                // is above 0, otherwise 6; a non-numeric value throws
                                // FormatException, caught by the method-wide catch. Example: with
                                // no key and a start 10 days ago the end is start + 6, four days
                                // ago; with a start 3 days ago, start + 6 lies in the future and
                                // the clamp below pulls it back to today.
                                double IndiaMartLastDate = 0;

                                if (System.Configuration.ConfigurationManager.AppSettings.AllKeys.Contains("IndiaMartDaysAdd"))
                                {
                                    IndiaMartLastDate = Convert.ToDouble(ConfigurationManager.AppSettings["IndiaMartDaysAdd"]);
                                    helper.WriteLog(" Read Config setting IndiaMartDaysAdd : " + IndiaMartLastDate.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                }

                                if (IndiaMartLastDate > 0)
                                {
                                    tempDate = fromDate.AddDays(IndiaMartLastDate);
                                    helper.WriteLog(" IndiaMartLastDate > 0 : " + tempDate.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                }
                                else
                                {
                                    tempDate = fromDate.AddDays(6);
                                    helper.WriteLog(" firstDate.AddDays(6) : " + tempDate.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                }
                                helper.WriteLog(" lastDate : " + tempDate.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                // Clamps the end to today; since only positive day counts are
                                // added, the year test always passes here.
                                if (tempDate != DateTime.MinValue && tempDate.Year >= fromDate.Year)
                                {
                                    if (tempDate > DateTime.Now.Date)
                                        tempDate = DateTime.Now.Date;
                                }
                            }

                            // start_time and end_time are written as day-month-year without zero
                            // padding with 00:00:00 appended, and are added to the stored APIURL
                            // with &.
                            newURI = uri + "&start_time=" + fromDate.Day.ToString() + "-" + fromDate.Month.ToString() + "-" + fromDate.Year.ToString() + "00:00:00";
                            newURI = newURI + "&end_time=" + tempDate.Day.ToString() + "-" + tempDate.Month.ToString() + "-" + tempDate.Year.ToString() + "00:00:00";

                            helper.WriteLog(" newURI : " + newURI, InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                            helper.WriteLog(" IsReadFileIndiaMart : " + IsReadFileIndiaMart, InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            // Once an earlier live call on this instance returned rows, this empty
                            // do-while spins the thread until the Stopwatch reaches
                            // IndiaMartApiCallWaitMinute; with 0 minutes the condition is false at
                            // the first check and there is no wait. The thread stays busy for the
                            // whole wait.
                            if (SendIndiaMartSecondRquest)
                            {
                                Stopwatch stopWatch = new Stopwatch();
                                stopWatch.Start();
                                do
                                {
                                }
                                while (stopWatch.Elapsed < TimeSpan.FromMinutes(IndiaMartApiCallWaitMinute));
                                stopWatch.Stop();
                            }
                           
                            // Live path: GET on the portal business type with the URL, the field
                            // mapping, 205 as an Int16 and the SalesInquiryDetails grid name.
                            if (IsReadFileIndiaMart.ToUpper() == "N")
                            {
                                Type typDALDatabaseFunctionsPortal = bllGlobal.GetTypeLoad("VellaNo.Business.Logic.DataAccess.DALDatabaseFunctions", "VellaNo.DataAccess.dll");
                                bllGlobal.connectionCheck(typDALDatabaseFunctionsPortal, ConnectionString, ErrorInfo);
                                helper.WriteLog(" check connection ", InquiryFor, munimConfigPath, DataBases, IsWriteLog); 

                                helper.WriteLog(" Before call BLLPortalAPI : ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                Type typBLLPortalAPI = bllGlobal.GetBLLObject("VellaNo.Business.Logic.BLLPortalAPI", ConnectionString, ref ErrorInfo);
                                helper.WriteLog(" after call BLLPortalAPI : ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                                helper.WriteLog(" BLLPortalAPI Name : " + typBLLPortalAPI.Name + " BLLPortalAPI Full name : " + typBLLPortalAPI.FullName, InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                try
                                {
                                    dtResponse = (DataTable)typBLLPortalAPI.InvokeMember("GET", BindingFlags.InvokeMethod, Type.DefaultBinder, "", new object[] { newURI, dtAPIDetailFieldMapping, Convert.ToInt16(205), GlobalRepository.GridNames.SalesInquiryDetails, ErrorInfo });
                                    bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                                }
                                catch (Exception ex)
                                {
                                    helper.WriteLog(" dtResponse execption " + ex.Message.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                    helper.WriteLog(" dtResponse Inner execption " + ex.InnerException.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                    helper.WriteLog(" dtResponse stack " + ex.StackTrace.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                    bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                                    throw;
                                }
                                
                                // Only a non-empty live response turns on the wait for later
                                // INDIAMART requests on this instance.
                                if (dtResponse != null && dtResponse.Rows.Count > 0)
                                {
                                    SendIndiaMartSecondRquest = true;
                                }
                                helper.WriteLog("get responce BLLPortalAPI : ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            }
                            else
                            {
                                // File path: the same arguments go to GETXML, and a result here
                                // does not turn on the wait flag.
                                helper.WriteLog(" Before call BLLPortalAPI : ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                                Type typDALDatabaseFunctionsPortal = bllGlobal.GetTypeLoad("VellaNo.Business.Logic.DataAccess.DALDatabaseFunctions", "VellaNo.DataAccess.dll");
                                bllGlobal.connectionCheck(typDALDatabaseFunctionsPortal, ConnectionString, ErrorInfo);
                                helper.WriteLog(" check connection ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);


                                Type typBLLPortalAPI = bllGlobal.GetBLLObject("VellaNo.Business.Logic.BLLPortalAPI", ConnectionString, ref ErrorInfo);
                                helper.WriteLog(" after call BLLPortalAPI : ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                                helper.WriteLog(" BLLPortalAPI Name : " + typBLLPortalAPI.Name + " BLLPortalAPI Full name : " + typBLLPortalAPI.FullName, InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                try
                                {
                                    dtResponse = (DataTable)typBLLPortalAPI.InvokeMember("GETXML", BindingFlags.InvokeMethod, Type.DefaultBinder, "", new object[] { newURI, dtAPIDetailFieldMapping, Convert.ToInt16(205), GlobalRepository.GridNames.SalesInquiryDetails, ErrorInfo });
                                    bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                                }
                                catch (Exception ex)
                                {
                                    helper.WriteLog(" dtResponse execption " + ex.Message.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                    helper.WriteLog(" dtResponse Inner execption " + ex.InnerException.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                    helper.WriteLog(" dtResponse stack 321 " + ex.StackTrace.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                    bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                                    throw;
                                }
                                
                                helper.WriteLog("get responce BLLPortalAPI : ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            }
                            // Moves the start to the day after the window end once the request is
                            // made.
                            fromDate = tempDate.AddDays(1);
                        }
                        else if (uri.ToUpper().Contains("TRADEINDIA"))
                        {
                            helper.WriteLog(" uri : " + uri.ToUpper(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            // TradeIndia URIs are fetched one day per request; TreadIndiaDaysAdd
                            // sets the most days to request when the key exists and is above 0,
                            // otherwise 7. Convert.ToInt32 throws on a non-numeric value.
                            int treadIndiaLastDate = 0;
                            if (System.Configuration.ConfigurationManager.AppSettings.AllKeys.Contains("TreadIndiaDaysAdd"))
                            {
                                treadIndiaLastDate = Convert.ToInt32(ConfigurationManager.AppSettings["TreadIndiaDaysAdd"]);
                                helper.WriteLog(" Read Config setting IndiaMartDaysAdd : " + treadIndiaLastDate.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            }

                            int lastDatecount = 0;
                            if(treadIndiaLastDate > 0)
                            {
                                lastDatecount = treadIndiaLastDate;
                            }
                            else
                            {
                                lastDatecount = 7;
                            }
                            string responsetext = string.Empty;
                            // Each pass asks for a single day and then moves one day on, stopping
                            // early at today. Example: a start 3 days ago with no key makes four
                            // requests, for 3, 2 and 1 days ago and for today, then breaks at
                            // today although 7 were allowed.
                            for (int i = 0; i < lastDatecount; i++)
                            {
                                // The URL is rebuilt from the stored URI on each pass, so only one
                                // pair of date parameters is present.
                                newURI = uri;
                                if (fromDate == DateTime.MinValue || fromDate.Year > 2000)
                                {
                                    // A start in the future is pulled back to today, which also
                                    // makes the loop end after this pass.
                                    if (fromDate > DateTime.Now.Date)
                                    {
                                        fromDate = DateTime.Now.Date;
                                    }
                                }
                                // from_date and to_date carry the same day, written year-month-day
                                // without zero padding.
                                newURI = newURI + "&from_date=" + fromDate.Year.ToString() + "-" + fromDate.Month.ToString() + "-" + fromDate.Day.ToString();
                                newURI = newURI + "&to_date=" + fromDate.Year.ToString() + "-" + fromDate.Month.ToString() + "-" + fromDate.Day.ToString();

                                helper.WriteLog(" newURI :" + newURI, InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                helper.WriteLog(" IsReadFileTradeIndia :" + IsReadFileTradeIndia, InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                                // After any earlier live call with rows, each day request waits
                                // TreadIndiaApiCallWaitMinute minutes on this spin loop, including
                                // later days of this same loop.
                                if (SendTradeIndiaSecondRquest)
                                {
                                    Stopwatch stopWatch = new Stopwatch();
                                    stopWatch.Start();
                                    do
                                    {
                                    }
                                    while (stopWatch.Elapsed < TimeSpan.FromMinutes(TreadIndiaApiCallWaitMinute));
                                    stopWatch.Stop();
                                }

                                // Live path: GETTradeIndia with the same arguments as the other
                                // portal calls.
                                if (IsReadFileTradeIndia.ToUpper() == "N")
                                {
                                    helper.WriteLog(" BLLPortalAPI Trade India:", InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                    Type typDALDatabaseFunctionsPortal = bllGlobal.GetTypeLoad("VellaNo.Business.Logic.DataAccess.DALDatabaseFunctions", "VellaNo.DataAccess.dll");
                                    bllGlobal.connectionCheck(typDALDatabaseFunctionsPortal, ConnectionString, ErrorInfo);
                                    helper.WriteLog(" check connection ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                                    Type typBLLPortalAPI = bllGlobal.GetBLLObject("VellaNo.Business.Logic.BLLPortalAPI", ConnectionString, ref ErrorInfo);

                                    helper.WriteLog(" before Invoke Method Trade India:", InquiryFor, munimConfigPath, DataBases, IsWriteLog); DataTable dtTradeIndia = new DataTable();
                                    try
                                    {
                                        dtTradeIndia = (DataTable)typBLLPortalAPI.InvokeMember("GETTradeIndia", BindingFlags.InvokeMethod, Type.DefaultBinder, "", new object[] { newURI, dtAPIDetailFieldMapping, Convert.ToInt16(205), GlobalRepository.GridNames.SalesInquiryDetails, ErrorInfo });
                                        bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                                    }
                                    catch (Exception ex)
                                    {
                                        helper.WriteLog(" dtTradeIndia execption " + ex.Message.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                        helper.WriteLog(" dtTradeIndia Inner execption " + ex.InnerException.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                        helper.WriteLog(" dtTradeIndia stack  " + ex.StackTrace.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                        bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                                        throw;
                                    }

                                    if (dtTradeIndia != null && dtTradeIndia.Rows.Count > 0)
                                    {
                                        helper.WriteLog(" dtTradeIndia Trade India:" + dtTradeIndia.Rows.Count, InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                    }

                                    // On the first day dtResponse has no columns, so it takes the
                                    // first result's schema; later days copy values by column name
                                    // into that schema, so a column that only appears on a later
                                    // day throws ArgumentException and the method-wide catch drops
                                    // this API detail.
                                    if (dtResponse != null && dtResponse.Columns.Count == 0)
                                    {
                                        dtResponse = dtTradeIndia.Clone();
                                    }

                                    // Rows from every requested day accumulate in dtResponse.
                                    if (dtTradeIndia.Rows.Count > 0)
                                    {
                                        foreach (DataRow dr in dtTradeIndia.Rows)
                                        {
                                            helper.WriteLog(" Inside dtTradeIndia Foreach :" + dr?.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                            DataRow dr1 = dtResponse.NewRow();
                                            helper.WriteLog("  dr.ItemArray :" + dr.ItemArray?.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog); 
                                            foreach (System.Data.DataColumn c in dtTradeIndia.Columns)
                                            {
                                                dr1[c.ColumnName] = dr[c.ColumnName];
                                            }
                                            dtResponse.Rows.Add(dr1);
                                        }
                                        helper.WriteLog(" Inside dtTradeIndia :" + dtResponse.Rows.Count, InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                    }

                                    helper.WriteLog(" dtResponse Trade India : " + dtResponse.Rows.Count, InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                    // The wait flag turns on once the accumulated response has any
                                    // rows, whether they came from this day or an earlier one.
                                    if (dtResponse != null && dtResponse.Rows.Count > 0)
                                    {
                                        SendTradeIndiaSecondRquest = true;
                                    }
                                }
                                else
                                {
                                    // File path: the GETXML result is copied by position through
                                    // ItemArray, so its columns must line up with dtResponse; the
                                    // loop then breaks whether or not rows came back, so this path
                                    // makes one request at most.
                                    Type typDALDatabaseFunctionsPortal = bllGlobal.GetTypeLoad("VellaNo.Business.Logic.DataAccess.DALDatabaseFunctions", "VellaNo.DataAccess.dll");
                                    bllGlobal.connectionCheck(typDALDatabaseFunctionsPortal, ConnectionString, ErrorInfo);
                                    helper.WriteLog(" check connection ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                                    Type typBLLPortalAPI = bllGlobal.GetBLLObject("VellaNo.Business.Logic.BLLPortalAPI", ConnectionString, ref ErrorInfo);
                                    DataTable dtTradeIndia = new DataTable();
                                    try
                                    {
                                        dtTradeIndia = (DataTable)typBLLPortalAPI.InvokeMember("GETXML", BindingFlags.InvokeMethod, Type.DefaultBinder, "", new object[] { newURI, dtAPIDetailFieldMapping, Convert.ToInt16(205), GlobalRepository.GridNames.SalesInquiryDetails, ErrorInfo });
                                        bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                                    }
                                    catch (Exception ex)
                                    {
                                        helper.WriteLog(" dtTradeIndia execption " + ex.Message.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                        helper.WriteLog(" dtTradeIndia Inner execption " + ex.InnerException.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                        helper.WriteLog(" dtTradeIndia stack 448  " + ex.StackTrace.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                        bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                                        throw;
                                    }
                                    

                                    if (dtResponse != null && dtResponse.Columns.Count == 0)
                                    {
                                        dtResponse = dtTradeIndia.Clone();
                                    }

                                    if (dtTradeIndia.Rows.Count > 0)
                                    {
                                        foreach (DataRow dr in dtTradeIndia.Rows)
                                        {
                                            DataRow dr1 = dtResponse.NewRow();
                                            dr1.ItemArray = dr.ItemArray;
                                            dtResponse.Rows.Add(dr1);
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                
                                // A first row with isAnyValidation true stops the day loop;
                                // Convert.ToBoolean throws if that cell is DBNull.
                                if (dtResponse != null && dtResponse.Rows.Count > 0)
                                {
                                    if (dtResponse.Columns.Contains("isAnyValidation") && Convert.ToBoolean(dtResponse.Rows[0]["isAnyValidation"]))
                                    {
                                        helper.WriteLog(" isAnyValidation : " + dtResponse.Rows[0]["isAnyValidation"]?.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                        break;
                                    }
                                }

                                // Stops once today's request is made; otherwise the next pass asks
                                // for the following day.
                                if (fromDate == DateTime.Now.Date)
                                {
                                    break;
                                }
                                else
                                {
                                    fromDate = fromDate.AddDays(1);
                                }
                            }
                            if (responsetext != null && responsetext != string.Empty)
                            {
                                helper.WriteLog(" Response From API : " + responsetext, InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            }
                        }

                        // isAnyValidation is taken from the first response row only; the other
                        // rows are not checked.
                        if (dtResponse != null && dtResponse.Rows.Count > 0)
                        {
                            if (dtResponse.Columns.Contains("isAnyValidation"))
                            {
                                helper.WriteLog(" isAnyValidation : " + isAnyValidation.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                isAnyValidation = Convert.ToBoolean(dtResponse.Rows[0]["isAnyValidation"]);
                            }
                        }
                        // Filled below with the grid schema (FieldName, FieldType, Precision,
                        // Mandatory) and used both for validation and for the length cut when
                        // building rows.
                        DataTable dtGridSchemaDetailsAll = new DataTable();
                        if (dtResponse != null && dtResponse.Rows.Count > 0 && dtResponse.Columns.Contains("isAnyValidation") && !Convert.ToBoolean(dtResponse.Rows[0]["isAnyValidation"]))
                        {
                            if ((fromDate < DateTime.Now.Date && uri.ToUpper().Contains("TRADEINDIA")) || (tempDate < DateTime.Now.Date && uri.ToUpper().Contains("INDIAMART")))
                            {
                                DateTime tempDate2 = fromDate.AddDays(6);
                                helper.WriteLog(" tempDate : " + tempDate2.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                if (tempDate2 == DateTime.MinValue || tempDate2.Year > 2000)
                                {
                                    if (tempDate2 > DateTime.Now.Date)
                                    {
                                        tempDate2 = DateTime.Now.Date;
                                        helper.WriteLog(" tempDate is greater than todays date  : " + tempDate2.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                    }
                                }
                            }
                        }
                        
                        // Validation runs only when rows came back; any missing mandatory API key
                        // or unknown grid field ends the method without saving anything.
                        if (dtResponse != null && dtResponse.Rows.Count > 0)
                        {
                            string missingUDFColumn = string.Empty, missingAPIColumn = string.Empty; Int16 APIDetailCaptionsetId = 205;
                            Type typDALDatabaseFunctions2 = bllGlobal.GetTypeLoad("VellaNo.Business.Logic.DataAccess.DALDatabaseFunctions", "VellaNo.DataAccess.dll");
                            bllGlobal.connectionCheck(typDALDatabaseFunctions2, ConnectionString, ErrorInfo);
                            helper.WriteLog(" check connection ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                            Type typBLLGlobalFunction1 = bllGlobal.GetBLLObject("VellaNo.Business.Logic.BLLGlobalFunction", ConnectionString, ref ErrorInfo);
                            try
                            {
                                // Loads the full grid schema for caption-set 205 with 0 as the
                                // second argument.
                                dtGridSchemaDetailsAll = (DataTable)typBLLGlobalFunction1.InvokeMember("GetGridSchemaDetailsAll", BindingFlags.InvokeMethod, Type.DefaultBinder, "", new object[] { APIDetailCaptionsetId, Convert.ToInt16(0), ErrorInfo });
                            bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                        }
                            catch (Exception ex)
                            {
                                helper.WriteLog(" dtGridSchemaDetails execption " + ex.Message.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                helper.WriteLog(" dtGridSchemaDetails Inner execption " + ex.InnerException.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                helper.WriteLog(" dtGridSchemaDetails stack " + ex.StackTrace.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                                throw;
                            }

                            helper.WriteLog("Time :" + DateTime.Now.ToString() + " dtGridSchemaDetails :"+ dtGridSchemaDetailsAll.Rows.Count, InquiryFor, munimConfigPath, DataBases, IsWriteLog); 
                            if (dtGridSchemaDetailsAll != null && dtGridSchemaDetailsAll.Rows.Count > 0 && dtGridSchemaDetailsAll.Columns.Contains("TableName"))
                            {
                                // Narrows the schema to the SalesInquiryDetails rows;
                                // CopyToDataTable throws InvalidOperationException when no row
                                // matches, and the method-wide catch logs it.
                                dtGridSchemaDetailsAll = dtGridSchemaDetailsAll.AsEnumerable().Where(o => o.Field<string>("TableName") == GlobalRepository.GridNames.SalesInquiryDetails.ToString()).CopyToDataTable<DataRow>();
                            }

                            // For each mapping row, a response without the API key is an error
                            // only when the grid field has Mandatory = 1; otherwise an empty
                            // column with that key is added so later reads return DBNull instead
                            // of throwing. Field<int> needs Mandatory stored as an int.
                            for (int i = 0; i < dtAPIDetailFieldMapping.Rows.Count; i++)
                            {
                                if (!dtResponse.Columns.Contains(dtAPIDetailFieldMapping.Rows[i]["APIDetailFieldName"].ToString()))
                                {
                                    if (dtGridSchemaDetailsAll.AsEnumerable().Where(o => o.Field<string>("FieldName") == dtAPIDetailFieldMapping.Rows[i]["GridFieldName"].ToString() && o.Field<int>("Mandatory") == 1).Any())
                                    {
                                        missingAPIColumn += (missingAPIColumn == string.Empty) ? dtAPIDetailFieldMapping.Rows[i]["APIDetailFieldName"].ToString() : " ," + dtAPIDetailFieldMapping.Rows[i]["APIDetailFieldName"].ToString();
                                        helper.WriteLog("Time :" + DateTime.Now.ToString() + " Response missingAPIColumn :" + missingAPIColumn, InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                    }
                                    else
                                    {
                                        dtResponse.Columns.Add(dtAPIDetailFieldMapping.Rows[i]["APIDetailFieldName"].ToString());
                                    }
                                }

                                // A mapped grid field that the schema does not list is always an
                                // error, whether or not the API returned its key.
                                if (dtGridSchemaDetailsAll != null && dtGridSchemaDetailsAll.Rows.Count > 0)
                                {
                                    if (!dtGridSchemaDetailsAll.AsEnumerable().Where(o => o.Field<string>("FieldName") == dtAPIDetailFieldMapping.Rows[i]["GridFieldName"].ToString()).Any())
                                    {
                                        missingUDFColumn += (missingUDFColumn == string.Empty) ? dtAPIDetailFieldMapping.Rows[i]["GridFieldName"].ToString() : " ," + dtAPIDetailFieldMapping.Rows[i]["GridFieldName"].ToString();
                                        helper.WriteLog("Time :" + DateTime.Now.ToString() + " GridSchema Details missingGridColumn :" + missingUDFColumn, InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                    }
                                }
                            }

                            // Missing grid fields are listed first, then missing API keys, each
                            // name joined by " ,". Example: keys a and b missing give "a ,b Key's
                            // Are Missing In API Response. ".
                            string error = string.Empty;

                            if (!String.IsNullOrEmpty(missingUDFColumn))
                            {
                                error = missingUDFColumn + " Column's Are Missing In SalesInquiryDetails Grid. " + System.Environment.NewLine;
                                helper.WriteLog("Time :" + DateTime.Now.ToString() + " missingGridColumn Not null :" + error, InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            }

                            if (!String.IsNullOrEmpty(missingAPIColumn))
                            {
                                error += missingAPIColumn + " Key's Are Missing In API Response. ";
                                helper.WriteLog("Time :" + DateTime.Now.ToString() + " missingAPIColumn Not null :" + error, InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            }
                            // Any validation error stops here: nothing is saved and the error text
                            // goes only to the log.
                            if (!String.IsNullOrEmpty(error))
                            {
                                isAnyValidation = true;
                                helper.WriteLog("Time :" + DateTime.Now.ToString() + " missingAPIColumn Not null :" + error, InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                return;
                            }
                        }

                        // Saving path: collect the ids already stored, drop duplicates, build the
                        // detail table and call the insert.
                        if (dtResponse != null && dtResponse.Rows.Count > 0)
                        {
                            Type typDALDatabaseFunctions3 = bllGlobal.GetTypeLoad("VellaNo.Business.Logic.DataAccess.DALDatabaseFunctions", "VellaNo.DataAccess.dll");
                            bllGlobal.connectionCheck(typDALDatabaseFunctions3, ConnectionString, ErrorInfo);
                            helper.WriteLog(" check connection ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                            helper.WriteLog("Time :" + DateTime.Now.ToString() + " Got Data from the API. Count :" + dtResponse.Rows.Count.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                            Type typBLLGlobalFunction2 = bllGlobal.GetBLLObject("VellaNo.Business.Logic.BLLGlobalFunction", ConnectionString, ref ErrorInfo);
                            try
                            {
                                // Reads the highest APIUniqueId for this API detail on the latest
                                // UDF_APIDate_205 in the UDF table; the value is written to the
                                // log.
                                maxApiUniqueId = Convert.ToInt64(typBLLGlobalFunction2.InvokeMember("GetFieldValue", BindingFlags.InvokeMethod, Type.DefaultBinder, "", new object[] { " ISNULL(MAX(APIUniqueId), 0) AS APIUniqueId ",
                                                                                                                               " SalesInquiryDetails SID INNER JOIN SalesInquiryDetailsUDF SIDU ON SID.SalesInquiryDetailsId = SIDU.SalesInquiryDetailsId ",
                                                                                                                               " GodownMasterAPIDetailId = " + godownMasterAPIDetailId.ToString() + " AND SIDU.UDF_APIDate_205 = (SELECT MAX(UDF_APIDate_205) FROM SalesInquiryDetailsUDF)",false, ErrorInfo }));
                                bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                            }
                            catch (Exception ex)
                            {
                                helper.WriteLog(" maxApiUniqueId1 execption " + ex.Message.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                helper.WriteLog(" maxApiUniqueId1 Inner execption " + ex.InnerException.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                helper.WriteLog(" maxApiUniqueId1 stack " + ex.StackTrace.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                                throw;
                            }

                            helper.WriteLog("Time :" + DateTime.Now.ToString() + " maxApiUniqueId :" + maxApiUniqueId.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                            Type typDALDatabaseFunctions4 = bllGlobal.GetTypeLoad("VellaNo.Business.Logic.DataAccess.DALDatabaseFunctions", "VellaNo.DataAccess.dll");
                            bllGlobal.connectionCheck(typDALDatabaseFunctions4, ConnectionString, ErrorInfo);
                            helper.WriteLog(" check connection ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                            Type typBLLGlobalFunction3 = bllGlobal.GetBLLObject("VellaNo.Business.Logic.BLLGlobalFunction", ConnectionString, ref ErrorInfo);
                            string insertedAPIUniqueIdList = "";
                            try
                            {
                                // Builds a comma-separated list of APIUniqueIds already stored for
                                // this API detail on firstDate, using STUFF with FOR XML PATH to
                                // join distinct ids and ISNULL to give 0 when none exist; stored
                                // ids 101 and 105 give "101,105". Only ids saved on the start date
                                // are listed, so the duplicate filter below covers that day.
                                insertedAPIUniqueIdList = (string)typBLLGlobalFunction3.InvokeMember("ExecuteQuery", BindingFlags.InvokeMethod, Type.DefaultBinder, "", new object[] { "SELECT DISTINCT ISNULL(STUFF(( SELECT DISTINCT ',' + CONVERT(VARCHAR(18), SID.APIUniqueId) FROM SalesInquiryDetails SID INNER JOIN SalesInquiryDetailsUDF SIDU ON SIDU.SalesInquiryDetailsId = SID.SalesInquiryDetailsId WHERE SID.GodownMasterAPIDetailId = " + godownMasterAPIDetailId.ToString() + " AND SIDU.UDF_APIDate_205  = '" + firstDate.ToString("yyyy-MM-dd") + "' FOR XML PATH(''),Type).value('.', 'Nvarchar(MAX)'),1,1,''), 0) AS APIUniqueId FROM SalesInquiryDetails",GlobalRepository.Execute.Query ,ErrorInfo });
                                bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                                helper.WriteLog("Time :" + DateTime.Now.ToString() + " insertedAPIUniqueIdList :" + insertedAPIUniqueIdList, InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            }
                            catch (Exception ex)
                            {
                                helper.WriteLog(" insertedAPIUniqueIdList execption " + ex.Message.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                helper.WriteLog(" insertedAPIUniqueIdList Inner execption " + ex.InnerException.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                helper.WriteLog(" insertedAPIUniqueIdList stack " + ex.StackTrace.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                                throw;
                            }
                            
                            // Dates are rewritten as yyyy-MM-dd text so the sort below orders rows
                            // by day, then rows whose UNIQUE_QUERY_ID is in the stored list are
                            // dropped. Example: list "101,105" keeps ids 102 and 110 and removes
                            // 105; list "0" keeps every row with a non-zero id. When every row is
                            // a duplicate the table is emptied instead, since CopyToDataTable
                            // throws on no rows.
                            if (uri.ToUpper().Contains("INDIAMART") && dtResponse.Columns.Contains("UNIQUE_QUERY_ID") && dtResponse.Columns.Contains("QUERY_TIME"))
                            {
                                foreach (DataRow dr in dtResponse.Rows)
                                {
                                    dr["QUERY_TIME"] = Convert.ToDateTime(dr["QUERY_TIME"]).ToString("yyyy-MM-dd");
                                }

                                if (dtResponse.Select("UNIQUE_QUERY_ID NOT IN (" + insertedAPIUniqueIdList + ")").Any())
                                {
                                    dtResponse = dtResponse.Select("UNIQUE_QUERY_ID NOT IN (" + insertedAPIUniqueIdList + ")" , " QUERY_TIME ASC").CopyToDataTable();
                                }
                                else
                                {
                                    dtResponse.Rows.Clear();
                                }
                            }
                            else if (uri.ToUpper().Contains("TRADEINDIA") && dtResponse.Columns.Contains("generated") && dtResponse.Columns.Contains("generated_date"))
                            {
                                // Same filtering for TRADEINDIA responses, with generated as the
                                // id and generated_date as the date.
                                foreach (DataRow dr in dtResponse.Rows)
                                {
                                    dr["generated_date"] = Convert.ToDateTime(dr["generated_date"]).ToString("yyyy-MM-dd");
                                }

                                if (dtResponse.Select("generated NOT IN (" + insertedAPIUniqueIdList + ")").Any())
                                {
                                    dtResponse = dtResponse.Select("generated NOT IN (" + insertedAPIUniqueIdList + ")", " generated_date ASC").CopyToDataTable();
                                    helper.WriteLog(" generated NOT IN (  insertedAPIUniqueIdList  ) " + dtResponse.Rows.Count, InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                }
                                else
                                {
                                    dtResponse.Rows.Clear();
                                    helper.WriteLog(" Clear Response data ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                }
                            }
                            // A response lacking both id/date column pairs reaches this point
                            // unfiltered. The UDF schema is loaded next; its third table defines
                            // the columns of the detail table.
                            Type typDALDatabaseFunctions5 = bllGlobal.GetTypeLoad("VellaNo.Business.Logic.DataAccess.DALDatabaseFunctions", "VellaNo.DataAccess.dll");
                            bllGlobal.connectionCheck(typDALDatabaseFunctions5, ConnectionString, ErrorInfo);
                            helper.WriteLog(" check connection ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                            Type typBLLGlobalFunction4 = bllGlobal.GetBLLObject("VellaNo.Business.Logic.BLLGlobalFunction", ConnectionString, ref ErrorInfo);
                            DataSet dsGridUDF  = new DataSet();
                            try
                            {
                                dsGridUDF = (DataSet)typBLLGlobalFunction4.InvokeMember("GetGridSchemaDetails", BindingFlags.InvokeMethod, Type.DefaultBinder, "", new object[] { Convert.ToInt16(205), "SalesInquiryDetails", true, ErrorInfo });
                                bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                            }
                            catch (Exception ex)
                            {
                                helper.WriteLog(" dsGridUDF execption " + ex.Message.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                helper.WriteLog(" dsGridUDF Inner execption " + ex.InnerException.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                helper.WriteLog(" dsGridUDF stack " + ex.StackTrace.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                                throw;
                            }

                            // Indexing Tables[2] throws if the returned DataSet has fewer than
                            // three tables.
                            DataTable dtSalesInquiryDetailUDF = dsGridUDF.Tables[2];

                            if (dtSalesInquiryDetailUDF != null && dtSalesInquiryDetailUDF.Rows.Count > 0)
                            {
                                // Maps SQL type names to .NET types: varchar and nvarchar to
                                // String, smallint and tinyint to Int16, int to Int32, decimal and
                                // numeric to Decimal, datetime to DateTime, bit to Boolean. Any
                                // other name keeps the DataColumn default of String, and a
                                // repeated FieldName throws DuplicateNameException.
                                foreach (DataRow dr in dtSalesInquiryDetailUDF.Rows)
                                {
                                    DataColumn dc = new DataColumn();
                                    if (Convert.ToString(dr["FieldType"]) == "varchar" || Convert.ToString(dr["FieldType"]) == "nvarchar")
                                    {
                                        dc.DataType = typeof(String);
                                    }
                                    else if (Convert.ToString(dr["FieldType"]) == "smallint" || Convert.ToString(dr["FieldType"]) == "tinyint")
                                    {
                                        dc.DataType = typeof(Int16);
                                    }
                                    else if (Convert.ToString(dr["FieldType"]) == "int")
                                    {
                                        dc.DataType = typeof(Int32);
                                    }
                                    else if (Convert.ToString(dr["FieldType"]) == "decimal" || Convert.ToString(dr["FieldType"]) == "numeric")
                                    {
                                        dc.DataType = typeof(Decimal);
                                    }
                                    else if (Convert.ToString(dr["FieldType"]) == "datetime")
                                    {
                                        dc.DataType = typeof(DateTime);
                                    }
                                    else if (Convert.ToString(dr["FieldType"]) == "bit")
                                    {
                                        dc.DataType = typeof(Boolean);
                                    }

                                    dc.ColumnName = Convert.ToString(dr["FieldName"]);
                                    dtGridSchemaDetails.Columns.Add(dc);
                                }
                            }
                            dtGridSchemaDetails.AcceptChanges();



                            // Duplicate filtering may have emptied dtResponse, in which case
                            // nothing is inserted and the no-new-data message is logged.
                            if (dtResponse != null && dtResponse.Rows.Count > 0)
                            {
                                helper.WriteLog("Time :" + DateTime.Now.ToString() + " New Data from the API. Count :" + dtResponse.Rows.Count.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog); 
                                // Builds one detail row per response row by walking the field
                                // mapping: each API key's value goes into its grid column, then
                                // fixed defaults are filled in.
                                for (int i = 0; i < dtResponse.Rows.Count; i++)
                                {
                                    DataRow dr = dtGridSchemaDetails.NewRow();
                                    for (int j = 0; j < dtAPIDetailFieldMapping.Rows.Count; j++)
                                    {
                                        //This condition is specific issue in Quantity and Quantity Required field mapped with order qnatity from api respnse. when value is 0 an its exception like --> Input string was not in a correct format --. 
                                        if (dtAPIDetailFieldMapping.Rows[j]["GridFieldName"].ToString().ToLower() != "quantity" && dtAPIDetailFieldMapping.Rows[j]["GridFieldName"].ToString().ToLower() != "quantity required")
                                        {
                                        helper.WriteLog("Time :" + DateTime.Now.ToString() + " if condition FieldName :" + dtAPIDetailFieldMapping.Rows[j]["GridFieldName"].ToString() + "  Field Value : " + dtResponse.Rows[i][dtAPIDetailFieldMapping.Rows[j]["APIDetailFieldName"].ToString()]?.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog); 
                                            // For a varchar or nvarchar grid field whose value is
                                            // at least Precision characters long, the value is cut
                                            // to Precision by TrimLength; Precision 50 and a
                                            // 60-character value store the first 50. Other values
                                            // are assigned as they are and converted to the column
                                            // type by the DataRow, so text that cannot convert
                                            // throws and the method-wide catch drops the whole
                                            // batch.
                                            if (dtGridSchemaDetailsAll.AsEnumerable().Where(o => o.Field<string>("FieldName") == dtAPIDetailFieldMapping.Rows[j]["GridFieldName"].ToString() &&
                                                         (o.Field<string>("FieldType") == "varchar" || o.Field<string>("FieldType") == "nvarchar") && dtResponse.Rows[i][dtAPIDetailFieldMapping.Rows[j]["APIDetailFieldName"].ToString()].ToString().Length >= Convert.ToInt64(o.Field<object>("Precision"))).Any())
                                            {
                                                // Looks up the same Precision again to get the cut
                                                // length; Convert.ToInt16 needs it to fit in Int16.
                                                Int64 len = dtGridSchemaDetailsAll.AsEnumerable().Where(o => o.Field<string>("FieldName") == dtAPIDetailFieldMapping.Rows[j]["GridFieldName"].ToString() &&
                                                         (o.Field<string>("FieldType") == "varchar" || o.Field<string>("FieldType") == "nvarchar") && dtResponse.Rows[i][dtAPIDetailFieldMapping.Rows[j]["APIDetailFieldName"].ToString()].ToString().Length >= Convert.ToInt64(o.Field<object>("Precision")))
                                                         .Select(s => Convert.ToInt64(s.Field<object>("Precision"))).FirstOrDefault();

                                                helper.WriteLog("Time :" + DateTime.Now.ToString() + " len :" + len, InquiryFor, munimConfigPath, DataBases, IsWriteLog);                                                 
                                                dr[dtAPIDetailFieldMapping.Rows[j]["GridFieldName"].ToString()] = TrimLength(dtResponse.Rows[i][dtAPIDetailFieldMapping.Rows[j]["APIDetailFieldName"].ToString()].ToString(), Convert.ToInt16(len));
                                                helper.WriteLog("Time :" + DateTime.Now.ToString() + " Set field value in dr :" + dr[dtAPIDetailFieldMapping.Rows[j]["GridFieldName"].ToString()]?.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog); 
                                            }
                                            else
                                            {
                                                 dr[dtAPIDetailFieldMapping.Rows[j]["GridFieldName"].ToString()] = dtResponse.Rows[i][dtAPIDetailFieldMapping.Rows[j]["APIDetailFieldName"].ToString()];
                                            }
                                        }
                                        else
                                        {
                                            // Both the Quantity and the Quantity Required mapping
                                            // write into the Quantity column, and each only fills
                                            // it while it is still blank or 0, so the first
                                            // mapping row with a non-zero number wins. A value
                                            // that does not parse as decimal becomes 0.001.
                                            // Example: "abc" gives 0.001, "5" gives 5, and "0"
                                            // gives 0, which the other mapping may then replace.
                                            if (dtAPIDetailFieldMapping.Rows[j]["GridFieldName"].ToString().ToLower() == "quantity")
                                            {
                                                if (dr["Quantity"].ToString() == null || dr["Quantity"].ToString() == string.Empty || dr["Quantity"] == DBNull.Value || Convert.ToDecimal(dr["Quantity"]) == 0)
                                                {
                                                    decimal Qty;
                                                    bool isnumeric = false;
                                                    isnumeric = decimal.TryParse(dtResponse.Rows[i][dtAPIDetailFieldMapping.Rows[j]["APIDetailFieldName"].ToString()].ToString(), out Qty);
                                                    helper.WriteLog("Time :" + DateTime.Now.ToString() + " IsNumeric Quantity : " + isnumeric.ToString() + "  out Qty : " + Qty.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                                    if (isnumeric)
                                                    {
                                                        helper.WriteLog("Time :" + DateTime.Now.ToString() + " else if FieldName Quantity : " + dtResponse.Rows[i][dtAPIDetailFieldMapping.Rows[j]["APIDetailFieldName"].ToString()]?.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog); 
                                                        dr["Quantity"] = dtResponse.Rows[i][dtAPIDetailFieldMapping.Rows[j]["APIDetailFieldName"].ToString()];
                                                    }
                                                    else
                                                    {
                                                        helper.WriteLog("Time :" + DateTime.Now.ToString() + " else Quantity : " + 0.001.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog); 
                                                        dr["Quantity"] = 0.001;
                                                    }
                                                }
                                            }
                                            if (dtAPIDetailFieldMapping.Rows[j]["GridFieldName"].ToString().ToLower() == "quantity required")
                                            {
                                                if (dr["Quantity"].ToString() == null || dr["Quantity"].ToString() == string.Empty || dr["Quantity"] == DBNull.Value || Convert.ToDecimal(dr["Quantity"]) == 0)
                                                {
                                                    decimal Qty;
                                                    bool isnumeric = false;
                                                    isnumeric = decimal.TryParse(dtResponse.Rows[i][dtAPIDetailFieldMapping.Rows[j]["APIDetailFieldName"].ToString()].ToString(), out Qty);
                                                    helper.WriteLog("Time :" + DateTime.Now.ToString() + " IsNumeric Quantity : " + isnumeric.ToString() + "  out Qty : " + Qty.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                                    if (isnumeric)
                                                    {
                                                        helper.WriteLog("Time :" + DateTime.Now.ToString() + " else if FieldName Quantity : " + dtResponse.Rows[i][dtAPIDetailFieldMapping.Rows[j]["APIDetailFieldName"].ToString()]?.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog); 
                                                        dr["Quantity"] = dtResponse.Rows[i][dtAPIDetailFieldMapping.Rows[j]["APIDetailFieldName"].ToString()];
                                                    }
                                                    else
                                                    {
                                                        helper.WriteLog("Time :" + DateTime.Now.ToString() + " else Quantity : 0.001 : ", InquiryFor, munimConfigPath, DataBases, IsWriteLog); 
                                                        dr["Quantity"] = 0.001;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Fixed values for every row: the Undefine enum names for item
                                    // fields, zero ids, Purity 100 and the inquiry name as
                                    // Remarks. Each of these columns has to exist in the Tables[2]
                                    // schema; a missing one throws ArgumentException.
                                    dr["ItemCode"] = GlobalRepository.UndefineItem.Undefine.ToString();
                                    dr["ItemMasterId"] = 0;
                                    dr["Purity"] = 100;
                                    // SerialNo is counted from the rows already in the table, so
                                    // the first row gets 1 and the second 2.
                                    if (dtGridSchemaDetails.Columns.Contains("SerialNo")) { dr["SerialNo"] = dtGridSchemaDetails.Rows.Count + 1; }

                                    dr["CostGroupCode"] = String.Empty;
                                    dr["CostGroupName"] = String.Empty;
                                    dr["ItemName"] = GlobalRepository.UndefineItem.Undefine.ToString();
                                    dr["AlternateItemName"] = GlobalRepository.UndefineItem.Undefine.ToString();
                                    dr["ProductCode"] = GlobalRepository.UndefineItem.Undefine.ToString();
                                    dr["DesignNo"] = GlobalRepository.UndefineItem.Undefine.ToString();

                                    // UnitQuantity copies whatever Quantity holds at this point,
                                    // including the 0.001 fallback.
                                    dr["UnitQuantity"] = dr["Quantity"];
                                    dr["TransactionMode"] = GlobalRepository.TransactionMode.Undefine.ToString();
                                    dr["Unit"] = String.Empty;
                                    dr["RequiredSampleApprovalQuot"] = 0;
                                    dr["RequiredSampleApprovalDispatch"] = 0;
                                    dr["RequiredSampleWithDispatch"] = 0;
                                    dr["ChangableItem"] = 1;
                                    dr["Remarks"] = InquiryFor;
                                    // With a ConversionFactor mapping, AlternateUnitQuantity is
                                    // Quantity times ConversionFactor with blanks counted as 0, so
                                    // 4 and 2.5 give 10. Without one it equals Quantity and
                                    // ConversionFactor is set to 1.
                                    if (dtAPIDetailFieldMapping.AsEnumerable().Where(o => o.Field<string>("GridFieldName") == "ConversionFactor").Any())
                                    {
                                        dr["AlternateUnitQuantity"] = Convert.ToDecimal(dr["Quantity"].ToString().Trim() == string.Empty ? 0 : dr["Quantity"]) * Convert.ToDecimal(dr["ConversionFactor"].ToString().Trim() == string.Empty ? 0 : dr["ConversionFactor"]);
                                    }
                                    else
                                    {
                                        dr["AlternateUnitQuantity"] = dr["Quantity"];
                                        dr["ConversionFactor"] = 1;
                                    }

                                    dr["SalesInquiryDetailsId"] = 0;
                                    dr["SalesQuotationDetailsId"] = 0;
                                    dr["CostGroupMasterId"] = 0;
                                    dr["StockMaintain"] = 0;
                                    dr["StockMaintainBaseServiceOrCapitalGoods"] = 0;

                                    // APIUniqueId takes UNIQUE_QUERY_ID, else generated, else 0;
                                    // these are the ids the duplicate filter compares against on
                                    // later runs.
                                    if (dtResponse.Columns.Contains("UNIQUE_QUERY_ID"))
                                    {
                                        dr["APIUniqueId"] = dtResponse.Rows[i][dtResponse.Columns["UNIQUE_QUERY_ID"].ToString()];
                                    }
                                    else if (dtResponse.Columns.Contains("generated"))
                                    {
                                        dr["APIUniqueId"] = dtResponse.Rows[i][dtResponse.Columns["generated"].ToString()];
                                    }
                                    else
                                    {
                                        dr["APIUniqueId"] = 0;
                                    }
                                    
                                    dr["GodownMasterAPIDetailId"] = godownMasterAPIDetailId;



                                    dtGridSchemaDetails.Rows.Add(dr);

                                    // After each add, any row whose ItemName is null or empty is
                                    // removed; Select returns an array, so rows can be removed
                                    // while looping over it.
                                    foreach (var d in dtGridSchemaDetails.Select("ISNULL(ItemName,'') = ''"))
                                    {
                                        dtGridSchemaDetails.Rows.Remove(d);
                                    }                                 
                                }

                                Type typDALDatabaseFunctions6 = bllGlobal.GetTypeLoad("VellaNo.Business.Logic.DataAccess.DALDatabaseFunctions", "VellaNo.DataAccess.dll");
                                bllGlobal.connectionCheck(typDALDatabaseFunctions6, ConnectionString, ErrorInfo);
                                helper.WriteLog(" check connection ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);

                                DataTable dt1 = new DataTable();
                                try
                                {
                                    // Sends the setup row as header and all built detail rows in
                                    // one call; the returned table's first row carries DocumentId
                                    // and DocumentNo, which are logged. A failure releases the
                                    // session and goes on to the method-wide catch.
                                    dt1 = (DataTable)bllGlobal.GetBLLObject("VellaNo.Business.Logic.BLLGlobalFunction", ConnectionString, ref ErrorInfo).InvokeMember("ServiceSalesInquiryInsertUpdate", BindingFlags.InvokeMethod, Type.DefaultBinder, "", new object[] { dtHeader, dtGridSchemaDetails, ErrorInfo });
                                    bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                                }
                                catch
                                {
                                    bllGlobal.ReleaseCMRequestSession(ErrorInfo);
                                    throw;
                                }
                                helper.WriteLog("Time :" + DateTime.Now.ToString() + " MbileSuccessRecord" + dt1.Rows.Count, InquiryFor, munimConfigPath, DataBases, IsWriteLog); 
                                if (dt1 != null && dt1.Rows.Count > 0)
                                {
                                    helper.WriteLog("Time :" + DateTime.Now.ToString() + " MbileSuccessRecord " + dt1.Rows[0]["DocumentId"].ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog); 
                                    helper.WriteLog("Time :" + DateTime.Now.ToString() + " MbileSuccessRecord " + dt1.Rows[0]["DocumentNo"].ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                                }
                                helper.WriteLog("Time :" + DateTime.Now.ToString() + " Data Load in Grid Successfully.", InquiryFor, munimConfigPath, DataBases, IsWriteLog); 
                            }
                            else
                            {
                                helper.WriteLog("Time :" + DateTime.Now.ToString() + " New Data Not Found.", InquiryFor, munimConfigPath, DataBases, IsWriteLog); 
                            }
                        }
                        else
                        {
                            // With no rows and no validation flag the no-new-data message is
                            // logged; after a validation stop nothing more is logged here.
                            if (!isAnyValidation)
                            {
                                helper.WriteLog("Time :" + DateTime.Now.ToString() + " New Data Not Found. isAnyValidation ", InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                            }
                        }
                    }
                    else
                    {
                        helper.WriteLog("UDF_APIDate_205 Column Not Mapped With API Key In GodownMasterAPIDetailFieldMapping Table.", InquiryFor, munimConfigPath, DataBases, IsWriteLog);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs and swallows every error, so TrackTradeIndiaMart goes on with its next API
                // detail; ex.ToString() includes the stack trace.
                helper.WriteLog("Time :" + DateTime.Now.ToString() + " Error from Exeception " + ex.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog); 
                helper.WriteLog("Time :" + DateTime.Now.ToString() + " Error from Inner Exeception " + ex.InnerException?.ToString(), InquiryFor, munimConfigPath, DataBases, IsWriteLog);
            }

             
        }
        /// <summary>
        /// Returns text unchanged when it is null, empty or at most size characters long, otherwise
        /// its first size characters; ("abcdef", 4) gives "abcd". A negative size with non-empty
        /// text makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        private string TrimLength(string text, int size)
        {
            if (!string.IsNullOrEmpty(text))
            {
                if (text.Length > size)
                {
                    text = text.Substring(0, size);
                }
            }
            return text;
        }
        
        #endregion
    }
}
