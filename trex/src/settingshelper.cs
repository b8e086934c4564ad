/*
 * Keeps one application's settings as Name/Value attributes in an XML file under the user's
 * application-data folder. Constructing a helper searches that folder for a matching config file
 * and loads it, or creates a new file when none matches. After that, GetSetting reads the loaded
 * document in memory, and ChangeSetting edits it and writes the whole document back to the same
 * file. GetInstance shares one helper, replacing it whenever a different application name is
 * requested.
 */
using System;
using System.IO;
using System.Xml;

namespace trex.src {
    public class SettingsHelper
    {

        /// <summary>
        /// Volatile so the unlocked read in GetInstance sees the latest published instance.
        /// </summary>
        private static volatile SettingsHelper instance;
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private static object syncRoot = new System.Object();
        public static readonly string CONFIGFILEFOLDER =
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
            "\\Dalvator Conference\\TReX";
        public static readonly string CONFIGTREX = "TReX";
        private string m_myConfigFile;
        private string _applicationName;
        private XmlDocument _xmlDoc = null;

        /// <summary>
        /// Returns a shared instance. A different application name replaces the instance, so the
        /// helper returned always reads and writes that application's file.
        /// </summary>
        public static SettingsHelper GetInstance(string applicationName)
        {
            if (instance == null || instance._applicationName != applicationName)
            {
                lock (syncRoot)
                {
                    // Checked again inside the lock so that two threads asking for the same name
                    // at once create only one helper.
                    if (instance == null || instance._applicationName != applicationName)
                        instance = new SettingsHelper(applicationName);
                }
            }
            return instance;
        }
        /// <summary>
        /// Public, so callers can also create independent helpers. Construction touches the disk:
        /// it creates the folder and possibly a file.
        /// </summary>
        public SettingsHelper(string applicationName) {
            this._applicationName = applicationName;
            this.FindConfigurationFile();
        }

        public static string GetDateTimeForFileName() {
            DateTime now = DateTime.Now;
            // The parts are not zero-padded, so a single-digit month or minute gives a single
            // digit.
            return now.Year + "-" + now.Month + "-" + now.Day + "_" + now.Hour + "-" + now.Minute + "-" + now.Second;
        }

        public string MyConfigFile {
            get { return m_myConfigFile; }
            set { m_myConfigFile = value; }
        }

        public void FindConfigurationFile() {
            if (!Directory.Exists(CONFIGFILEFOLDER)) {
                Directory.CreateDirectory(CONFIGFILEFOLDER);
            }
            DirectoryInfo directoryInfo = new DirectoryInfo(CONFIGFILEFOLDER);
            // The pattern also matches the GUID-named files that CreateNewConfigFile writes.
            FileInfo[] files = directoryInfo.GetFiles(_applicationName + "Config*.xml");

            foreach (FileInfo file in files) {
                _xmlDoc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities the file
                // refers to.
                _xmlDoc.XmlResolver = null;
                try
                {
                    // A file that is not well-formed XML, or has no Application node, is reported
                    // as an invalid file and skipped.
                    _xmlDoc.Load(file.FullName);
                    // The first file whose Application element names this application wins and
                    // stays loaded in _xmlDoc. Among several such files, which one wins depends on
                    // the order GetFiles returns them.
                    if (_xmlDoc.SelectSingleNode(_applicationName + "Config/Application").InnerText == _applicationName)
                    {
                        logger.Info("Using config file " + file.FullName);
                        MyConfigFile = file.FullName;
                        break;
                    }
                }
                catch (Exception)
                {
                    logger.Warn("The configuration file '" + file.FullName + "' is invalid!");
                }
            }
            if (String.IsNullOrEmpty(MyConfigFile)) {
                CreateNewConfigFile(_applicationName);
            }
            
        }

        private void CreateNewConfigFile(string applicationName) {
            try
            {
                _xmlDoc = new XmlDocument();
                // Builds the root element, named after the application with Config appended. It
                // holds an Application element with the name and an empty Settings element, the
                // shape FindConfigurationFile checks for.
                XmlNode configNode = _xmlDoc.CreateNode(XmlNodeType.Element, _applicationName + "Config", "");

                XmlNode appNameNode = _xmlDoc.CreateNode(XmlNodeType.Element, "Application", "");
                appNameNode.InnerText = _applicationName;
                configNode.AppendChild(appNameNode);

                XmlNode settingsNode = _xmlDoc.CreateNode(XmlNodeType.Element, "Settings", "");

                configNode.AppendChild(settingsNode);

                _xmlDoc.AppendChild(configNode);

                // The path is set before saving, so it stays set even if the save fails and the
                // failure is only logged.
                MyConfigFile = CONFIGFILEFOLDER + "\\" + applicationName + "Config" + Guid.NewGuid() + ".xml";

                _xmlDoc.Save(MyConfigFile);
                logger.Info("Generated new configuration file: '" + MyConfigFile + "'");
            }
            catch (Exception e) {
                logger.ErrorException("Error while generating a new configuration file!", e);
            }
        }

        public void ChangeSetting(string name, string value) {
            try
            {
                bool settingMissing = true;
                // Every Setting with this name is updated, so duplicates all get the new value. A
                // node without a Name or Value attribute throws, and then nothing is saved.
                foreach (XmlNode settingNode in _xmlDoc.SelectNodes(_applicationName + "Config/Settings/Setting"))
                {
                    if (settingNode.Attributes["Name"].Value == name)
                    {
                        settingNode.Attributes["Value"].Value = value;
                        settingMissing = false;
                    }
                }
                if (settingMissing)
                {
                    XmlNode settingNode = _xmlDoc.CreateNode(XmlNodeType.Element, "Setting", "");

                    XmlAttribute nameAttribute = _xmlDoc.CreateAttribute("Name");
                    nameAttribute.Value = name;
                    settingNode.Attributes.Append(nameAttribute);

                    XmlAttribute valueAttribute = _xmlDoc.CreateAttribute("Value");
                    valueAttribute.Value = value;
                    settingNode.Attributes.Append(valueAttribute);

                    _xmlDoc.SelectSingleNode(_applicationName + "Config/Settings").AppendChild(settingNode);
                }

                // Each call rewrites the whole file from the in-memory document.
                _xmlDoc.Save(MyConfigFile);
                logger.Trace("Saved setting " + name);
            }
            catch (Exception e) {
                logger.ErrorException("Error when saving setting " + name + " with value " + value ,e);
            }
        }


        public string GetSetting(string name) {
            try
            {
                // Reads only the document loaded at construction, so later edits made to the file
                // from outside are not seen. The first match wins; null means the setting is
                // missing or the lookup failed.
                foreach (XmlNode settingNode in _xmlDoc.SelectNodes(_applicationName + "Config/Settings/Setting"))
                {
                    if (settingNode.Attributes["Name"].Value == name)
                    {
                        logger.Trace("Getting setting " + name);
                        return settingNode.Attributes["Value"].Value;
                    }
                }
                logger.Warn("Setting " + name + " was not found!");
                return null;
            }
            catch (Exception e) {
                logger.ErrorException("Setting " + name + " could not be found!",e);
                return null;
            }
        }
    }
}
