// Stand-in for the maker's configuration shell: the list of named variables with their live and dialog values.
using System;
using System.Collections.Generic;

namespace FlexGUI
{
    /// <summary>One named variable: its live value and, when registered, its default and configuration data.</summary>
    internal class FlexVariable
    {
        public string Name;
        public string Value;
        public string DefaultValue;
        public FlexValueConfig Config;      // null for variables that were only set, never registered
        public bool b_fromGlobal;           // read from the <global> section, so it is written back

        public bool Registered { get { return Config != null; } }
    }

    /// <summary>
    /// All variables by name, in the order they were first known.
    /// </summary>
    public class FlexVariableList
    {
        private Dictionary<string, FlexVariable> m_variables = new Dictionary<string, FlexVariable>();
        private List<FlexVariable> m_order = new List<FlexVariable>();

        internal IList<FlexVariable> Variables { get { return m_order; } }

        internal FlexVariable Find(string name)
        {
            FlexVariable variable;
            if (name != null && m_variables.TryGetValue(name, out variable))
            {
                return variable;
            }
            return null;
        }

        internal FlexVariable Get(string name)
        {
            FlexVariable variable = Find(name);
            if (variable == null)
            {
                variable = new FlexVariable();
                variable.Name = name;
                m_variables[name] = variable;
                m_order.Add(variable);
            }
            return variable;
        }

        /// <summary>Copies the live values into the values the configuration dialog edits.</summary>
        public void ApplyVariableValues2ConfigValues()
        {
            foreach (FlexVariable variable in m_order)
            {
                if (variable.Registered)
                {
                    variable.Config.Value = variable.Value;
                }
            }
        }

        /// <summary>Copies the values edited in the configuration dialog into the live values.</summary>
        public void ApplyConfigValues2VariableValues()
        {
            foreach (FlexVariable variable in m_order)
            {
                if (variable.Registered)
                {
                    variable.Value = variable.Config.Value;
                }
            }
        }
    }
}
