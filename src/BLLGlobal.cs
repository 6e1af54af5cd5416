/*
 * Connects the service to SQL Server and to business and data-access assemblies that are loaded at
 * run time. SetMunimConfigPath works out a configuration folder and stores it in
 * Repository.Parameter.MunimConfigurationPath. GetServerConnectionDetails reads that folder's
 * munimconfig.xml and decrypts its password through Helper. TestConnection, getData and
 * GetDatabaseList each open their own connection from the credentials or connection string they
 * are given. GetBLLObject, connectionCheck and ReleaseCMRequestSession drive a data-access type
 * through reflection, and they share the four-element session array built by GetSessionDetails.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using CMServiceTradeIndiaMart.Repository.Service;
using CmServiceTradeIndiaMart.BLL.Helpers;
using CMServiceTradeIndiaMart.Repository;
using System.Collections;
using System.Xml;
using Microsoft.Win32;
using System.IO;
using System.Configuration;
using System.Threading;
using System.Data.Common;

namespace CmServiceTradeIndiaMart.BLL
{
    public class BLLGlobal
    {
        RP_Global rp_Global = null;
        Helper helper = null;
        CMServiceTradeIndiaMart.Repository.SqlDBConnection context = null;
        /// <summary>
        /// Read once per instance from the WriteLog app setting. If the setting is absent, ToString
        /// throws and the constructor fails. A value of N, in any case, turns logging off.
        /// </summary>
        private string writeLog = System.Configuration.ConfigurationManager.AppSettings["WriteLog"].ToString();
        /// <summary>
        /// Starts true and is only ever set to false, by SetMunimConfigPath or
        /// GetServerConnectionDetails, so once logging is off it stays off for this instance.
        /// </summary>
        bool IsWriteLog = true;
        public BLLGlobal()
        {
            rp_Global = new RP_Global();
            helper = new Helper();
            context = new CMServiceTradeIndiaMart.Repository.SqlDBConnection();
        }

        public bool TestConnection(string serverName, string userName, string password)
        {
            // Every call to this method waits a fixed 500 ms before connecting, so a caller that
            // loops over servers pays this on each attempt.
            Thread.Sleep(500);
            // Connects to the master catalog, so only the server and the login are tested, not any
            // particular database.
            SqlConnection sqlConnection = new SqlConnection("Data Source=" + serverName + ";Initial Catalog=master;User Id=" + userName + ";Pwd=" + password + "");
            try
            {
                sqlConnection.Open();
                return true;
            }
            catch
            {
                // Any failure, from a bad server name to rejected credentials, is reported as
                // false rather than thrown.
                return false;
            }
            finally
            {
                // Only a connection that actually opened is closed; after a failed Open the state
                // is not Open and nothing is closed.
                if (sqlConnection.State == System.Data.ConnectionState.Open)
                {
                    sqlConnection.Close();
                }
            }
        }

        public DataTable getData(string sql, string connectionstr)
        {
            Thread.Sleep(500);
            DataTable dt = new DataTable();
            try
            {
                // SqlDataAdapter.Fill opens and closes the connection itself, so no explicit Open
                // is needed. Errors are rethrown with their original stack.
                SqlDataAdapter da = new SqlDataAdapter(sql, connectionstr);
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                throw;
            }
            return dt;
        }

        public System.Data.DataTable GetDatabaseList(string serverName, string userName, string password, string databaseList, string mediaFlag)
        {
            Thread.Sleep(500);
            System.Data.DataTable dt = new System.Data.DataTable();
            try
            {
                // The connection's catalog and the three-part table name below both use
                // databaseList, so CompanyGroup is read from that database.
                string masterConStr = "Data Source=" + serverName + ";Initial Catalog = " + databaseList + " ;User Id=" + userName + ";Pwd=" + password + "";
                // Wraps the name in brackets and doubles any closing bracket, so a]b becomes
                // [a]]b]; a null name gives [].
                string quotedDatabase = "[" + (databaseList ?? string.Empty).Replace("]", "]]") + "]";
                string sql = "SELECT DatabaseName, ServerName, ServerUserName, ServerPassword, IsInquiry   " +
                      " FROM " + quotedDatabase + ".dbo.CompanyGroup CG WITH (NOLOCK) where IsInquiry=1 ";

                var data = rp_Global.ExecuteQuery(sql, "Reader", masterConStr);
                // An empty table is returned whenever the repository call yields null or anything
                // that is not a DataTable.
                if (data != null && data is System.Data.DataTable)
                {
                    dt = (System.Data.DataTable)data;
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public string SetMunimConfigPath()
        {
            try
            {
                if (writeLog.ToUpper() == "N")
                {
                    IsWriteLog = false;
                }

                string munimConfigPath = "";
                // Every log call in this method passes the fixed fallback folder as the log base,
                // not the path being resolved, so these logs always land under that folder.
                helper.WriteLog("Service start Registry....", "TradeIndiaMart", "E:\\Common Shared\\Munim CFG", "MunimMaster", IsWriteLog);
                try
                {
                    using RegistryKey rk = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                    using RegistryKey munimKey = rk.OpenSubKey("SOFTWARE\\VB and VBA Program Settings\\Munim");
                    foreach (string valueName in munimKey.GetValueNames())
                    {
                        if (valueName.Contains("MunimConfiguration"))
                        {
                            munimConfigPath = munimKey.GetValue(valueName).ToString();
                            helper.WriteLog("Get New Functionality to get local Machine Registry....", "TradeIndiaMart", "E:\\Common Shared\\Munim CFG", "MunimMaster", IsWriteLog);
                            break;
                        }
                    }
                }
                catch
                {
                }
                try
                {
                    // Second source, tried only if the first found nothing: Registry.GetValue on
                    // the same key with no forced view. A missing key returns null, and the
                    // resulting ToString exception is swallowed. A missing value returns the empty
                    // default.
                    if (munimConfigPath == "")
                    {
                        munimConfigPath = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\VB and VBA Program Settings\Munim", "MunimConfiguration", string.Empty).ToString();
                        helper.WriteLog("Get Local Machine Registry....", "TradeIndiaMart", "E:\\Common Shared\\Munim CFG", "MunimMaster", IsWriteLog);
                    }
                }
                catch
                {

                }
                try
                {
                    // Third source is the current user's hive. The null test skips it when the key
                    // is missing, and an absent value again gives an empty string.
                    if (munimConfigPath == "" && Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\VB and VBA Program Settings\Munim", "MunimConfiguration", string.Empty) != null)
                    {
                        munimConfigPath = Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\VB and VBA Program Settings\Munim", "MunimConfiguration", string.Empty).ToString();
                        helper.WriteLog("Get Current User Registry....", "TradeIndiaMart", "E:\\Common Shared\\Munim CFG", "MunimMaster", IsWriteLog);
                    }
                }
                catch
                {

                }
                // Last resort when every registry lookup came back empty: the fixed folder.
                if (munimConfigPath == "")
                {
                    munimConfigPath = @"E:\Common Shared\Munim CFG";
                    helper.WriteLog("Get static Registry....", "TradeIndiaMart", "E:\\Common Shared\\Munim CFG", "MunimMaster", IsWriteLog);
                }
                helper.WriteLog("Service stop Registry....", "TradeIndiaMart", "E:\\Common Shared\\Munim CFG", "MunimMaster", IsWriteLog);

                // GetServerConnectionDetails reads this shared value, so this method must run
                // first for the registry result to be used there.
                CMServiceTradeIndiaMart.Repository.Parameter.MunimConfigurationPath = munimConfigPath;
                helper.WriteLog("Service final Registry....", "TradeIndiaMart", "E:\\Common Shared\\Munim CFG", "MunimMaster", IsWriteLog);

                return munimConfigPath;
            }
            catch (Exception ex)
            {
                // An unexpected failure is logged and then falls through to the fixed folder
                // below, so the shared path is still set.
                helper.WriteLog("Service Exception Registry...." + ex.Message.ToString(), "TradeIndiaMart", "E:\\Common Shared\\Munim CFG", "MunimMaster", IsWriteLog);
            }
            CMServiceTradeIndiaMart.Repository.Parameter.MunimConfigurationPath = @"E:\Common Shared\Munim CFG";
            helper.WriteLog("Get static Registry....", "TradeIndiaMart", "E:\\Common Shared\\Munim CFG", "MunimMaster", IsWriteLog);
            return @"E:\Common Shared\Munim CFG";
        }

        public Hashtable GetServerConnectionDetails()
        {
            // Only an empty string triggers the reset to the fixed folder. For example, a stored
            // path of D:\Cfg leads to D:\Cfg\munimconfig.xml.
            if (CMServiceTradeIndiaMart.Repository.Parameter.MunimConfigurationPath == string.Empty)
            {
                if (writeLog.ToUpper() == "N")
                {
                    IsWriteLog = false;
                }
                helper.WriteLog("Service Reset Parameter ....", "TradeIndiaMart", "E:\\Common Shared\\Munim CFG", "MunimMaster", IsWriteLog);

                CMServiceTradeIndiaMart.Repository.Parameter.MunimConfigurationPath = @"E:\Common Shared\Munim CFG";
            }

            string munimConfigPath = CMServiceTradeIndiaMart.Repository.Parameter.MunimConfigurationPath + "\\munimconfig.xml";
            Hashtable configureData = new Hashtable();


            XmlDocument xmlDoc = new XmlDocument();



            string _strPassword = "";
            try
            {
                // A missing or malformed file throws, and the exception is rethrown to the caller.
                xmlDoc.Load(munimConfigPath);

                // Each direct child of the root becomes one entry keyed by its node name, so child
                // comments are added too, under #comment. A repeated name makes Hashtable.Add
                // throw, and that exception is rethrown.
                foreach (XmlNode tempNode in xmlDoc.DocumentElement.ChildNodes)
                {
                    if (tempNode.Name == "Password")
                    {
                        // Only the Password element is decrypted, through Helper.ProcessPassword;
                        // all other values are stored as raw inner text.
                        _strPassword = helper.ProcessPassword(tempNode.InnerText, CmServiceTradeIndiaMart.BLL.Helpers.Helper.CryptograhicMode.Decrypt);

                        configureData.Add(tempNode.Name, _strPassword);
                    }
                    else
                    {
                        configureData.Add(tempNode.Name, tempNode.InnerText);
                    }
                }
                // If ServerName, UserId or Password is missing, the method returns null rather
                // than a partial table, so callers must check for null.
                if (configureData.ContainsKey("ServerName") && configureData.ContainsKey("UserId") && configureData.ContainsKey("Password"))
                {
                    return configureData;
                }
                else { return null; }
            }
            catch (Exception ex)
            {
                throw;
            }



        }

        public static string[] GetSessionDetails(string conStr)
        {
            try
            {
                // Uses local time to the millisecond as 17 digits in day, month, year, hour,
                // minute, second, millisecond order. Two calls in the same millisecond get the
                // same ID.
                string sessionID = DateTime.Now.ToString("ddMMyyyyHHmmssfff");
                string munimConfigPath = System.Configuration.ConfigurationManager.AppSettings["MunimCofigurationPath"];
                string munimPath = System.Configuration.ConfigurationManager.AppSettings["MunimPath"];
                // Fixed order: [0] session ID, [1] the given connection string, [2] the
                // MunimCofigurationPath setting as it is spelled, [3] the MunimPath setting.
                // Either setting is null if absent.
                return new string[] { sessionID, conStr, munimConfigPath, munimPath };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public Type GetTypeLoad(string ClassName, string DLLName)
        {
            Type type = null;
            Assembly asm;
            try
            {
                // Searches the MunimPath folder and all its subfolders for a file named DLLName
                // and loads the first match. If there is no match, the [0] index throws.
                asm = Assembly.LoadFrom(System.IO.Directory.GetFiles(System.Configuration.ConfigurationManager.AppSettings["MunimPath"].ToString(), DLLName, SearchOption.AllDirectories)[0]);
                // Assembly.GetType returns null for an unknown class name, so the result can be
                // null without any exception.
                type = asm.GetType(ClassName);
            }
            catch (Exception ex)
            {
                throw;
            }
            return type;
        }

        public bool connectionCheck(Type DALDatabaseFunctions, string connectionString, string[] sessionInfo)
        {
            try
            {
                var disconnectParams = new object[] { sessionInfo };
                // Disconnect, ConnectionString and Connect are reached as static members, so the
                // empty-string target and the Type passed to SetValue are ignored. With this
                // order, Connect runs with the new string after the old session is dropped.
                DALDatabaseFunctions.InvokeMember("Disconnect", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, "", disconnectParams);
                DALDatabaseFunctions.GetProperty("ConnectionString").SetValue(DALDatabaseFunctions, connectionString);
                var connectParams = new object[] { sessionInfo };
                DALDatabaseFunctions.InvokeMember("Connect", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, "", connectParams);
                // Success is the only way to get a result; every failure surfaces as an exception,
                // never as false.
                return true;
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public void ReleaseCMRequestSession(string[] sessionDetails)
        {
            try
            {
                // A null array is ignored, so a caller whose GetBLLObject call never filled the
                // array can still call this.
                if (sessionDetails != null)
                {
                    // Loads the same type that GetTypeLoad would, inline, with the same
                    // first-match search under MunimPath.
                    var DALDatabaseFunctions = Assembly.LoadFrom(System.IO.Directory.GetFiles(System.Configuration.ConfigurationManager.AppSettings["MunimPath"].ToString(), "CorporateMunim.DataAccess.dll", SearchOption.AllDirectories)[0]).GetType("CorporateMunim.Business.Logic.DataAccess.DALDatabaseFunctions");
                    var param = new object[] {  sessionDetails};
                    DALDatabaseFunctions.InvokeMember("ReleaseCMRequestSession", BindingFlags.InvokeMethod, Type.DefaultBinder, string.Empty, param);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        public Type GetBLLObject(string BLLName, string connectionStr, ref string[] sessionDetails)
        {
            Type type = null;

            try
            {
                Type DALDatabaseFunctions = GetTypeLoad("CorporateMunim.Business.Logic.DataAccess.DALDatabaseFunctions", "CorporateMunim.DataAccess.dll");

                // Assigned through ref before the reflected calls, so the caller holds the session
                // array even if a later step throws.
                sessionDetails = GetSessionDetails(connectionStr);

                var spNameParams = new object[] { string.Empty, 0, sessionDetails };
                // SetStoredProcedureName is invoked with an empty name and 0 alongside the new
                // session array, before the business type is loaded.
                DALDatabaseFunctions.InvokeMember("SetStoredProcedureName", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, "", spNameParams);

                // Only the Type is returned, so the caller creates any instance. The result is
                // null if BLLName is not in the assembly.
                type = GetTypeLoad(BLLName, "CorporateMunim.Business.dll");
            }
            catch (Exception ex)
            {
                throw;
            }
            return type;
        }
    }
}
