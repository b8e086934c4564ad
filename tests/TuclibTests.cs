using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.XPath;
using tuclib.src;
using Xunit;

namespace TReX.Tests
{
    /// <summary>
    /// The tuclib stand-ins as the library and the recorder use them: markers and times in the
    /// session file, the message box, and the recording state names (run under Xvfb).
    /// </summary>
    public class TuclibTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "trex_tuclib_" + Guid.NewGuid().ToString("N"));

        /// <summary>A timeline host that keeps the errors.</summary>
        private class Host : ITimeLine
        {
            public List<string> Errors = new List<string>();
            public void Error(Exception exc) { Errors.Add(exc.Message); }
            public void Error(string err, string info) { Errors.Add(err + ": " + info); }
        }

        private readonly Host m_host = new Host();

        public TuclibTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(m_dir, true); } catch { }
        }

        private Session NewSession(string name)
        {
            Session session = new Session(m_host, new[] { "Channel 1" });
            session.SessionFile = Path.Combine(m_dir, name);
            return session;
        }

        private static Recording FirstRecording(Session session)
        {
            return (Recording)session.RecordingList[0];
        }

        [Fact]
        public void MarkersOfARecordingSurviveSessionSaveAndRead()
        {
            Session session = NewSession("markers.xml");
            Recording recording = FirstRecording(session);
            DateTime start = new DateTime(2024, 3, 7, 9, 5, 3, 250);
            recording.MarkerList.Add("User", "7", "Chapter <1>", "a & b", start.AddSeconds(65), new TimeSpan(0, 0, 1, 5, 125), true);
            recording.MarkerList.Add("TReX", null, "Stop", null, start.AddHours(26), new TimeSpan(1, 2, 0, 0, 0), false);
            Assert.True(session.Save());

            Session read = new Session(m_host, session.SessionFile, true);
            Marker[] markers = FirstRecording(read).MarkerList.ToArray();

            Assert.Equal(2, markers.Length);
            Assert.Equal("User", markers[0].Type);
            Assert.Equal("7", markers[0].ID);
            Assert.Equal("Chapter <1>", markers[0].Name);
            Assert.Equal("a & b", markers[0].Info);
            Assert.Equal(start.AddSeconds(65), markers[0].DateTime);
            Assert.Equal(new TimeSpan(0, 0, 1, 5, 125), markers[0].TimeOffset);
            Assert.Equal("TReX", markers[1].Type);
            Assert.Null(markers[1].ID);
            Assert.Null(markers[1].Info);
            Assert.Equal(start.AddHours(26), markers[1].DateTime);
            Assert.Equal(new TimeSpan(1, 2, 0, 0, 0), markers[1].TimeOffset);
            Assert.Empty(m_host.Errors);

            // read without markers
            Assert.Equal(0, FirstRecording(new Session(m_host, session.SessionFile, false)).MarkerList.Count);
        }

        [Fact]
        public void RecordingTimeBeyondADayReadsBackAsWritten()
        {
            Session session = NewSession("duration.xml");
            Recording recording = FirstRecording(session);
            recording.StartDateTime = new DateTime(2024, 3, 7, 22, 0, 0);
            recording.StopDateTime = recording.StartDateTime + new TimeSpan(1, 2, 3, 4);
            recording.PauseSubtractSeconds = 60;
            Assert.True(session.Save());

            Recording read = FirstRecording(new Session(m_host, session.SessionFile, false));

            Assert.Equal(new TimeSpan(1, 2, 2, 4), read.Duration);
            Assert.Equal("26:02:04", read.DurationString);
        }

        [Fact]
        public void MissingRecordingTimeReadsAsZero()
        {
            string file = Path.Combine(m_dir, "old.xml");
            File.WriteAllText(file, "<sessionlist><session sessionfile=\"old.xml\"><recordinglist><recording>"
                + "<startdate>2024-03-07</startdate><starttime>9:05:03</starttime></recording></recordinglist></session></sessionlist>");

            Recording read = FirstRecording(new Session(m_host, file, true));

            Assert.Equal(TimeSpan.Zero, read.Duration);
            Assert.Equal("0:00:00", read.DurationString);
        }

        [Fact]
        public void SplitRecordingsStartAtTheDateAndTimeOfTheShownMarkers()
        {
            Recording recording = FirstRecording(NewSession("split.xml"));
            DateTime start = new DateTime(2024, 3, 7, 9, 5, 3);
            recording.MarkerList.Add("TReX", null, "Start recording", null, start, TimeSpan.Zero, true);
            recording.MarkerList.Add("User", null, "hidden", null, start.AddMinutes(1), TimeSpan.FromMinutes(1), true);
            recording.MarkerList.Add("TReX", null, "Pause", null, start.AddHours(5).AddMilliseconds(700), TimeSpan.FromHours(5), true);

            // the marker filter of the timeline decides which markers are shown
            MarkerFilterList filter = new MarkerFilterList(m_host);
            filter.SetShown("User", false);
            TimeLine timeLine = new TimeLine();
            timeLine.Initialize(m_host);
            timeLine.MarkerFilterList = filter;
            timeLine.MarkerList = recording.MarkerList;

            SessionItemList split = new SessionItemList(m_host, null);
            Assert.True(recording.SplitByMarkerList(recording.MarkerList, split));

            Assert.Equal(2, split.Count);
            Recording first = (Recording)split[0];
            Recording second = (Recording)split[1];
            Assert.Equal(start, DateTime.Parse(first.Start.Date + " " + first.Start.Time, CultureInfo.InvariantCulture));
            Assert.Equal(start.AddHours(5), DateTime.Parse(first.Stop.Date + " " + first.Stop.Time, CultureInfo.InvariantCulture));
            Assert.Equal("9:05:03", first.Start.Time);
            Assert.Equal("14:05:03", second.Start.Time);
            Assert.Equal("2024-03-07", second.Start.Date);
            Assert.Equal(2, first.MarkerList.Count);
        }

        [Fact]
        public void MarkerBackupFileIsWrittenOnlyWhileLoggingIsOn()
        {
            string file = Path.Combine(m_dir, "session.xml.markers");
            TimeLine timeLine = new TimeLine();
            timeLine.Initialize(m_host);
            timeLine.EnableLogging(file, Session.XPATH_MARKERLIST);
            timeLine.MarkerAdd(new Marker(m_host, "User", null, "first", null, DateTime.Now, TimeSpan.FromSeconds(3), true));
            timeLine.EnableLogging(null, null);
            timeLine.MarkerAdd(new Marker(m_host, "User", null, "second", null, DateTime.Now, TimeSpan.FromSeconds(4), true));

            // read as Session.Read reads a markerlist node
            XPathNodeIterator iter = new XPathDocument(file).CreateNavigator().Select(Session.XPATH_MARKERLIST);
            Assert.True(iter.MoveNext());
            MarkerList backup = new MarkerList(m_host);
            backup.Read(iter);

            Assert.Equal(new[] { "first" }, backup.Select(m => m.Name).ToArray());
            Assert.Equal(2, timeLine.MarkerList.Count);
        }

        /// <summary>Shows the box modally as TReX.Message does, lets act run on it once shown, and gives its result.</summary>
        private static DialogResult Show(FrmMessage frm, Action<FrmMessage> act)
        {
            frm.Shown += delegate { frm.BeginInvoke((MethodInvoker)delegate { act(frm); }); };
            frm.ShowDialog();
            return frm.DialogResult;
        }

        private static Button VisibleButton(FrmMessage frm, string text)
        {
            return AllControls(frm).OfType<Button>().Single(b => b.Visible && b.Text == text);
        }

        private static IEnumerable<Control> AllControls(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control c in AllControls(child))
                    yield return c;
            }
        }

        [Fact]
        public void UppercaseInputKeepsLettersAndDigitsOnly()
        {
            FrmMessage frm = new FrmMessage("Name", "Enter the name", "Give input", 0, 0);
            frm.SetInterface(MESSAGE_TYPE.INPUT, BUTTON_TYPE.OK_CANCEL, "ab-1", true, null);
            string preset = null;

            DialogResult result = Show(frm, f =>
            {
                TextBox input = AllControls(f).OfType<TextBox>().Single();
                preset = input.Text;
                input.Text = "x y_z9é";
                VisibleButton(f, "OK").PerformClick();
            });

            Assert.Equal("AB1", preset);
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("XYZ9É", frm.Input);
        }

        [Fact]
        public void InputRefusesCharactersOutsideTheAllowedOnes()
        {
            FrmMessage frm = new FrmMessage("Seconds", "", "Give input", 300, 150);
            frm.SetInterface(MESSAGE_TYPE.INPUT, BUTTON_TYPE.OK_CANCEL, null, false, new List<char>("0123456789"));

            DialogResult result = Show(frm, f =>
            {
                AllControls(f).OfType<TextBox>().Single().Text = "1a2-3";
                VisibleButton(f, "Cancel").PerformClick();
            });

            Assert.Equal(DialogResult.Cancel, result);
            Assert.Equal("123", frm.Input);
        }

        [Fact]
        public void PasswordIsMaskedAndAnsweredWithOK()
        {
            FrmMessage frm = new FrmMessage("Please enter the password !", "", "Give input", 0, 0);
            frm.SetInterface(MESSAGE_TYPE.PASSWORD, BUTTON_TYPE.OK_CANCEL, null, false, null);
            char mask = '\0';

            DialogResult result = Show(frm, f =>
            {
                TextBox input = AllControls(f).OfType<TextBox>().Single();
                mask = input.PasswordChar;
                input.Text = "s3cret!";
                VisibleButton(f, "OK").PerformClick();
            });

            Assert.NotEqual('\0', mask);
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("s3cret!", frm.Input);
        }

        [Fact]
        public void QuestionsShowTheirButtonsAndAnswerWithThem()
        {
            FrmMessage frm = new FrmMessage("Exit T-ReX ?", "Are you sure ?", "Question", 340, 220);
            frm.SetInterface(MESSAGE_TYPE.MESSAGE, BUTTON_TYPE.YES_NO_CANCEL, null, false, null);
            string[] buttons = null;

            DialogResult result = Show(frm, f =>
            {
                buttons = AllControls(f).OfType<Button>().Where(b => b.Visible).Select(b => b.Text).OrderBy(t => t).ToArray();
                VisibleButton(f, "No").PerformClick();
            });

            Assert.Equal(new[] { "Cancel", "No", "Yes" }, buttons);
            Assert.Equal(DialogResult.No, result);
            Assert.Null(frm.Input);
            Assert.Empty(AllControls(frm).OfType<TextBox>().Where(t => t.Visible));
        }

        private static T Field<T>(FrmTReXRec form, string name)
        {
            return (T)typeof(FrmTReXRec).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static void SetField(FrmTReXRec form, string name, object value)
        {
            typeof(FrmTReXRec).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, value);
        }

        /// <summary>
        /// Runs SetRecordingStateDirect(state) from the state 'from' on a bare recorder window and
        /// tells the branch it took by its timers and times: each branch first sets them.
        /// </summary>
        private static string Branch(RECORDING_STATE state, RECORDING_STATE from)
        {
            using (FrmTReXRec form = new FrmTReXRec())
            {
                System.Windows.Forms.Timer recordTimer = Field<System.Windows.Forms.Timer>(form, "m_recordTimer");
                System.Windows.Forms.Timer pauseTimer = Field<System.Windows.Forms.Timer>(form, "m_pauseTimer");
                recordTimer.Interval = 123;
                recordTimer.Enabled = true;
                pauseTimer.Enabled = true;
                SetField(form, "m_referenceMS", 5.0);
                SetField(form, "m_recordingState", from);
                try
                {
                    form.SetRecordingStateDirect(state);
                }
                catch (NullReferenceException)
                {
                    // the branch goes on into the parts of the recorder this window has not got
                }
                bool recording = recordTimer.Enabled;
                bool pausing = pauseTimer.Enabled;
                double referenceMS = Field<double>(form, "m_referenceMS");
                int interval = recordTimer.Interval;
                recordTimer.Enabled = false;
                pauseTimer.Enabled = false;

                if (!recording && !pausing)
                    return referenceMS == 0 ? "idle" : "stop";
                if (recording && !pausing)
                    return interval == 500 ? "start" : "restart";
                return !recording && pausing ? "pause" : "none";
            }
        }

        [Theory]
        [InlineData("RECORDING_STOPPED", RECORDING_STATE.RECORDING_STOPPED, "idle")]      // start-up
        [InlineData("RS_IDLE", RECORDING_STATE.RS_IDLE, "idle")]
        [InlineData("STATE_IDLE", RECORDING_STATE.STATE_IDLE, "idle")]
        [InlineData("RECORDING_IDLE", RECORDING_STATE.RECORDING_IDLE, "idle")]
        [InlineData("RECORDING_STOPPING", RECORDING_STATE.RECORDING_STOPPING, "stop")]     // TCCP, web and keyboard
        [InlineData("RS_TO_BE_IDLE", RECORDING_STATE.RS_TO_BE_IDLE, "stop")]          // closing the window
        [InlineData("STATE_DEMO", RECORDING_STATE.STATE_DEMO, "stop")]             // the demo limit
        [InlineData("RECORDING_STOP", RECORDING_STATE.RECORDING_STOP, "stop")]
        [InlineData("RECORDING_STARTING", RECORDING_STATE.RECORDING_STARTING, "start")]
        [InlineData("RS_RECORDING", RECORDING_STATE.RS_RECORDING, "start")]
        [InlineData("STATE_RECORD", RECORDING_STATE.STATE_RECORD, "start")]
        [InlineData("RECORDING_PAUSING", RECORDING_STATE.RECORDING_PAUSING, "pause")]
        [InlineData("RS_PAUSING", RECORDING_STATE.RS_PAUSING, "pause")]
        [InlineData("STATE_PAUSE", RECORDING_STATE.STATE_PAUSE, "pause")]
        [InlineData("STATE_WAIT", RECORDING_STATE.STATE_WAIT, "pause")]            // VOX silence
        [InlineData("STATE_ANALYZE", RECORDING_STATE.STATE_ANALYZE, "restart")]       // VOX speech
        public void EachStateNameReachesTheBranchItsCallerMeans(string name, RECORDING_STATE state, string branch)
        {
            // from a running recording, so that start, pause and restart stop at their checks
            Assert.Equal(branch + " " + name, Branch(state, RECORDING_STATE.RECORDING_START) + " " + name);
        }

        [Fact]
        public void VoxSpeechDoesNotResumeAManualPause()
        {
            using (FrmTReXRec form = new FrmTReXRec())
            {
                SetField(form, "m_recordingState", RECORDING_STATE.RS_PAUSING);
                // refused at once, before the recording would go on
                Assert.False(form.SetRecordingStateDirect(RECORDING_STATE.STATE_ANALYZE));
                Field<System.Windows.Forms.Timer>(form, "m_recordTimer").Enabled = false;
            }
        }
    }
}
