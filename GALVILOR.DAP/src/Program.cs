/*
 * Starts the DAP gateway from Config_CALLDAP.cnf beside the program. The first use of DAPService
 * runs its static start (logger, host handler, monitors and the broadcast service host); the
 * interactive service is then hosted for this LUDD, and the gateway runs until it is stopped.
 */
using System;
using System.Threading;
using GALVILOR.COMMON;
using GALVILOR.COMMON.Configuration;

namespace GALVILOR.DAP
{
    internal static class Program
    {
        private static void Main()
        {
            // Each terminal session keeps pool threads waiting; Mono adds pool threads too
            // slowly for the WCF listeners to finish accepting new terminals, so start with more.
            ThreadPool.SetMinThreads(64, 64);
            ConfigManager config = ConfigManager.GetInstance(ConfigConstants.APPLICATIONS.CALL_DAP);
            DAPService.DummyMethod("start");
            WCFHelper interactiveHost = new WCFHelper();
            interactiveHost.hostService((ConfigWCFServer)config.GetConfig(ConfigConstants.WS_HOST_II_WCF_CONFIG),
                ((ConfigApplication)config.GetConfig(ConfigConstants.CLI_APPDATA)).LUDDNUMBER);
            Console.WriteLine(interactiveHost.ToString());
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
