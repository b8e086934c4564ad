/*
 * Tests the session, recording and marker classes by saving session files into a temporary
 * directory and reading them back, and tests the recorder window's state switch by setting its
 * private fields through reflection. Every object made here reports to the same Host, whose error
 * list the tests can check afterwards. xUnit creates a new instance for each test, so the
 * constructor gives each test its own directory and Dispose removes it. The state tests cannot see
 * which branch ran, so they read it from the timer and field values that each branch leaves
 * behind.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using tuclib.src;
using Xunit;

namespace TReX.Tests
{
    /// <summary>
    /// The tuclib stand-ins as the library and the recorder use them: markers and times in the
    /// session file, and the recording state names (run under Xvfb).
    /// </summary>
    public class TuclibTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format (32 hex digits, no hyphens) gives each test instance its own
        /// directory, so tests never share or overwrite session files.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "trex_tuclib_" + Guid.NewGuid().ToString("N"));

        /// <summary>A timeline host that keeps the errors.</summary>
        private class Host : ITimeLine
        {
            /// <summary>
            /// Every message is kept, so a test can assert that nothing was reported while saving
            /// or reading.
            /// </summary>
            public List<string> Errors = new List<string>();
            public void Error(Exception exc) { Errors.Add(exc.Message); }
            public void Error(string err, string info) { Errors.Add(err + ": " + info); }
        }

        /// <summary>
        /// Passed to every Session, MarkerList, filter and timeline that a test creates, so all
        /// their errors land in one list.
        /// </summary>
        private readonly Host m_host = new Host();

        public TuclibTests()
        {
            // Created before any test saves, because the session files are written into this
            // directory.
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            // Errors during cleanup are swallowed, so a failed delete never turns a passing test
            // into a failing one.
            try { Directory.Delete(m_dir, true); } catch { }
        }

        private Session NewSession(string name)
        {
            // FirstRecording expects the recording list of this one-channel session to hold a
            // Recording at index 0.
            Session session = new Session(m_host, new[] { "Channel 1" });
            session.SessionFile = Path.Combine(m_dir, name);
            return session;
        }

        private static Recording FirstRecording(Session session)
        {
            // The cast throws if the first item is not a Recording, which fails the test at this
            // point.
            return (Recording)session.RecordingList[0];
        }

        [Fact]
        public void MarkersOfARecordingSurviveSessionSaveAndRead()
        {
            Session session = NewSession("markers.xml");
            Recording recording = FirstRecording(session);
            DateTime start = new DateTime(2024, 3, 7, 9, 5, 3, 250);
            // The name and info contain the XML characters '<' and '&' to check they come back
            // unchanged. The offset of 1 min 5.125 s checks that milliseconds survive the round
            // trip.
            recording.MarkerList.Add("User", "7", "Chapter <1>", "a & b", start.AddSeconds(65), new TimeSpan(0, 0, 1, 5, 125), true);
            // Null ID and null info check that missing values read back as null, not as empty
            // strings. The offset of 1 day 2 h checks that spans over a day survive.
            recording.MarkerList.Add("TReX", null, "Stop", null, start.AddHours(26), new TimeSpan(1, 2, 0, 0, 0), false);
            Assert.True(session.Save());

            // The third argument true reads the markers. The check at the end reads the same file
            // with false and expects no markers.
            Session read = new Session(m_host, session.SessionFile, true);
            Marker[] markers = FirstRecording(read).MarkerList.ToArray();

            // The markers must come back in the order they were added.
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
            // The start is 22:00 and the span is 1 day 2:03:04, so the stop falls two midnights
            // later.
            recording.StartDateTime = new DateTime(2024, 3, 7, 22, 0, 0);
            recording.StopDateTime = recording.StartDateTime + new TimeSpan(1, 2, 3, 4);
            // The expected duration is stop minus start minus the pause: 26:03:04 − 0:01:00 =
            // 26:02:04. DurationString counts whole hours instead of showing a day part.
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
            // The file has only a start date and time, with no stop or duration, so the duration
            // must read as zero.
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
            // the list passed in, not in time order
            MarkerList markers = new MarkerList(m_host);
            // The extra 700 ms checks that the split time is cut to whole seconds: the first stop
            // is exactly start + 5 h and the second start is "14:05:03".
            markers.Add("TReX", null, "Pause", null, start.AddHours(5).AddMilliseconds(700), TimeSpan.FromHours(5), true);
            markers.Add("User", null, "hidden", null, start.AddMinutes(1), TimeSpan.FromMinutes(1), true);
            markers.Add("TReX", null, "Start recording", null, start, TimeSpan.Zero, true);

            // the marker filter of the timeline decides which markers are shown
            MarkerFilterList filter = new MarkerFilterList(m_host);
            // Hiding "User" markers leaves only "Start recording" and "Pause" to split at, so the
            // marker at one minute is ignored.
            filter.SetShown("User", false);
            TimeLine timeLine = new TimeLine();
            timeLine.Initialize(m_host);
            timeLine.MarkerFilterList = filter;
            timeLine.MarkerList = markers;

            SessionItemList split = new SessionItemList(m_host, null);
            // Two shown markers give two recordings: one from the start to the pause, and one from
            // the pause onwards.
            Assert.True(recording.SplitByMarkerList(markers, split));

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

        private static T Field<T>(FrmTReXRec form, string name)
        {
            // GetField returns null for a wrong name, so a misspelt field fails with a
            // NullReferenceException.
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
                // 123 differs from 500, so the interval check below can tell a branch that sets
                // 500 ("start") from one that leaves it ("restart").
                recordTimer.Interval = 123;
                recordTimer.Enabled = true;
                pauseTimer.Enabled = true;
                // A nonzero value lets the check below tell the branch that resets it to 0
                // ("idle") from one that leaves it ("stop").
                SetField(form, "m_referenceMS", 5.0);
                // Setting the starting state directly skips any transition logic, so only the call
                // under test runs.
                SetField(form, "m_recordingState", from);
                try
                {
                    // The return value is ignored; only the timers and fields that the branch sets
                    // are read afterwards.
                    form.SetRecordingStateDirect(state);
                }
                catch (NullReferenceException)
                {
                    // the branch goes on into the parts of the recorder this window has not got
                }
                // Read after the call even when it threw part-way, because each branch sets these
                // values first.
                bool recording = recordTimer.Enabled;
                bool pausing = pauseTimer.Enabled;
                double referenceMS = Field<double>(form, "m_referenceMS");
                int interval = recordTimer.Interval;
                // Both timers are turned off before the window is disposed, so neither keeps
                // running.
                recordTimer.Enabled = false;
                pauseTimer.Enabled = false;

                // Both timers off means a stop: the reference time being 0 gives "idle", while 5.0
                // still in place gives "stop".
                if (!recording && !pausing)
                    return referenceMS == 0 ? "idle" : "stop";
                // Only the record timer on means recording: an interval of 500 gives "start",
                // while 123 left in place gives "restart".
                if (recording && !pausing)
                    return interval == 500 ? "start" : "restart";
                return !recording && pausing ? "pause" : "none";
            }
        }

        /// <summary>
        /// The name is joined into both sides of the assertion, so a failing row shows which state
        /// name went wrong.
        /// </summary>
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

        /// <summary>
        /// A manual pause (RS_PAUSING) followed by the VOX speech state (STATE_ANALYZE) must be
        /// refused.
        /// </summary>
        [Fact]
        public void VoxSpeechDoesNotResumeAManualPause()
        {
            using (FrmTReXRec form = new FrmTReXRec())
            {
                SetField(form, "m_recordingState", RECORDING_STATE.RS_PAUSING);
                // refused at once, before the recording would go on
                Assert.False(form.SetRecordingStateDirect(RECORDING_STATE.STATE_ANALYZE));
                // The record timer is turned off before the window is disposed, as in Branch.
                Field<System.Windows.Forms.Timer>(form, "m_recordTimer").Enabled = false;
            }
        }
    }
}
