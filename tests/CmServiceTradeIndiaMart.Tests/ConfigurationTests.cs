/*
 * Tests the password round trip, the reading of the connection settings and the registry path, and
 * the writing of the log. The static Parameter.MunimConfigurationPath and the registry are shared
 * between tests, so the assembly-level attribute turns off parallel runs; otherwise one test's
 * path could be read by another. Each test works in its own temporary folder.
 */
using System;
using System.IO;
using CmServiceTradeIndiaMart.BLL;
using CmServiceTradeIndiaMart.BLL.Helpers;
using CMServiceTradeIndiaMart.Repository;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CmServiceTradeIndiaMart.Tests
{
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own uniquely named
        /// folder. The constructor creates it and Dispose deletes it with everything inside.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "munimcfg-" + Guid.NewGuid().ToString("N"));
        readonly Helper helper = new Helper();

        public ConfigurationTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The static path is cleared before the folder it may point to is deleted, so a later
            // test cannot read a folder that no longer exists.
            Parameter.MunimConfigurationPath = string.Empty;
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ProcessPasswordDecryptGivesEncryptedTextBack()
        {
            string encrypted = helper.ProcessPassword("Secret#2026", Helper.CryptograhicMode.Encrypt);

            Assert.NotEqual("Secret#2026", encrypted);
            Assert.Equal("Secret#2026", helper.ProcessPassword(encrypted, Helper.CryptograhicMode.Decrypt));
        }

        [Fact]
        public void GetServerConnectionDetailsReadsServerAndDecryptsPassword()
        {
            string password = helper.ProcessPassword("pw", Helper.CryptograhicMode.Encrypt);
            File.WriteAllText(Path.Combine(folder, "munimconfig.xml"), "<Munim><ServerName>srv</ServerName><UserId>usr</UserId><Password>" + password + "</Password></Munim>");
            Parameter.MunimConfigurationPath = folder;

            var details = new BLLGlobal().GetServerConnectionDetails();

            Assert.Equal("srv", details["ServerName"]);
            Assert.Equal("usr", details["UserId"]);
            Assert.Equal("pw", details["Password"]);
        }

        [Fact]
        public void GetServerConnectionDetailsWithoutPasswordGivesNull()
        {
            File.WriteAllText(Path.Combine(folder, "munimconfig.xml"), "<Munim><ServerName>srv</ServerName><UserId>usr</UserId></Munim>");
            Parameter.MunimConfigurationPath = folder;

            // A config file without a Password element makes the whole result null, not a
            // dictionary with one entry missing.
            Assert.Null(new BLLGlobal().GetServerConnectionDetails());
        }

        [Fact]
        public void SetMunimConfigPathReadsCurrentUserRegistry()
        {
            const string key = @"HKEY_CURRENT_USER\Software\VB and VBA Program Settings\Munim";
            // The current value is kept so the finally block can put it back. If no value existed,
            // the value is deleted instead, which leaves the key as it was found.
            object saved = Registry.GetValue(key, "MunimConfiguration", null);
            Registry.SetValue(key, "MunimConfiguration", folder);
            try
            {
                Assert.Equal(folder, new BLLGlobal().SetMunimConfigPath());
                Assert.Equal(folder, Parameter.MunimConfigurationPath);
            }
            finally
            {
                if (saved != null)
                {
                    Registry.SetValue(key, "MunimConfiguration", saved);
                }
                else
                {
                    Registry.CurrentUser.OpenSubKey(@"Software\VB and VBA Program Settings\Munim", true).DeleteValue("MunimConfiguration");
                }
            }
        }

        [Fact]
        public void WriteLogAppendsToDatedFileOnlyWhenEnabled()
        {
            // The log path is built as
            // folder/Intimation/TradeIndiaMart/<company>/<inquiryFor>/yyyy_MM_dd.txt, using
            // today's local date.
            string logFile = Path.Combine(folder, "Intimation", "TradeIndiaMart", "Company01", "IndiaMart", DateTime.Now.ToString("yyyy_MM_dd") + ".txt");

            helper.WriteLog("skipped line", "IndiaMart", folder, "Company01", false);
            Assert.False(File.Exists(logFile));

            helper.WriteLog("first line", "IndiaMart", folder, "Company01", true);
            // Only the text after " - " is checked, since whatever WriteLog puts before it is not
            // fixed.
            Assert.EndsWith(" - first line", File.ReadAllText(logFile).TrimEnd());
        }
    }
}
