// Stand-in for the maker's configuration shell: the configuration data of a variable and its choices or range.
using System;
using System.Collections.Generic;

namespace FlexGUI
{
    /// <summary>
    /// How a variable shows up in the configuration dialog, and the value the dialog edits.
    /// A null category keeps the variable out of every dialog.
    /// </summary>
    public class FlexValueConfig
    {
        public string Value;
        public string Caption;
        public string Description;
        public string Category;
        public string Editor;
        public ConfigData Data;

        /// <param name="configDefault">The first value the dialog edits.</param>
        /// <param name="editor">"textbox", "checkbox", "combobox", "dlgcolor", "dlgfileopen" or null (no editor).</param>
        public FlexValueConfig(string configDefault, string caption, string description, string category, string editor, ConfigData data)
        {
            Value = configDefault;
            Caption = caption;
            Description = description;
            Category = category;
            Editor = editor;
            Data = data;
        }
    }

    /// <summary>
    /// Either the choices of a combo box, or named settings such as "minimum", "maximum" and "step".
    /// </summary>
    public class ConfigData
    {
        public string[] Choices;
        public Dictionary<string, string> Settings = new Dictionary<string, string>();

        public ConfigData()
        {
            Choices = new string[0];
        }

        public ConfigData(string[] choices)
        {
            Choices = choices ?? new string[0];
        }

        public void Add(string key, string value)
        {
            Settings[key] = value;
        }
    }
}
