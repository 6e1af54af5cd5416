/*
 * Provides two helpers. WriteLog appends timestamped lines to per-day text files in a nested log
 * folder. ProcessPassword shifts each character by an amount set by its position, and BLLGlobal
 * uses Decrypt to read the stored configuration password.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;

namespace CmServiceTradeIndiaMart.BLL.Helpers
{
    public class Helper
    {
        private string ErrorLogIntimation = "ErrorLogIntimation";
        private string Intimation = "Intimation";
        private string ErrorLogTradeIndiaMart = "TradeIndiaMart";
        public enum CryptograhicMode
        {
            Decrypt = 0,
            Encrypt = 1
        }

        public void WriteLog(string content, string folderName, string munimConfigPath, string DatabaseName, bool IsWriteLog)
        {
            try
            {

                if (IsWriteLog)
                {
                    string directory = munimConfigPath;
                    // Builds base\Intimation\TradeIndiaMart\DatabaseName and then appends
                    // folderName. BLLGlobal passes TradeIndiaMart and MunimMaster, which gives
                    // base\Intimation\TradeIndiaMart\MunimMaster\TradeIndiaMart\yyyy_MM_dd.txt.
                    directory = munimConfigPath + @"\" + Intimation + @"\" + ErrorLogTradeIndiaMart + @"\" + DatabaseName;
                    if (!string.IsNullOrEmpty(folderName))
                    {
                        directory = Path.Combine(directory, folderName);
                    }
                    // One file per local calendar day; each call appends one line prefixed with
                    // the current time.
                    string logFile = directory + @"\" + DateTime.Now.ToString("yyyy_MM_dd") + ".txt";

                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                    // Any I/O failure, such as a locked file, is swallowed, so logging never
                    // interrupts the caller.
                    StreamWriter sw = new StreamWriter(logFile, true);
                    sw.WriteLine(DateTime.Now.ToString() + " - " + content);
                    sw.Flush();
                    sw.Close();
                }


            }
            catch
            { }
        }

        #region ProcessPassword
        public string ProcessPassword(String stringToProcess, CryptograhicMode processMode)
        {
            // An empty input skips both loops and returns an empty string. A null input throws in
            // the loop and is rewrapped below.
            string WorkStr = string.Empty;
            try
            {
                System.Text.Encoding _Encode = System.Text.Encoding.GetEncoding(1252); // need to use this encoding as from visual basic and .net encoding makes a difference
                #region Encrypt or Decrypt
                switch (processMode)
                {
                    case CryptograhicMode.Decrypt:
                        {
                            for (int i = 0; i < stringToProcess.Length; i++)
                            {
                                // For character i of n: take its code divided by 2 (integer
                                // division), add (n-i-1)*3, subtract (i+1)*2, and read the result
                                // as a code page 1252 byte. For n=2 the offsets are +1 and -4, so
                                // codes 128 and 140 give 65 and 66, which is AB.
                                WorkStr += _Encode.GetString(new[] { (byte)(((int)(stringToProcess[i]) / 2) + ((stringToProcess.Length - (i + 1)) * 3) - ((i + 1) * 2)) });
                            }
                        }
                        break;
                    case CryptograhicMode.Encrypt:
                        {
                            for (int i = 0; i < stringToProcess.Length; i++)
                            {
                                // Subtracts the same position offset and then doubles, so every
                                // output code is even and halving in Decrypt loses nothing. For
                                // example, AB encrypts to codes 128 and 140.
                                WorkStr += (char)((((int)(stringToProcess[i]) - ((stringToProcess.Length - (i + 1)) * 3) + ((i + 1) * 2)) * 2));
                            }
                        }
                        break;
                } 
                #endregion
                return WorkStr;
            }
            catch (Exception _Excpetion)
            {
                // Any failure is rethrown with the original exception as InnerException.
                throw new Exception(_Excpetion.Message, _Excpetion);
            }
        } 
        #endregion
    }
}
