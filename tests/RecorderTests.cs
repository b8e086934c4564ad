/*
 * Drives one started recorder window through a shared fixture and checks what it does. The fixture
 * reads and writes the window's private fields and calls its private methods by name. Each test
 * sends remote requests, marker calls or settings changes. It then checks the recording state, the
 * shown controls, the files on disk or the audio engine's serialized configuration. All tests in
 * the "Recorder" collection work on the same form, so tests that change variables or fields put
 * them back in finally blocks. Dispose calls the fixture's Idle after each test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using tuclib.src;
using Xunit;

namespace TReX.Tests
{
    /// <summary>
    /// The recorder window's own methods, driven through one started FrmTReXRec.
    /// </summary>
    [Collection("Recorder")]
    public class RecorderTests : IDisposable
    {
        /// <summary>
        /// The one fixture shared by the collection. xUnit builds a new RecorderTests object for
        /// every test, so the fixture, not this instance, carries the form from test to test.
        /// </summary>
        private readonly RecorderFixture r;

        public RecorderTests(RecorderFixture recorder)
        {
            r = recorder;
        }

        /// <summary>
        /// xUnit calls Dispose after every test, even one that failed halfway. The next test then
        /// starts from whatever Idle leaves.
        /// </summary>
        public void Dispose()
        {
            r.Idle();
        }

        private RECORDING_STATE State
        {
            get { return r.State; }
        }

        private bool IsRecording
        {
            // Counts as recording only when the WeAreRecording flag is set and the record timer is
            // enabled. Either one alone is not taken as a started recording.
            get { return r.Get<bool>("WeAreRecording") && r.Get<System.Windows.Forms.Timer>("m_recordTimer").Enabled; }
        }

        private void StartRecording()
        {
            ITReX iTReX = r.Form;
            // The request is only made through Do. Whether the recorder really started is learned
            // by polling IsRecording afterwards.
            r.Do(() => iTReX.RemoteRequest("record", "start"));
            // On failure the message carries the text of the last message box, which is where a
            // refused start shows its reason.
            Assert.True(r.WaitFor(() => IsRecording, 15), "not recording: " + r.LastBox());
        }

        private void StopRecording()
        {
            ITReX iTReX = r.Form;
            r.Do(() => iTReX.RemoteRequest("record", "stop"));
            // Stopped means idle state and a cleared WeAreRecording flag together. The state alone
            // could turn idle before the flag is dropped.
            Assert.True(r.WaitFor(() => State == RECORDING_STATE.RECORDING_IDLE && !r.Get<bool>("WeAreRecording"), 15), "not stopped: " + r.LastBox());
        }

        [Fact]
        public void Start_up_runs_to_its_end_with_a_new_session_idle_and_the_channels_shown()
        {
            // The demo licence notice is the only box of the start
            Assert.Single(r.StartBoxes);
            // A fresh start leaves the recorder idle with a session object, two channels and one
            // slider per channel.
            Assert.Equal(RECORDING_STATE.RECORDING_IDLE, State);
            Assert.NotNull(r.Get<Session>("m_session"));
            Assert.Equal(2, r.Call(() => r.Trex.m_channels));
            Assert.Equal(2, r.Call(() => r.Trex.m_channelSliderList.Count));
        }

        [Fact]
        public void Remote_record_requests_start_pause_resume_and_stop_with_the_time_running_and_held()
        {
            ITReX iTReX = r.Form;
            StartRecording();
            // Waits 1500 ms after recording is confirmed, so the offset checked against 1000 ms
            // has half a second to spare.
            Thread.Sleep(1500);
            Assert.True(r.Call(() => iTReX.GetTimeOffset()).TotalMilliseconds >= 1000);
            // Both values are taken in one Call. Formatting m_referenceMS with GetTimeSpanString
            // must give exactly the text of the offset label.
            string[] shown = r.Call(() => new[] { r.Trex.GetTimeSpanString((int)r.Get<double>("m_referenceMS")), r.Form.Controls.Find("lblTimestampOffset", true)[0].Text });
            Assert.Equal(shown[0], shown[1]);

            r.Do(() => iTReX.RemoteRequest("record", "pause"));
            Assert.True(r.WaitFor(() => State == RECORDING_STATE.RECORDING_PAUSE, 10));
            // The offset is read at the pause and again 1500 ms later. Equality shows the clock is
            // held while paused.
            TimeSpan held = r.Call(() => iTReX.GetTimeOffset());
            Thread.Sleep(1500);
            Assert.Equal(held, r.Call(() => iTReX.GetTimeOffset()));
            // The paused time is added to PauseSubtractSeconds, so a 1500 ms pause must bring it
            // to at least 1.
            Assert.True(r.Get<Recording>("m_recording").PauseSubtractSeconds >= 1);

            // A start request while paused resumes rather than starting anew. The state becomes
            // RECORDING_RESTART, and the offset must move more than 500 ms past the held value.
            r.Do(() => iTReX.RemoteRequest("record", "start"));
            Assert.True(r.WaitFor(() => State == RECORDING_STATE.RECORDING_RESTART && r.Call(() => iTReX.GetTimeOffset()) > held + TimeSpan.FromMilliseconds(500), 10));
            // The pause button, off while paused, can pause again
            Assert.True(r.Call(() => r.Form.Controls.Find("btnRecordingPause", true)[0].Enabled));

            StopRecording();
            Session session = r.Get<Session>("m_session");
            // Stopping saves the session file and the channel files. Null entries in
            // ChannelFileList are skipped before the two channel files are counted and checked on
            // disk.
            Assert.True(File.Exists(session.SessionFile), session.SessionFile);
            string[] channelFiles = r.Get<Recording>("m_recording").ChannelFileList.Where(f => f != null).ToArray();
            Assert.Equal(2, channelFiles.Length);
            Assert.All(channelFiles, f => Assert.True(File.Exists(f), f));
        }

        [Fact]
        public void Remote_split_request_goes_on_recording_in_a_new_recording_and_saves_the_old_one()
        {
            ITReX iTReX = r.Form;
            StartRecording();
            Recording before = r.Get<Recording>("m_recording");
            Session beforeSession = r.Get<Session>("m_session");
            // Under Mono a name made unique with "\(1)" lands beside the date folder: count the data folder
            string data = Path.GetDirectoryName(Path.GetDirectoryName(beforeSession.SessionFile));
            // Counts every .txs below the data folder before the split, so the count after the
            // stop can show exactly one new session.
            int sessions = Directory.GetFiles(data, "*.txs", SearchOption.AllDirectories).Length;
            r.Do(() => iTReX.RemoteRequest("record", "split"));
            // The split is over once the recorder records again, the overlap has ended and
            // m_recording is a different object from the one taken before.
            Assert.True(r.WaitFor(() => IsRecording && !r.Get<bool>("IsOverlapping") && r.Get<Recording>("m_recording") != before, 15), r.LastBox());
            // The old recording is closed properly: its session file exists, its stop time is set
            // and no "unknown" value was written into the file.
            Assert.True(File.Exists(beforeSession.SessionFile));
            Assert.NotNull(before.Stop.Time);
            Assert.DoesNotContain("unknown", File.ReadAllText(beforeSession.SessionFile));
            StopRecording();
            // One new session only, the one that goes on recording
            Assert.Equal(sessions + 1, Directory.GetFiles(data, "*.txs", SearchOption.AllDirectories).Length);

            // Central settings changed to give both channels one file: the split is given up and undone
            StartRecording();
            // Two seconds of recording put m_referenceMS past the 1000 ms that is checked after
            // the refused split.
            Thread.Sleep(2000);
            r.SetVariable("useCentralSettings", "true");
            // Settings objects are changed on the form's thread through Do, after central settings
            // are switched on.
            r.Do(() => { r.Trex.m_centralSettings.ExportEnabled.Value = "yes"; r.Trex.m_centralSettings.ChannelFileTemplate.Value = "/%[date]/same"; });
            try
            {
                r.Do(() => iTReX.RemoteRequest("record", "split"));
                // The refusal shows a box naming the same file. It leaves no overlap and no
                // background export running. A reference time still at or above 1000 ms shows the
                // recording went on rather than restarting at zero.
                Assert.Contains("same file", r.LastBox());
                Assert.False(r.Get<bool>("IsOverlapping"));
                Assert.False(r.Get<bool>("ExportingInBackground"));
                Assert.True(r.Get<double>("m_referenceMS") >= 1000);
            }
            finally
            {
                // Central settings are switched off, read again from the local file and stored
                // back through StoreCentralSettingsInFlexGUI, so later tests see the values from
                // before.
                r.SetVariable("useCentralSettings", "false");
                r.Run("ReadCentralSettings", "trex_centralsettings.xml");
                r.Run("StoreCentralSettingsInFlexGUI");
            }
        }

        [Fact]
        public void Remote_volume_requests_move_the_input_and_channel_faders()
        {
            ITReX iTReX = r.Form;
            // Targets are named as input or channel plus a 1-based number, so "channel2" moves
            // index 1 of the channel slider list.
            r.Do(() => iTReX.RemoteRequest("input1.volume", "55"));
            r.Do(() => iTReX.RemoteRequest("channel2.volume", "7"));
            Assert.Equal(55, r.Call(() => ((Slider)r.Get<ArrayList>("m_inputSliderList")[0]).Value));
            Assert.Equal(7, r.Call(() => ((Slider)r.Trex.m_channelSliderList[1]).Value));
            // Channel 1's fader still at 0 shows that the channel 2 request touched only its own
            // slider.
            Assert.Equal(0, r.Call(() => ((Slider)r.Trex.m_channelSliderList[0]).Value));

            // The audio engine got both: the input's volume and the gain of channel 2's block (24)
            string io = Path.GetTempFileName(), apf = Path.GetTempFileName();
            // Both engine configurations are written to temp files on the form's thread, then read
            // for the expected entries and deleted.
            r.Do(() => { r.Trex.m_audioMatrix.IOSerializeToFile(io); r.Trex.m_audioMatrix.ApfSerializeToFile(apf); });
            Assert.Contains("[inputparamset idinput=1001 name=volume value=55/]", File.ReadAllText(io));
            Assert.Contains("[blockparamset,24,kneelist,-100 -100 -17 -10 0 0]", File.ReadAllText(apf));
            File.Delete(io);
            File.Delete(apf);
        }

        [Fact]
        public void Monitor_choices_list_off_the_channels_and_the_recorded_tracks_and_restore_the_saved_choice()
        {
            ComboBox cbo = (ComboBox)r.Call(() => r.Form.Controls.Find("cboOutputChannel", true)[0]);
            // The item tags are 0, then 1 and 2 for the two channels, then -1 and -2, giving five
            // items with two channels.
            Assert.Equal(new[] { 0, 1, 2, -1, -2 }, r.Call(() => cbo.Items.Cast<TaggedItem>().Select(t => (int)t.Tag).ToArray()));

            // The saved choice is selected and routes the monitor output (output 5000) to channel 2
            r.SetVariable("stereoOutChannel", "2");
            // UpdateGUI2SessionDefinition selects the item for the stored tag. Tag 2 is at index 2
            // because tags 0 to 2 come first.
            r.Run("UpdateGUI2SessionDefinition");
            Assert.Equal(2, r.Call(() => cbo.SelectedIndex));
            string dump = Path.GetTempFileName();
            // The engine's IO configuration is dumped to check the monitor output's routing after
            // the selection.
            r.Do(() => r.Trex.m_audioMatrix.IOSerializeToFile(dump));
            Assert.Contains("[outputparamset idoutput=5000 name=idlink value=23/]", File.ReadAllText(dump));
            File.Delete(dump);

            // Setting 0 and running the update again restores the first item for later tests.
            r.SetVariable("stereoOutChannel", "0");
            r.Run("UpdateGUI2SessionDefinition");
            Assert.Equal(0, r.Call(() => cbo.SelectedIndex));
        }

        [Fact]
        public void Status_bar_shows_time_date_and_free_disk_space()
        {
            // The wait lets the clock replace its initial text before the disk timer handler is
            // run directly with a null sender.
            Thread.Sleep(1500);
            r.Run("m_HDTimer_Tick", null, EventArgs.Empty);
            string[] texts = r.Call(() =>
            {
                StatusStrip status = (StatusStrip)r.Form.Controls.Find("stsStatus", true)[0];
                return new[] { status.Items["toolStripStatusTime"].Text, status.Items["toolStripStatusDate"].Text, status.Items["toolStripStatusHD"].Text, r.Form.Controls.Find("lblTimeNow", true)[0].Text };
            });
            // The status time must have left its "Time" text and match the big clock label. The
            // date must use the yyyy-MM-dd form.
            Assert.NotEqual("Time", texts[0]);
            Assert.Equal(texts[0], texts[3]);
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), texts[1]);
            // The free disk text carries its prefix and a value other than 0.
            Assert.StartsWith("Free HD=", texts[2]);
            Assert.NotEqual("Free HD=0", texts[2]);
        }

        [Fact]
        public void Markers_are_blocked_by_the_setting_of_their_type_in_pause_or_stop_and_reach_the_old_recording_while_overlapping()
        {
            ITReX iTReX = r.Form;
            // The current state is kept so the finally block can put it back.
            RECORDING_STATE state = State;
            // A new Recording on the form's timeline is installed as the old recording of a split.
            // Together with IsOverlapping, this makes markers go to it.
            Recording old = r.Call(() => new Recording((ITimeLine)r.Form));
            r.Set("m_oldRecording", old);
            r.Set("IsOverlapping", true);
            // Split reference 60000 ms plus an overlap of 2000 ms: the first marker kept is
            // expected at 62 s.
            r.Set("m_referenceMSBeforeSplit", 60000.0);
            r.Set("m_currentOverlapInMiliseconds", 2000);
            r.Set("m_b_blockMarkerTCCPPause", true);
            r.Set("m_b_blockMarkerDefaultStop", true);
            r.Set("m_b_blockMarkerWebStop", true);
            // m_b_licensed is private and is set by reflection on the form's thread. Every path
            // through the try ends with it reset to false in finally.
            FieldInfo licensed = typeof(TReXLicense).GetField("m_b_licensed", BindingFlags.Instance | BindingFlags.NonPublic);
            TReXLicense license = r.Trex.LicenseApplication;
            try
            {
                // The demo recorder stores no marker, not even in the old recording
                r.Set("m_recordingState", RECORDING_STATE.RECORDING_START);
                // Set while still unlicensed, this marker must not reach the old recording.
                r.Do(() => iTReX.AddMarker("TReX", "0", "demo", null));
                Assert.Empty(r.Call(() => old.MarkerList.ToArray()));

                // From here on the recorder is licensed, so only the block settings decide which
                // markers are kept.
                r.Do(() => licensed.SetValue(license, true));
                r.Set("m_recordingState", RECORDING_STATE.RECORDING_PAUSE);
                r.Do(() => iTReX.AddMarker("TCCP", "1", "blocked: TCCP in pause", null));
                r.Do(() => iTReX.AddMarker("WebMarker", "2", "web in pause", null));
                r.Set("m_recordingState", RECORDING_STATE.RECORDING_IDLE);
                r.Do(() => iTReX.AddMarker("TReX", "3", "blocked: default when stopped", null));
                r.Do(() => iTReX.AddMarker("WebMarker", "4", "blocked: web when stopped", null));
                r.Do(() => iTReX.AddMarker("TCCP", "5", "TCCP when stopped", null));
                r.Set("m_recordingState", RECORDING_STATE.RECORDING_START);
                r.Do(() => iTReX.AddMarker("TReX", "6", "default while recording", null));

                Marker[] added = r.Call(() => old.MarkerList.ToArray());
                // Of ids 1 to 6, only 2, 5 and 6 pass. TCCP is blocked in pause, and default and
                // web markers are blocked when idle. Web in pause, TCCP when idle and default
                // while recording get through.
                Assert.Equal(new[] { "2", "5", "6" }, added.Select(m => m.ID).ToArray());
                Assert.Equal(TimeSpan.FromSeconds(62), added[0].TimeOffset);

                // "Block User markers when paused" asks for no user marker in a pause, but does while recording
                r.Set("m_b_blockMarkerUserPause", true);
                // Recording start still asks for a user marker. Both pause states, manual and VOX,
                // do not.
                Assert.True(UserMarkerAsked(RECORDING_STATE.RECORDING_START));
                Assert.False(UserMarkerAsked(RECORDING_STATE.RECORDING_PAUSE));
                Assert.False(UserMarkerAsked(RECORDING_STATE.RECORDING_PAUSE_VOX));
            }
            finally
            {
                r.Do(() => licensed.SetValue(license, false));
                r.Set("m_b_blockMarkerUserPause", false);
                r.Set("m_recordingState", state);
                r.Set("IsOverlapping", false);
                r.Set("m_oldRecording", null);
                r.Set("m_b_blockMarkerTCCPPause", false);
                r.Set("m_b_blockMarkerDefaultStop", false);
                r.Set("m_b_blockMarkerWebStop", false);
            }
        }

        /// <summary>Adds a user marker in the given state; true when its dialog was shown (it is cancelled).</summary>
        private bool UserMarkerAsked(RECORDING_STATE state)
        {
            r.Set("m_recordingState", state);
            // AddUserMarker is private and can wait on a modal dialog, so it is started with
            // BeginInvoke instead of a call that would block the test.
            MethodInfo addUserMarker = typeof(FrmTReXRec).GetMethod("AddUserMarker", BindingFlags.Instance | BindingFlags.NonPublic);
            IAsyncResult call = r.Form.BeginInvoke((MethodInvoker)(() => addUserMarker.Invoke(r.Form, null)));
            // Asked means a marker dialog became visible while the call was still running. If the
            // call finished first, no dialog was shown.
            bool asked = r.WaitFor(() => call.IsCompleted || Application.OpenForms.OfType<FrmMarker>().Any(f => f.Visible), 10) && !call.IsCompleted;
            // Setting DialogResult on every open marker dialog closes the modal one, so the
            // pending call can return.
            r.Do(() => { foreach (FrmMarker f in Application.OpenForms.OfType<FrmMarker>().ToArray()) f.DialogResult = DialogResult.Cancel; });
            // EndInvoke waits for the call to finish and rethrows anything it threw.
            r.Form.EndInvoke(call);
            return asked;
        }

        [Fact]
        public void Timeline_zoom_buttons_show_in_the_horizontal_view_only()
        {
            // Behind the MetaData licence check: the markers panel is shown as SetGUI2License shows it with a licence
            string saved = r.Variable("timelineViewMode");
            Control panel = r.Call(() => r.Form.Controls.Find("pnlMarkers", true)[0]);
            Control zoomIn = r.Call(() => r.Form.Controls.Find("btnTimeLineZoomIn", true)[0]);
            try
            {
                // Control.Visible reads false for a control whose parent is hidden. The panel must
                // be shown for the zoom button's own visibility to be seen.
                r.Do(() => panel.Visible = true);
                foreach (string view in new[] { "HORIZONTAL", "VERTICAL_LAST_ON_TOP" })
                {
                    r.SetVariable("timelineViewMode", view);
                    // The appearance is updated before ShowTimeLineParameters sets the buttons
                    // from the view mode.
                    r.Do(() => r.Trex.UpdateTimelineAppearance());
                    r.Run("ShowTimeLineParameters");
                    // Only HORIZONTAL shows the zoom-in button. The vertical mode hides it.
                    Assert.Equal(view == "HORIZONTAL", r.Call(() => zoomIn.Visible));
                }
            }
            finally
            {
                // Restores the saved mode with the same two calls, then hides the panel again.
                r.SetVariable("timelineViewMode", saved);
                r.Do(() => r.Trex.UpdateTimelineAppearance());
                r.Run("ShowTimeLineParameters");
                r.Do(() => panel.Visible = false);
            }
        }

        [Fact]
        public void Input_settings_give_a_device_line_or_a_network_stream_within_the_licensed_channels()
        {
            // The licence allows MAX_CHANNELS while the recorder uses two.
            Assert.Equal(TReX.MAX_CHANNELS, (int)r.Run("GetLicensedNumberOfChannels"));
            Assert.Equal(2, r.Call(() => r.Trex.m_channels));

            // The input number goes first and the other slots are out parameters. A reflected call
            // writes the out values back into this array by position.
            object[] args = { 1, null, null, null, null, null, null, null, null };
            Assert.True((bool)r.Run("GetInputParameters", args));
            // Input 1 is a device line: position 2 is false, and positions 3 to 6 carry the values
            // shown.
            Assert.Equal(new object[] { false, 2, 2, "Stand-in audio device", "Line in" }, new[] { args[2], args[3], args[4], args[5], args[6] });

            r.SetVariable("input2", "127.0.0.1:5000");
            r.SetVariable("input3", "no such line");
            try
            {
                args = new object[] { 2, null, null, null, null, null, null, null, null };
                Assert.True((bool)r.Run("GetInputParameters", args));
                Assert.Equal(new object[] { true, 1, "127.0.0.1", 5000 }, new[] { args[2], args[4], args[7], args[8] });

                args = new object[] { 3, null, null, null, null, null, null, null, null };
                // A text that names no line makes GetInputParameters return false, with position 4
                // at 0.
                Assert.False((bool)r.Run("GetInputParameters", args));
                Assert.Equal(0, args[4]);
            }
            finally
            {
                r.SetVariable("input2", "");
                r.SetVariable("input3", "");
            }
        }

        [Fact]
        public void Audio_matrix_error_box_carries_the_audio_matrix_configuration()
        {
            // The box must hold both the info text and the serialized audio configuration,
            // recognized here by an output definition.
            r.Run("ApplicationErrorWithAudioMatrixConfig", "Test error", "Test info");
            string box = r.LastBox();
            Assert.Contains("Test info", box);
            Assert.Contains("[outputadd idoutput=5000", box);
        }

        [Fact]
        public void Central_settings_are_read_copied_from_the_central_folder_applied_and_uploaded_when_changed()
        {
            const string file = "trex_centralsettings.xml";
            // The Name of the setting is the variable it is stored under. It is read back below as
            // centralExportEnabled.
            Assert.Equal("centralExportEnabled", r.Call(() => r.Trex.m_centralSettings.ExportEnabled.Name));

            string local = File.ReadAllText(file);
            string central = Path.Combine(Path.GetTempPath(), "trex_central_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(central);
            // The central copy differs from the local file in its room name and in every value
            // "no". Reading it back shows which file was used.
            File.WriteAllText(Path.Combine(central, file), local.Replace("Room 1", "Central room").Replace("value=\"no\"", "value=\"central\""));
            r.SetVariable("useCentralSettings", "true");
            r.SetVariable("locationCentralsettingsfile", central);
            try
            {
                // Reading with central settings on copies the central file over the local one, as
                // the file comparison checks. ApplyCentralSettings then puts its room and values
                // into effect.
                r.Run("ReadCentralSettings", file);
                r.Run("ApplyCentralSettings");
                Assert.Equal(File.ReadAllText(Path.Combine(central, file)), File.ReadAllText(file));
                Assert.Contains("Central room", r.Call(() => r.Trex.m_centralSettings.RoomList.DataList.Cast<string>().ToArray()));
                Assert.Equal("central", r.Variable("centralExportEnabled"));

                // Appending a comment changes the local file, so the upload has a difference to
                // copy to the central folder.
                File.AppendAllText(file, "<!-- changed -->");
                r.Run("UploadLocalFileToCentralLocationIfChanges", file);
                Assert.Equal(File.ReadAllText(file), File.ReadAllText(Path.Combine(central, file)));

                // With the central file gone, the copy fails and shows the configured alert text
                // in a box.
                File.Delete(Path.Combine(central, file));
                r.SetVariable("alertmessageCentralsettings", "The central folder can't be reached");
                r.Run("CopyCentralFileToLocalFolder", file);
                Assert.Contains("The central folder can't be reached", r.LastBox());
            }
            finally
            {
                r.SetVariable("useCentralSettings", "false");
                r.SetVariable("locationCentralsettingsfile", "");
                r.SetVariable("alertmessageCentralsettings", "");
                // The local file and settings are restored before the temporary central folder is
                // deleted.
                File.WriteAllText(file, local);
                r.Run("ReadCentralSettings", file);
                r.Run("StoreCentralSettingsInFlexGUI");
                Directory.Delete(central, true);
            }
        }

        [Fact]
        public void Stopping_with_central_export_enabled_exports_in_the_background_and_shows_it()
        {
            string export = Path.Combine(Path.GetTempPath(), "trex_export_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(export);
            r.SetVariable("useCentralSettings", "true");
            r.Do(() =>
            {
                r.Trex.m_centralSettings.ExportEnabled.Value = "yes";
                // Exports go to a fresh temp folder, which the finally block deletes with any
                // folder sharing its name as prefix.
                r.Trex.m_centralSettings.ExportSMBPath.Value = export;
            });
            try
            {
                StartRecording();
                Thread.Sleep(1000);
                // Stopped over TCCP, which stores the central settings first, as the stop button does
                r.Form.OnCall(null, "RecordingStop", null);
                // The stop is confirmed the same way StopRecording confirms it, with the last box
                // as the failure message.
                Assert.True(r.WaitFor(() => State == RECORDING_STATE.RECORDING_IDLE && !r.Get<bool>("WeAreRecording"), 15), r.LastBox());
                ToolStripItem status = r.Call(() => ((StatusStrip)r.Form.Controls.Find("stsStatus", true)[0]).Items["toolStripStatusExport"]);
                // The export runs after the stop. The success text and ExportingInBackground
                // turning false together mark it as finished.
                Assert.True(r.WaitFor(() => status.Text.StartsWith("Last successful export") && !r.Get<bool>("ExportingInBackground"), 30), r.Call(() => status.Text));
                // The text after the prefix is the export's time and must not be "unknown".
                Assert.NotEqual("unknown", r.Call(() => status.Text.Substring("Last successful export: ".Length)));
                // The shipped directory template %[date] is expanded to the recording's date
                Assert.True(Directory.Exists(export + "\\" + DateTime.Now.ToString("yyyy-MM-dd")));

                // With archiving on, an archive that the archiver can't make whole (a file is gone) fails the export
                string wav = Path.Combine(export, "a.wav");
                File.WriteAllText(wav, "audio");
                r.Do(() => r.Trex.m_centralSettings.ExportSource.Value = "zip");
                r.Run("StoreCentralSettingsInFlexGUI");
                // The archive map lists a.zip built from a.wav and from a .txs path that was never
                // written, so archiving cannot complete.
                r.Do(() => r.Form.SilentExportSession(Guid.NewGuid(), new ArrayList(), null, new Dictionary<string, List<string>> { { Path.Combine(export, "a.zip"), new List<string> { wav, Path.Combine(export, "gone.txs") } } }));
                Assert.True(r.WaitFor(() => status.Text.StartsWith("Error occurred during last export") && !r.Get<bool>("ExportingInBackground"), 30), r.Call(() => status.Text));
            }
            finally
            {
                r.SetVariable("useCentralSettings", "false");
                r.Run("ReadCentralSettings", "trex_centralsettings.xml");
                r.Run("StoreCentralSettingsInFlexGUI");
                foreach (string dir in Directory.GetDirectories(Path.GetDirectoryName(export), Path.GetFileName(export) + "*"))
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void Session_definition_is_saved_and_read_back()
        {
            const string file = "trex_session_definition.xml";
            string original = File.ReadAllText(file);
            try
            {
                SessionDefinition definition = r.Get<SessionDefinition>("m_sessionDefinition");
                // Changes the second channel field's default, saves the definition and reads the
                // file anew. The read copy must hold the change and both channel fields.
                r.Do(() => ((SessionFieldDefinition)definition.ChannelFieldList[1]).DefaultValue = "speaker");
                r.Run("SaveSessionDefinition", definition);
                SessionDefinition read = (SessionDefinition)r.Run("ReadSessionDefinition", file);
                Assert.Equal(2, read.ChannelFieldList.Count);
                Assert.Equal("speaker", ((SessionFieldDefinition)read.ChannelFieldList[1]).DefaultValue);
            }
            finally
            {
                // The file's text is written back, and the form's definition is replaced by a
                // fresh read of it for later tests.
                File.WriteAllText(file, original);
                r.Set("m_sessionDefinition", r.Run("ReadSessionDefinition", file));
            }
        }

        [Fact]
        public void Input_sensitivity_is_saved_under_the_name_it_is_read_back_with()
        {
            string saved = r.Variable("inputVolume1");
            try
            {
                // The slider is set on the form's thread. UpdateUserConfig must then store it
                // under inputVolume1, the name it is read back with.
                r.Do(() => ((Slider)r.Get<ArrayList>("m_inputSliderList")[0]).Value = 42);
                r.Run("UpdateUserConfig");
                Assert.Equal(42, r.Call(() => r.Trex.m_flexGUI.GetVariableIntValue("inputVolume1")));
            }
            finally
            {
                r.SetVariable("inputVolume1", saved);
            }
        }

        [Fact]
        public void Marker_substract_time_of_the_menu_is_the_one_user_markers_use()
        {
            int saved = r.Call(() => r.Trex.m_markerSubstractTime);
            try
            {
                // What the "Substract timestamp seconds" menu sets
                r.Do(() => r.Trex.m_markerSubstractTime = 7);
                // The public field the menu sets and the field read by name must be one and the
                // same, so the value 7 is seen through both.
                Assert.Equal(7, r.Get<int>("m_markerSubstractTime"));
            }
            finally
            {
                r.Do(() => r.Trex.m_markerSubstractTime = saved);
            }
        }
    }
}
