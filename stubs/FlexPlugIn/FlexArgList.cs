// Stand-in for the maker's FlexInterop: the name/value argument list of plug-in events.
using System.Collections.Generic;

namespace FlexInterop
{
    public class FlexArg
    {
        public FlexArg(string name, string value) { Name = name; Value = value; }
        public string Name { get; private set; }
        public string Value { get; set; }
        /// <summary>The answer the host writes back to the plug-in.</summary>
        public string ValueOut { get; set; }
    }

    public class FlexArgList : List<FlexArg>
    {
        public void Add(string name, string value) { Add(new FlexArg(name, value)); }

        public FlexArg GetArg(string name)
        {
            return Find(a => a.Name == name);
        }

        public string GetArgValue(string name)
        {
            FlexArg arg = GetArg(name);
            return arg == null ? null : arg.Value;
        }
    }
}
