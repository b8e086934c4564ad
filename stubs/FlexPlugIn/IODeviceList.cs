// Stand-in for the maker's audio engine plug-in: the list of audio devices with their input and output lines.
using System;
using System.Collections.Generic;

namespace FlexPlugIn
{
    /// <summary>One input or output line of a device.</summary>
    public class IOLine
    {
        private int[] m_sampleRates;

        public IOLine(string name, int apiType, int channels, int[] sampleRates)
        {
            Name = name;
            ApiType = apiType;
            Channels = channels;
            m_sampleRates = sampleRates;
        }

        public string Name { get; private set; }
        public int ApiType { get; private set; }
        public int Channels { get; private set; }

        /// <summary>The supported sample rates, as text for a message.</summary>
        public string SampleRatesString { get { return string.Join(", ", m_sampleRates); } }

        public bool SupportsFrequency(int frequency)
        {
            return Array.IndexOf(m_sampleRates, frequency) >= 0;
        }
    }

    public class IODevice
    {
        public IODevice(string name)
        {
            Name = name;
            InputList = new List<IOLine>();
            OutputList = new List<IOLine>();
        }

        public string Name { get; private set; }
        public List<IOLine> InputList { get; private set; }
        public List<IOLine> OutputList { get; private set; }
    }

    /// <summary>
    /// The audio devices. A line is offered to the user as "&lt;device&gt; - &lt;line&gt; [api &lt;apitype&gt;, &lt;channels&gt; ch]".
    /// </summary>
    public class IODeviceList : List<IODevice>
    {
        private static string FormatLine(IODevice device, IOLine line)
        {
            return device.Name + " - " + line.Name + " [api " + line.ApiType + ", " + line.Channels + " ch]";
        }

        /// <summary>The display strings of all input lines (true) or all output lines (false).</summary>
        public string[] FormatLineList(bool input)
        {
            List<string> lines = new List<string>();
            foreach (IODevice device in this)
            {
                foreach (IOLine line in input ? device.InputList : device.OutputList)
                {
                    lines.Add(FormatLine(device, line));
                }
            }
            return lines.ToArray();
        }

        /// <summary>Takes a display string of FormatLineList(input) apart; false when it is not one of them.</summary>
        public bool DeFormatLine(bool input, string line, out string deviceName, out string ioName, out int apitype, out int channels)
        {
            foreach (IODevice device in this)
            {
                foreach (IOLine ioLine in input ? device.InputList : device.OutputList)
                {
                    if (FormatLine(device, ioLine) == line)
                    {
                        deviceName = device.Name;
                        ioName = ioLine.Name;
                        apitype = ioLine.ApiType;
                        channels = ioLine.Channels;
                        return true;
                    }
                }
            }
            deviceName = "";
            ioName = "";
            apitype = 0;
            channels = 0;
            return false;
        }
    }
}
