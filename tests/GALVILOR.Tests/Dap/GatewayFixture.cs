using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ExchangeHost;
using Xunit;

namespace GALVILOR.Tests.Dap
{
    /// <summary>
    /// A fresh stand-in exchange host, in this process, and a fresh DAP started as its users start
    /// it, from Config_CALLDAP.cnf beside GALVILOR.DAP.exe, for each test.
    /// </summary>
    public class GatewayFixture : IDisposable
    {
        public readonly ExchangeHost.ExchangeHost Host;
        private Process _dap;

        public GatewayFixture() : this(new HostSettings())
        {
        }

        public GatewayFixture(HostSettings settings)
        {
            // Terminals wait on pool threads, and Mono adds pool threads too slowly for the WCF
            // callbacks of the next terminal.
            ThreadPool.SetMinThreads(64, 64);
            settings.HeartbeatMilliseconds = 3000;
            settings.Dealers = string.Join(",", Enumerable.Range(1, 30).Select(i => "DEALER" + i + ":secret"));
            Host = new ExchangeHost.ExchangeHost(settings);
            Host.Start();
            StartDap();
        }

        private void StartDap()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "GALVILOR.DAP.exe")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            _dap = Process.Start(start);
            string line;
            while ((line = _dap.StandardOutput.ReadLine()) != null && !line.Contains("/DAP/10001/"))
            {
            }
            Assert.NotNull(line);
            Process dap = _dap;
            new Thread(() => dap.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
        }


        private void StopDap()
        {
            _dap.Kill();
            _dap.WaitForExit();
        }

        /// <summary>
        /// Waits until the host has received a message that matches.
        /// </summary>
        public GALVILOR.MESSAGES.CallMessage HostReceived(Func<GALVILOR.MESSAGES.CallMessage, bool> match, int seconds = 20)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                lock (Host.Received)
                {
                    GALVILOR.MESSAGES.CallMessage found = Host.Received.FirstOrDefault(match);
                    if (found != null)
                    {
                        return found;
                    }
                }
                Thread.Sleep(100);
            }
            return null;
        }

        public void Dispose()
        {
            StopDap();
            Host.Stop();
        }
    }
}
