/*
 * Reads the file Config_<name>.cnf from the application base directory. It tries to decrypt the
 * file and, if that fails, uses it as plain text. It parses the result as XML and builds a
 * dictionary from each key to an IConfig made by ConfigFactory. A plain-text file is accepted only
 * if its root's first attribute is ENCRYPTFLAG="N", so a file that neither decrypts nor carries
 * that marker is rejected. One instance is shared through a static field: GetInstance creates it
 * on first use, GetChangedInstance rebuilds it from disk, GetCurrentInstance returns whatever is
 * held, Clear drops it, and callers look up entries with GetConfig.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using GALVILOR.COMMON.Security;


namespace GALVILOR.COMMON.Configuration
{
    public class ConfigManager
    {
        /// <summary>
        /// The shared instance, read and replaced inside a lock on SyncObject by GetInstance,
        /// GetChangedInstance and GetCurrentInstance.
        /// </summary>
        private static ConfigManager Instance = null;
        // A Dictionary to store config items like (key, Config)
        public Dictionary<string, IConfig> AppConfig;
        private static readonly object SyncObject = new object();
        //Encryption implimentation
        private EncryptDecrypt rvcl_encr_decr_objc = new EncryptDecrypt();
        /// <summary>
        /// Both are set by the constructor: the flag records whether Decrypt succeeded, and output
        /// holds the text that was parsed, either decrypted or raw.
        /// </summary>
        bool rvbl_encr_flag;
        string output;

        // Create a private ConfigManager
        private ConfigManager(ConfigConstants.APPLICATIONS AppName)
        {
            try
            {
                // The path is the base directory followed directly by the name, e.g. AppName.Value
                // "X" gives <base directory>Config_X.cnf.
                if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"Config_" + AppName.Value + ".cnf"))
                {
                    throw new FileNotFoundException("Configuration File not present. Please Contact Administrator.");                    
                }
                // The whole file is read into one string before decryption is tried.
                FileStream objFileStream = new FileStream(AppDomain.CurrentDomain.BaseDirectory + @"Config_" + AppName.Value + ".cnf", FileMode.Open, FileAccess.Read);
                StreamReader objStreamReader = new StreamReader(objFileStream);
                string input = objStreamReader.ReadToEnd();
                objFileStream.Flush();
                objFileStream.Close();

                try
                {
                    // Any exception from Decrypt, not only a format error, is taken to mean the
                    // file is plain text.
                    output = rvcl_encr_decr_objc.Decrypt(input);
                    rvbl_encr_flag = true;
                }
                catch (Exception)
                {
                    output = input;
                    rvbl_encr_flag = false;
                }

                XDocument myXmlDocument = null;
                try
                {
                    myXmlDocument = XDocument.Parse(output);
                }
                catch (XmlException)
                {
                    throw new ArgumentException("Invalid Configuration File. Please Contact Administrator.");                    
                }

                // Only plain-text content must carry the ENCRYPTFLAG="N" marker, and it must be
                // the root's first attribute; decrypted content is not checked for it.
                if (!rvbl_encr_flag)
                {
                    if (myXmlDocument.Root.FirstAttribute == null || !(myXmlDocument.Root.FirstAttribute.Name.LocalName.Equals("ENCRYPTFLAG") && myXmlDocument.Root.FirstAttribute.Value.Equals("N")))
                    {
                        throw new ArgumentException("Invalid Configuration File. Please Contact Administrator.");
                    }
                }

                // This picks every element named Configuration that is a child of any element, so
                // entries directly under the root and entries nested deeper are all collected, but
                // a root element that is itself named Configuration is not.
                var configurationElements = from p in myXmlDocument.Descendants().Elements("Configuration")
                                     select p;

                AppConfig = new Dictionary<string, IConfig>();

                try
                {
                    IConfig ConfigItem;
                    foreach (XElement element in configurationElements)
                    {
                        ConfigItem = ConfigFactory.CreateConfig(element);
                        // CreateConfig runs before the key is read; a repeated key makes
                        // Dictionary.Add throw ArgumentException, which is not caught below and
                        // ends construction.
                        AppConfig.Add(element.Attribute("key").Value, ConfigItem);
                    }
                }
                catch (XmlException)
                {
                    // Only XmlException is mapped to this message; the exceptions thrown by the
                    // settings constructors for bad values propagate with their own messages.
                    throw new ArgumentException("Invalid Configuration File. Please Contact Administrator.");
                    
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void Clear()
        {
            Instance = null;
        }

        // To get an instance.
        public static ConfigManager GetInstance(ConfigConstants.APPLICATIONS AppName)
        {
            try
            {
                // AppName is used only when no instance exists yet; once one is held, a call with
                // a different name still returns the existing one.
                lock (SyncObject)
                {
                    if (Instance == null)
                        Instance = new ConfigManager(AppName);
                    return Instance;
                }
            }
            catch (Exception e)
            {
                throw e;
            }

        }
        //TO get changed instance
        public static ConfigManager GetChangedInstance(ConfigConstants.APPLICATIONS AppName)
        {
            try
            {
                        lock (SyncObject)
                {
                    // If the constructor throws, this assignment never happens and the previously
                    // held instance stays in place.
                    Instance = new ConfigManager(AppName);
                    return Instance;
                }
            }
            catch (Exception e)
            {
                throw e;
            }

        }
        // To get the current instance.
        public static ConfigManager GetCurrentInstance()
        {
            try
            {
                lock (SyncObject)
                {
                    // Returns null before the first load and after Clear; it never builds an
                    // instance.
                    return Instance;
                }
            }
            catch (Exception)
            {
                return null;
            }

        }

        public IConfig GetConfig(string Key)
        {
            IConfig IConfigLocal = null;
            // An unknown key leaves IConfigLocal null, so callers get null rather than an
            // exception.
            AppConfig.TryGetValue(Key, out IConfigLocal);
            return IConfigLocal;
        }
    }

}
