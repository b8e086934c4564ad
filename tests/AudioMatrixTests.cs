using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.XPath;
using FlexInterop;
using FlexPlugIn;
using Xunit;

namespace TReX.Tests
{
    public class AudioMatrixTests
    {
        /// <summary>Takes the engine's events the way FrmTReXRec.FlexPlugInEvent keeps the recording time: the highest offset.</summary>
        private class OffsetHost : IFlexPlugIn
        {
            public int m_recordingTime;
            public string m_error;

            public bool FlexPlugInEvent(FlexPlugInBase flexPlugIn, string pluginEvent, FlexArgList eventArgs, string info)
            {
                if (pluginEvent == "output.offset")
                {
                    int offset = int.Parse(eventArgs.GetArgValue("value"));
                    lock (this)
                    {
                        m_recordingTime = Math.Max(m_recordingTime, offset);
                    }
                }
                return true;
            }

            public bool FlexPlugInError(FlexPlugInBase flexPlugIn, string pluginError, string info)
            {
                m_error = pluginError;
                return true;
            }
        }

        private static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), "audiomatrix_" + Guid.NewGuid().ToString("N") + extension);
        }

        /// <summary>The two file outputs of one channel as FrmTReXRec.InitializeAudioMatrix adds them.</summary>
        private static string ChannelOutputs(string format)
        {
            string command = "";
            foreach (int id in new int[] { 101, 6001 })
            {
                command += "[outputadd idoutput=" + id + " idlink=0 channels=1 type=file filename=\"\" format=" + format + " bitrate=128 quality=5000 priority=1 resamplerate=16000/]"
                    + "[outputparamset idoutput=" + id + " name=offsetrefresh value=100/]";
            }
            return command;
        }

        [Fact]
        public void IOCommands_RecorderOutputsAreTaken_AnUnclosedOrUnknownOneIsRefused()
        {
            FlexPlugInAudioMatrix matrix = new FlexPlugInAudioMatrix(null);
            Assert.True(matrix.IODeSerializeConfiguration(ChannelOutputs("mp3")));
            Assert.True(matrix.IODeSerializeConfiguration("[outputparamset idoutput=6001 name=idlink value=13/]"));

            Assert.False(matrix.IODeSerializeConfiguration("[outputparamset idoutput=101 name=pause value=true"));
            Assert.False(matrix.IODeSerializeConfiguration("[outputparamset idoutput=102 name=pause value=true/]"));
            matrix.Dispose();
        }

        [Fact]
        public void FileOutput_CountsUnpausedTimeOnly_AndWritesThatMuchSilence()
        {
            OffsetHost host = new OffsetHost();
            FlexPlugInAudioMatrix matrix = new FlexPlugInAudioMatrix(host);
            matrix.Init(16, 16000, 4, 256, 1);
            Assert.True(matrix.IODeSerializeConfiguration(ChannelOutputs("wav")));
            matrix.Start();
            string file = TempFile(".wav");

            // Recording, pause, resume, stop as RecordingGo and PauseChannel send them.
            Stopwatch unpaused = Stopwatch.StartNew();
            Assert.True(matrix.IODeSerializeConfiguration("[outputparamset idoutput=101 name=newfilename value=\"" + file + "\"/]"));
            Thread.Sleep(600);
            Assert.True(matrix.IODeSerializeConfiguration("[outputparamset idoutput=101 name=pause value=true/]"));
            unpaused.Stop();
            Thread.Sleep(1000);
            unpaused.Start();
            Assert.True(matrix.IODeSerializeConfiguration("[outputparamset idoutput=101 name=pause value=false/]"));
            Thread.Sleep(600);
            Assert.True(matrix.IODeSerializeConfiguration("[outputparamset idoutput=101 name=pause value=false/][outputparamset idoutput=101 name=newfilename value=\" \"/]"));
            unpaused.Stop();
            matrix.DeInit(false);

            byte[] wav = File.ReadAllBytes(file);
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
            Assert.Equal(wav.Length - 44, BitConverter.ToInt32(wav, 40));
            long writtenMs = (wav.Length - 44) / 2 * 1000 / 16000;
            Assert.InRange(writtenMs, unpaused.ElapsedMilliseconds - 150, unpaused.ElapsedMilliseconds + 150);
            Assert.InRange(host.m_recordingTime, writtenMs - 400, writtenMs);
            Assert.Null(host.m_error);
            File.Delete(file);
        }

        [Fact]
        public void DeviceList_ShippedInputLine_IsTakenApartAndCheckedLikeTheRecorderDoes()
        {
            string file = TempFile(".xml");
            FlexPlugInAudioMatrix matrix = new FlexPlugInAudioMatrix(null, null);
            Assert.True(matrix.IODevicesSerializeToFile(file));
            IODeviceList deviceList = matrix.IODevicesDeSerializeFromFile(file);
            File.Delete(file);
            Assert.Null(matrix.IODevicesDeSerializeFromFile(file));

            XPathNavigator config = new XPathDocument(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "trex_config.xml")).CreateNavigator();
            string input1 = config.SelectSingleNode("trex/flexgui/global/variable[@name='input1']").Value;
            Assert.Contains(input1, deviceList.FormatLineList(true));

            string deviceName, lineName;
            int apitype, channels;
            Assert.True(deviceList.DeFormatLine(true, input1, out deviceName, out lineName, out apitype, out channels));
            Assert.Equal(2, channels);

            // FrmTReXRec.CheckInputs: the named line of the named device must support the sample rate.
            IOLine line = deviceList.Single(d => d.Name == deviceName).InputList.Single(l => l.Name == lineName);
            Assert.True(line.SupportsFrequency(16000));
            Assert.False(line.SupportsFrequency(12000));
            Assert.False(deviceList.DeFormatLine(false, input1, out deviceName, out lineName, out apitype, out channels));
        }

        [Fact]
        public void SessionWithoutOptionalNodes_ReadsTheDefaults()
        {
            string file = TempFile(".txs");
            File.WriteAllText(file, "<sessionlist><session><recordinglist><recording><tracklist><track/></tracklist></recording></recordinglist></session></sessionlist>");

            Session read = new Session(null, file, false);
            Recording back = (Recording)read.RecordingList[0];
            Assert.Null(back.Start.Date);
            Assert.Null(((Track)back.TrackList[0]).Name);
            File.Delete(file);
        }
    }
}
