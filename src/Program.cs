/*
 * Runs TradeIndiaMartService as a Windows service under the service control manager.
 */
using System.ServiceProcess;

namespace CmServiceTradeIndiaMart
{
    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new TradeIndiaMartService());
        }
    }
}
