// Stand-in for the maker's audio engine plug-in: keeps the IO and processing configuration and writes silent files; no sound.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using FlexInterop;
using XML = FlexXML.FlexXML;

namespace FlexPlugIn
{
    /// <summary>
    /// The audio engine: inputs, outputs and processing blocks. This stand-in has one device
    /// (DEVICE_NAME), processes no audio, and while started writes silence of the recorded length
    /// to its file outputs and raises "output.offset" (id, value = unpaused milliseconds written
    /// to the output's file) every offsetrefresh ms.
    /// </summary>
    public class FlexPlugInAudioMatrix : FlexPlugInBase
    {
        private const string DEVICE_NAME = "Stand-in audio device";
        private static readonly int[] SAMPLE_RATES = { 8000, 11025, 16000, 22050, 32000, 44100, 48000 };
        // MP3 sample rates by MPEG version (1, 2, 2.5), each triple in header index order
        private static readonly int[] MP3_RATES = { 44100, 48000, 32000, 22050, 24000, 16000, 11025, 12000, 8000 };
        private const int TICK_MS = 100;

        // One IO command: [name key=value key="value" .../]
        private static readonly Regex COMMAND = new Regex(@"\G\s*\[(\w+)((?:\s+\w+=(?:""[^""]*""|[^\s""/\]]*))*)\s*/\]");
        private static readonly Regex PARAM = new Regex(@"(\w+)=(?:""(?<v>[^""]*)""|(?<v>[^\s""/\]]*))");

        /// <summary>A file output; the other outputs only keep their commands.</summary>
        private class Output
        {
            public bool m_b_file;
            public string m_format;
            public int m_channels;
            public int m_offsetRefresh;
            public bool m_b_paused;
            public FileStream m_stream;
            public byte[] m_unit;           // silence written per unit: one sample frame (wav) or one frame (mp3)
            public int m_samplesPerUnit;
            public long m_units;
            public long m_recordedMs;
            public long m_lastMs;
            public long m_lastOffsetMs;
        }

        private int m_sampleRate = 16000;
        private volatile bool m_b_started;
        private System.Threading.Timer m_timer;
        private readonly Stopwatch m_clock = Stopwatch.StartNew();
        private readonly HashSet<int> m_inputs = new HashSet<int>();
        private readonly Dictionary<int, Output> m_outputs = new Dictionary<int, Output>();
        private readonly List<string> m_ioConfiguration = new List<string>();
        private readonly List<string> m_apfConfiguration = new List<string>();

        public FlexPlugInAudioMatrix(IFlexPlugIn iFlexPlugIn, Control parentControl)
            : base(iFlexPlugIn, parentControl)
        {
        }

        public FlexPlugInAudioMatrix(IFlexPlugIn iFlexPlugIn)
            : this(iFlexPlugIn, null)
        {
        }

        public override bool Dispose()
        {
            DeInit(false);
            return base.Dispose();
        }

        #region Engine

        /// <summary>Sets the sample rate of the engine; the buffer arguments mean nothing to the stand-in.</summary>
        public bool Init(int blockBufferCount, int sampleRate, int arg3, int blockBufferSize, int arg5)
        {
            m_sampleRate = sampleRate;
            return true;
        }

        public bool DeInit(bool limitTimeout)
        {
            Stop();
            return ResetConfiguration(true, true);
        }

        public bool Start()
        {
            lock (m_outputs)
            {
                if (m_b_started)
                    return true;
                long now = m_clock.ElapsedMilliseconds;
                foreach (Output output in m_outputs.Values)
                    Advance(output, now);
                m_b_started = true;
            }
            m_timer = new System.Threading.Timer(OnTick, null, TICK_MS, TICK_MS);
            return true;
        }

        public bool Stop()
        {
            lock (m_outputs)
            {
                long now = m_clock.ElapsedMilliseconds;
                foreach (Output output in m_outputs.Values)
                    Advance(output, now);
                m_b_started = false;
            }
            if (m_timer != null)
            {
                m_timer.Dispose();
                m_timer = null;
            }
            return true;
        }

