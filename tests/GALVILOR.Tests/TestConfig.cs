/*
 * Lets tests write a configuration file into the test output directory and load it through
 * ConfigManager as the named application's configuration. Xml wraps sections in a CONFIG root with
 * ENCRYPTFLAG N, Write stores text as Config_name.cnf, and Load does both and then asks for a
 * changed instance. Test parallelization is turned off for the assembly, since these files, the
 * current directory and the static state the tests use are shared by the whole process.
 */
using System;
using System.IO;
using GALVILOR.COMMON.Configuration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALVILOR.Tests
{
    /// <summary>
    /// Writes Config_[name].cnf beside the tests and loads it as the process's configuration.
    /// </summary>
    public static class TestConfig
    {
        public const string AppData = @"<Configuration key=""CLIAPPDATA"" type=""APPDATA"">
    <LUDD_NMBR Value=""12345""/><MEMBER_NMBR Value=""54321""/><CONNECTIONIP Value=""127.0.0.1""/>
    <ENVIRONMENT Value=""T""/><INSTANCE Value=""1""/><SYSTEM Value=""CALL""/><SYSTEMINDICATOR Value=""C""/>
    <VERSION Value=""1.0.0.0""/><ENCRYPTIONKEY Value=""31524""/><QMSTATUSPATH Value=""qmstatus""/>
    <RECONNECT_ATTEMPTS Value=""3""/><RECONNECT_DELAY Value=""""/>
  </Configuration>";

        public const string Security = @"<Configuration key=""SECURITY"" type=""CCILSECURITY"">
    <CONFIGPATH Value=""certs""/><PRIVATEKEY Value=""certs/dap.pfx""/><PUBLICKEY Value=""certs/dap.cer""/>
    <CACERT Value=""certs/ca.cer""/><CRL Value=""certs/ca.crl""/><PRIVATEKEYPASSPHRASE Value=""galvilor""/>
    <RECIEVERPUBLICKEY Value=""certs/host.cer""/><SERIALNUMBER Value=""1""/>
  </Configuration>";

        static TestConfig()
        {
            // Runs before any member is used, so relative paths such as certs/dap.pfx in Security
            // resolve against the output directory.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        public static string Write(string name, string text)
        {
            // The name is joined straight onto BaseDirectory, the same directory from which
            // LoadTerminalConfig reads the example file.
            string path = AppDomain.CurrentDomain.BaseDirectory + "Config_" + name + ".cnf";
            File.WriteAllText(path, text);
            return path;
        }

        public static string Xml(params string[] sections)
        {
            return "<CONFIG ENCRYPTFLAG=\"N\">" + string.Join("", sections) + "</CONFIG>";
        }

        public static ConfigManager Load(string name, params string[] sections)
        {
            Write(name, Xml(sections));
            return ConfigManager.GetChangedInstance(new ConfigConstants.APPLICATIONS(name));
        }
    }
}
