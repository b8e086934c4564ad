// Stand-in for the maker's configuration shell: the named-variable store, read from and saved to the configuration file.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using FlexPlugIn;

namespace FlexGUI
{
    /// <summary>
    /// Holds every setting of the program as a named string variable. The values come from the
    /// registered defaults and then from the &lt;global&gt; section of the configuration file:
    /// &lt;global&gt;&lt;variable name="sampleFrequency"&gt;44100&lt;/variable&gt;&lt;/global&gt;.
    /// </summary>
    public class FlexGUI
    {
        public const string XPATH_GLOBAL = "global";
        public const string XPATH_VARIABLE = "variable";
        public const string XPATH_NAME = "name";

        // %[name] and {V:name} stand for the current value of the variable "name".
        private static readonly Regex s_variableReference = new Regex(@"%\[(?<name>[^\]]*)\]|\{V:(?<name>[^}]*)\}");

        private FlexVariableList m_variableList = new FlexVariableList();
        private Dictionary<string, FlexPlugInBase> m_plugIns = new Dictionary<string, FlexPlugInBase>();
        private string m_configFile;
        private string m_flexGUIPath = "";

        /// <summary>
        /// The tracing settings are not used: logging is configured in NLog.config.
        /// </summary>
        /// <param name="flexgui">The &lt;flexgui&gt; element of the configuration file.</param>
        public FlexGUI(XPathNodeIterator flexgui, XPathNodeIterator tracing)
        {
            // Remember the file and the element, so UserConfigSave can write the values back.
            string baseUri = flexgui.Current.BaseURI;
            if (baseUri != null && baseUri != "")
            {
                m_configFile = new Uri(baseUri).LocalPath;
            }
            for (XPathNavigator nav = flexgui.Current.Clone(); nav.NodeType == XPathNodeType.Element; nav.MoveToParent())
            {
                m_flexGUIPath = "/" + nav.Name + m_flexGUIPath;
            }
        }

        public FlexVariableList FlexVariableList
        {
            get { return m_variableList; }
        }

        /// <summary>Registers a variable with its default value and its configuration data.</summary>
        public void AddVariable(string name, string defaultValue, FlexValueConfig config)
        {
            FlexVariable variable = m_variableList.Get(name);
            variable.Value = defaultValue;
            variable.DefaultValue = defaultValue;
            variable.Config = config;
        }

        /// <summary>
        /// Stores a value, also under a name that was never registered. With b_expand, each
        /// %[name] and {V:name} is first replaced by the current value of that variable; a name
        /// that is not known is left as it is.
        /// </summary>
        /// <param name="b_notify">Passed by the callers; the stand-in stores the value either way.</param>
        public void SetVariable(string name, string value, bool b_expand, bool b_notify)
        {
            if (b_expand && value != null)
            {
                value = s_variableReference.Replace(value, match =>
                {
                    FlexVariable reference = m_variableList.Find(match.Groups["name"].Value);
                    return reference == null ? match.Value : (reference.Value ?? "");
                });
            }
            m_variableList.Get(name).Value = value;
        }

        /// <returns>The value, or null for an unknown variable.</returns>
        public string GetVariableStringValue(string name)
        {
            FlexVariable variable = m_variableList.Find(name);
            return variable == null ? null : variable.Value;
        }

        /// <returns>The value as an integer, or 0 when it is unknown or not a number.</returns>
        public int GetVariableIntValue(string name)
        {
            int value;
            return int.TryParse(GetVariableStringValue(name), out value) ? value : 0;
        }

        /// <returns>True for "true" in any case, otherwise false.</returns>
        public bool GetVariableBoolValue(string name)
        {
            bool value;
            return bool.TryParse(GetVariableStringValue(name), out value) && value;
        }

        /// <summary>
        /// Sets the variables of the &lt;global&gt; section: one
        /// &lt;variable name="..."&gt;value&lt;/variable&gt; per variable.
        /// </summary>
        public void ReadGlobalSection(XPathNodeIterator global)
        {
            XPathNodeIterator iter = global.Current.Select(XPATH_VARIABLE);
            while (iter.MoveNext())
            {
                string name = iter.Current.GetAttribute(XPATH_NAME, "");
                if (name != "")
                {
                    FlexVariable variable = m_variableList.Get(name);
                    variable.Value = iter.Current.Value;
                    variable.b_fromGlobal = true;
                }
            }
        }

        /// <summary>
        /// The recorder builds its own panels and the shipped configuration describes no
        /// controls, so the stand-in adds none to the parent.
        /// </summary>
        public void ReadGuiSection(XPathNodeIterator gui, Control parent)
        {
        }

        /// <summary>Makes a plug-in known under a name; a second one under the same name replaces the first.</summary>
        public void PlugInRegister(FlexPlugInBase plugIn, string name)
        {
            PlugInRegister(plugIn, name, null, false);
        }

        public void PlugInRegister(FlexPlugInBase plugIn, string name, object plugInConfig, bool b_events)
        {
            m_plugIns[name] = plugIn;
        }

        /// <summary>
        /// Writes the current values back into the &lt;global&gt; section of the configuration file:
        /// the registered variables that differ from their default (an entry of one that is back
        /// at its default is removed) and the variables that were read from that section.
        /// </summary>
        public void UserConfigSave()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(m_configFile);
            XmlNode flexgui = doc.SelectSingleNode(m_flexGUIPath);
            XmlNode global = flexgui.SelectSingleNode(XPATH_GLOBAL) ?? flexgui.AppendChild(doc.CreateElement(XPATH_GLOBAL));

            Dictionary<string, XmlElement> elements = new Dictionary<string, XmlElement>();
            foreach (XmlNode node in global.SelectNodes(XPATH_VARIABLE))
            {
                elements[((XmlElement)node).GetAttribute(XPATH_NAME)] = (XmlElement)node;
            }

            foreach (FlexVariable variable in m_variableList.Variables)
            {
                if (!variable.Registered && !variable.b_fromGlobal)
                {
                    continue;
                }
                XmlElement element;
                elements.TryGetValue(variable.Name, out element);
                if (variable.Registered && variable.Value == variable.DefaultValue)
                {
                    if (element != null)
                    {
                        global.RemoveChild(element);
                    }
                    continue;
                }
                if (element == null)
                {
                    element = doc.CreateElement(XPATH_VARIABLE);
                    element.SetAttribute(XPATH_NAME, variable.Name);
                    global.AppendChild(element);
                }
                element.InnerText = variable.Value ?? "";
            }
            doc.Save(m_configFile);
        }

        /// <summary>Forgets the plug-ins; their owners dispose them.</summary>
        public void Dispose()
        {
            m_plugIns.Clear();
        }
    }
}