        /// <summary>Forgets the IO configuration (closing the files) and/or the processing configuration.</summary>
        public bool ResetConfiguration(bool b_io, bool b_apf)
        {
            lock (m_outputs)
            {
                if (b_io)
                {
                    foreach (Output output in m_outputs.Values)
                        Close(output);
                    m_outputs.Clear();
                    m_inputs.Clear();
                    m_ioConfiguration.Clear();
                }
                if (b_apf)
                    m_apfConfiguration.Clear();
            }
            return true;
        }

        #endregion

        #region IO

        /// <summary>
        /// Applies IO commands ([inputadd .../], [inputparamset .../], [outputadd .../],
        /// [outputparamset .../], [outputbufbehaviour .../]), several in one string. False when
        /// the string does not parse, or a command is unknown, lacks its id or names an unknown id.
        /// </summary>
        public bool IODeSerializeConfiguration(string configuration)
        {
            List<Match> commands = new List<Match>();
            int position = 0;
            Match command;
            while ((command = COMMAND.Match(configuration, position)).Success)
            {
                commands.Add(command);
                position = command.Index + command.Length;
            }
            if (configuration.Substring(position).Trim() != "")
                return false;

            try
            {
                lock (m_outputs)
                {
                    foreach (Match match in commands)
                    {
                        Dictionary<string, string> parameters = new Dictionary<string, string>();
                        foreach (Match parameter in PARAM.Matches(match.Groups[2].Value))
                            parameters[parameter.Groups[1].Value] = parameter.Groups["v"].Value;
                        if (!Apply(match.Groups[1].Value, parameters))
                            return false;
                        m_ioConfiguration.Add(match.Value.Trim());
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                RaiseError(e.Message, "Error while applying the IO configuration " + configuration);
                return false;
            }
        }

        private bool Apply(string command, Dictionary<string, string> parameters)
        {
            int id;
            string value;
            switch (command)
            {
                case "inputadd":
                    if (!TryGetId(parameters, "idinput", out id))
                        return false;
                    m_inputs.Add(id);
                    return true;
                case "inputparamset":
                    return TryGetId(parameters, "idinput", out id) && m_inputs.Contains(id) && parameters.ContainsKey("name") && parameters.ContainsKey("value");
                case "outputadd":
                    if (!TryGetId(parameters, "idoutput", out id))
                        return false;
                    Output added = new Output();
                    added.m_b_file = parameters.TryGetValue("type", out value) && value == "file";
                    added.m_format = parameters.TryGetValue("format", out value) ? value : "wav";
                    added.m_channels = parameters.TryGetValue("channels", out value) ? int.Parse(value) : 1;
                    added.m_lastMs = m_clock.ElapsedMilliseconds;
                    m_outputs[id] = added;
                    return true;
                case "outputbufbehaviour":
                    return TryGetId(parameters, "idoutput", out id) && m_outputs.ContainsKey(id);
                case "outputparamset":
                    Output output;
                    string name;
                    if (!TryGetId(parameters, "idoutput", out id) || !m_outputs.TryGetValue(id, out output)
                        || !parameters.TryGetValue("name", out name) || !parameters.TryGetValue("value", out value))
                        return false;
                    return SetOutputParam(output, name, value);
            }
            return false;
        }

        private static bool TryGetId(Dictionary<string, string> parameters, string key, out int id)
        {
            string value;
            id = 0;
            return parameters.TryGetValue(key, out value) && int.TryParse(value, out id);
        }

        private bool SetOutputParam(Output output, string name, string value)
        {
            long now = m_clock.ElapsedMilliseconds;
            switch (name)
            {
                case "pause":
                    bool b_pause;
                    if (!bool.TryParse(value, out b_pause))
                        return false;
                    Advance(output, now);
                    output.m_b_paused = b_pause;
                    return true;
                case "newfilename":
                    // A blank name closes the file; any other name closes it and starts that file.
                    if (!output.m_b_file)
                        return false;
                    Advance(output, now);
                    Close(output);
                    if (value.Trim() != "")
                        Open(output, value, now);
                    return true;
                case "offsetrefresh":
                    return int.TryParse(value, out output.m_offsetRefresh);
            }
            // volume, mute, idlink, ...: kept in the configuration only
            return true;
        }

        /// <summary>Counts the time since the last call when the output records, and writes the silence of it.</summary>
        private void Advance(Output output, long now)
        {
            if (m_b_started && output.m_stream != null && !output.m_b_paused)
            {
                output.m_recordedMs += now - output.m_lastMs;
                if (output.m_unit != null)
                {
                    long units = output.m_recordedMs * m_sampleRate / 1000 / output.m_samplesPerUnit;
                    for (; output.m_units < units; output.m_units++)
                        output.m_stream.Write(output.m_unit, 0, output.m_unit.Length);
                }
            }
            output.m_lastMs = now;
        }

        private void Open(Output output, string fileName, long now)
        {
            output.m_stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            output.m_recordedMs = 0;
            output.m_units = 0;
            output.m_lastOffsetMs = now;
            if (output.m_format == "wav")
            {
                output.m_unit = new byte[2 * output.m_channels];
                output.m_samplesPerUnit = 1;
                WriteWavHeader(output);
            }
            else
            {
                output.m_unit = SilentMp3Frame(output.m_channels, out output.m_samplesPerUnit);
            }
        }

        private void Close(Output output)
        {
            if (output.m_stream == null)
                return;
            if (output.m_format == "wav")
                WriteWavHeader(output);
            output.m_stream.Dispose();
            output.m_stream = null;
        }

        /// <summary>The 44-byte header of 16-bit PCM at the engine's rate, with the sizes of what is written so far.</summary>
        private void WriteWavHeader(Output output)
        {
            int dataBytes = (int)(output.m_units * output.m_unit.Length);
            int blockAlign = 2 * output.m_channels;
            output.m_stream.Seek(0, SeekOrigin.Begin);
            using (BinaryWriter writer = new BinaryWriter(output.m_stream, Encoding.ASCII, true))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + dataBytes);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)output.m_channels);
                writer.Write(m_sampleRate);
                writer.Write(m_sampleRate * blockAlign);
                writer.Write((short)blockAlign);
                writer.Write((short)16);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(dataBytes);
            }
            output.m_stream.Seek(0, SeekOrigin.End);
        }

        /// <summary>
        /// One silent Layer III frame at the engine's rate (lowest bitrate, no padding, zero side
        /// information), or null for a rate MP3 does not have.
        /// </summary>
        private byte[] SilentMp3Frame(int channels, out int samples)
        {
            int index = Array.IndexOf(MP3_RATES, m_sampleRate);
            int version = index / 3;
            samples = version == 0 ? 1152 : 576;
            if (index < 0)
                return null;
            byte[] frame = new byte[version == 0 ? 144 * 32000 / m_sampleRate : 72 * 8000 / m_sampleRate];
            frame[0] = 0xFF;
            frame[1] = new byte[] { 0xFB, 0xF3, 0xE3 }[version];
            frame[2] = (byte)(0x10 | (index % 3) << 2);
            frame[3] = (byte)(channels == 1 ? 0xC0 : 0x00);
            return frame;
        }

        private void OnTick(object state)
        {
            List<KeyValuePair<int, long>> offsets = new List<KeyValuePair<int, long>>();
            try
            {
                lock (m_outputs)
                {
                    if (!m_b_started)
                        return;
                    long now = m_clock.ElapsedMilliseconds;
                    foreach (KeyValuePair<int, Output> pair in m_outputs)
                    {
                        Output output = pair.Value;
                        Advance(output, now);
                        if (output.m_stream != null && output.m_offsetRefresh > 0 && now - output.m_lastOffsetMs >= output.m_offsetRefresh)
                        {
                            output.m_lastOffsetMs = now;
                            offsets.Add(new KeyValuePair<int, long>(pair.Key, output.m_recordedMs));
                        }
                    }
                }
                foreach (KeyValuePair<int, long> offset in offsets)
                {
                    FlexArgList args = new FlexArgList();
                    args.Add("id", offset.Key.ToString());
                    args.Add("value", offset.Value.ToString());
                    ToHost(delegate { RaiseEvent("output.offset", args, "Recorded milliseconds of the output"); });
                }
            }
            catch (Exception e)
            {
                ToHost(delegate { RaiseError(e.Message, "Error while writing the file outputs"); });
            }
        }

        /// <summary>Runs a report to the host on the host's thread when the host is a window, while started.</summary>
        private void ToHost(MethodInvoker report)
        {
            if (!m_b_started)
                return;
            Control host = m_iFlexPlugIn as Control;
            if (host != null && host.IsHandleCreated)
                host.BeginInvoke((MethodInvoker)delegate { if (m_b_started) report(); });
            else
                report();
        }

        /// <summary>Input and output buffer events are kept in the configuration; the stand-in has no buffers to report on.</summary>
        public bool IOEnableBufferEvent(int id, string bufferEvent, bool b_enable)
        {
            lock (m_outputs)
            {
                m_ioConfiguration.Add("[bufferevent id=" + id + " name=" + bufferEvent + " enable=" + b_enable.ToString().ToLower() + "/]");
            }
            return true;
        }

        public bool IOSerializeToFile(string fileName)
        {
            lock (m_outputs)
            {
                File.WriteAllLines(fileName, m_ioConfiguration);
            }
            return true;
        }

        #endregion

        #region Devices

        /// <summary>Writes the device list: the stand-in device with one input and one output line.</summary>
        public bool IODevicesSerializeToFile(string fileName)
        {
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(fileName, settings))
                {
                    writer.WriteStartElement("iodevicelist");
                    writer.WriteStartElement("device");
                    writer.WriteAttributeString("name", DEVICE_NAME);
                    foreach (string[] line in new string[][] { new string[] { "input", "Line in" }, new string[] { "output", "Line out" } })
                    {
                        writer.WriteStartElement(line[0]);
                        writer.WriteAttributeString("name", line[1]);
                        writer.WriteAttributeString("apitype", "2");
                        writer.WriteAttributeString("channels", "2");
                        writer.WriteAttributeString("samplerates", string.Join(" ", SAMPLE_RATES));
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Reads a device list written by IODevicesSerializeToFile; null when the file is missing.</summary>
        public IODeviceList IODevicesDeSerializeFromFile(string fileName)
        {
            if (!File.Exists(fileName))
                return null;
            IODeviceList list = new IODeviceList();
            XPathNodeIterator devices = new XPathDocument(fileName).CreateNavigator().Select("iodevicelist/device");
            while (devices.MoveNext())
            {
                IODevice device = new IODevice(XML.GetAttributeString(devices, "name", ""));
                ReadLines(devices.Current.Select("input"), device.InputList);
                ReadLines(devices.Current.Select("output"), device.OutputList);
                list.Add(device);
            }
            return list;
        }

        private static void ReadLines(XPathNodeIterator lines, List<IOLine> lineList)
        {
            while (lines.MoveNext())
            {
                int[] rates = Array.ConvertAll(XML.GetAttributeString(lines, "samplerates", "").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), int.Parse);
                lineList.Add(new IOLine(XML.GetAttributeString(lines, "name", ""), XML.GetAttributeInt(lines, "apitype", 0), XML.GetAttributeInt(lines, "channels", 0), rates));
            }
        }

        #endregion

        #region APF (audio processing blocks: kept, not run)

        public bool ApfBlockInterfaceAdd(int blockType, string dll, string function)
        {
            m_apfConfiguration.Add("[blockinterfaceadd," + blockType + "," + dll + "," + function + "]");
            return true;
        }

        public bool ApfDeSerializeConfiguration(string configuration)
        {
            m_apfConfiguration.Add(configuration);
            return true;
        }

        public bool ApfBlockSetParam(int blockId, string name, string value)
        {
            m_apfConfiguration.Add("[blockparamset," + blockId + "," + name + "," + value + "]");
            return true;
        }

        public bool ApfBlockLinkAddWithBuffer(int bufferId, int sourceBlock, int sourcePin, int destinationBlock, int destinationPin, int channels)
        {
            m_apfConfiguration.Add("[linkadd," + bufferId + "," + sourceBlock + "," + sourcePin + "," + destinationBlock + "," + destinationPin + "," + channels + "]");
            return true;
        }

        public bool ApfSerializeToFile(string fileName)
        {
            File.WriteAllLines(fileName, m_apfConfiguration);
            return true;
        }

        #endregion
    }
}
