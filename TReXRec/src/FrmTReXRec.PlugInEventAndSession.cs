/*
 * Handles events raised by two Flex plug-ins and prepares the session and recording objects that a
 * recording writes into. Audio-matrix events move the recording time forward, enforce the
 * recording time limit, and update channel sliders, VOX colours, VOX recording states and buffer
 * warnings. Lewis HTTP events update the connection count, forward parameter requests, and answer
 * SHTML tag queries from the current settings and sliders. Prepare4Recording runs the session
 * steps in a fixed order: NewSession (only when sessionPerRecording is set), NewRecording,
 * UpdateRecording, GotSameFileName, then free file names per track, and finally it resets
 * m_recordingTime. m_session, m_recording, m_sessionDefinition and m_recordingTime are shared
 * between the event handler and the preparation path.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;
using FlexInterop;
using FlexPlugIn;
using TReX;
using tccp;
using tuclib.src;

using NLog;

namespace TReX
{
    public partial class FrmTReXRec : Form, IFlexPlugIn, ITReX, ITimeLine, ISlider, ITCCP, ITCCP_TCP
    {
        #region Overrides 

        /// <summary>
        /// FlexPlugInEvent implements the callback of the IFlexPlugIn interface
        /// </summary>
        /// <param name="flexPlugIn">The plugIn from which this event comes</param>
        /// <param name="pluginEvent">The string that identifies the event</param>
        /// <param name="eventArgs">Flex arguments</param>
        /// <param name="info">Additional arguments (binary)</param>
        /// <returns>bool</returns>
        public bool FlexPlugInEvent(FlexPlugInBase flexPlugIn, string pluginEvent, FlexArgList eventArgs, string info)
        {
            // Exceptions are reported through ExceptionError and turn the result into false; a
            // missing or non-numeric "value" argument passed to int.Parse ends up here. Every
            // other path returns true, including events that are ignored.
            try
            {
				// A Flex AudioMatrix event ?
				if( flexPlugIn is FlexPlugInAudioMatrix ) {

					// If trex is initializing, ignore all these events !
					if( m_b_initializing ) {
						// Returning true reports the event as handled while leaving sliders, time
						// and recording state untouched during initialization.
						return(true);
					}
					
					// Get block ID from arguments
					string blockIdString = eventArgs.GetArgValue("id");

					int blockID;
					// TryParse leaves blockID at 0 when "id" is missing or not numeric, so the
					// slider lookups below then search for object "-1".
					int.TryParse(blockIdString,out blockID);

					// Event names without a case fall to default and are ignored.
					switch(pluginEvent) {
						case "output.offset":
							int offsetValue = int.Parse(eventArgs.GetArgValue("value"));
							// The recording time only grows, so a smaller or equal offset is
							// dropped: offsets 1000 then 900 leave m_recordingTime at 1000.
							if( offsetValue >m_recordingTime ) {
								m_recordingTime = offsetValue;

                                #region session is being recorded - LOGGING
                                // With no session, only m_recordingTime is advanced; duration,
                                // timeline and limit checks need m_session and also use
                                // m_recording.
                                if (m_session != null)
                                {
                                    m_recording.Duration = GetTimeOffset();

                                    //update the end of our recording
                                    m_trex.m_timeLine.Maximum = m_trex.m_timeLine.Minimum + m_recording.Duration;
                                    VisualizeRecordingTimespan();

                                    //check for demo restrictions
                                    int maximumDemoTime;
                                    // The limit is in milliseconds either way: a
                                    // maximumRecordingTime of 90 minutes gives 90 * 60 * 1000 =
                                    // 5,400,000, while a demo licence takes its DemoMaximum
                                    // directly.
                                    if (!m_trex.LicenseApplication.DemoRecorder)
                                    {
                                        maximumDemoTime = m_trex.m_flexGUI.GetVariableIntValue("maximumRecordingTime") * 60 * 1000;
                                    }
                                    else
                                    {
                                        TimeSpan demoMaximum = m_trex.LicenseApplication.DemoMaximum;
                                        maximumDemoTime = (int)demoMaximum.TotalMilliseconds;
                                    }
                                    // A limit of zero or less disables the check, and the state
                                    // tests let the switch to STATE_DEMO and the licence notice
                                    // happen once, not on every later offset event.
                                    if (maximumDemoTime > 0 && m_recordingTime > maximumDemoTime
                                        && m_recordingState != RECORDING_STATE.STATE_DEMO
                                        && m_recordingState != RECORDING_STATE.STATE_IDLE)
                                    {
                                        SetRecordingState(RECORDING_STATE.STATE_DEMO);
                                        m_trex.Notify("License information", m_trex.LicenseApplication.LicenseInfoRecorder, 400, 250);
                                    }
                                }
                                #endregion
							}
							break;
						// Channel sliders are matched on blockID - 1, so an event for block 25
						// drives the slider that controls object "24".
						case "block.s":
							foreach(Slider slider in m_trex.m_channelSliderList) {
								if( slider.ControlsObject((blockID - 1).ToString()) ) {
									slider.Level = int.Parse(eventArgs.GetArgValue("value"));
								}
							}
							break;
						
						case "block.vox":
							string voxValue = eventArgs.GetArgValue("value");
							// The noisegate is recognised by comparing the raw id string with 11 +
							// BLOCK_ID_LD2 written in decimal.
							bool	b_sourceIsNoisegate = (11+BLOCK_ID_LD2).ToString() == blockIdString;

							// For each fader, if volume changed and is controled by changed block ID
							foreach(Slider slider in m_trex.m_channelSliderList) {
								// This colour update runs in both VOX modes; "sleep" and "off"
								// look the same, and any other value leaves the colours as they
								// are.
								if( slider.ControlsObject((blockID - 1).ToString())) {
									switch ( voxValue ) {
										case "sleep":
										case "off":
											slider.ValueBackColor=Color.Orange;
											slider.ValueForeColor=Color.White;
											break;
										case "on":
											slider.ValueBackColor=Color.Transparent;
											slider.ValueForeColor=slider.ForeColor;
											break;
									}
								}
							}

						// Which mode is the VOX ?
						if (!m_b_voxPerChannel) {	// Single capture vox mode
							// Only the noisegate block changes the recording state here: "on"
							// resumes analysis when pause or split is enabled, "sleep" waits only
							// with pause, and "off" splits with zero overlap only with split.
							if( b_sourceIsNoisegate ) {
								switch ( voxValue ) {
									case "on":
										if ((m_b_voxPause || m_b_voxSplit) && (m_session != null)) {
											SetRecordingState(RECORDING_STATE.STATE_ANALYZE);
										}
										break;
									case "sleep":
										if (m_b_voxPause && (m_session != null)) {
											SetRecordingState(RECORDING_STATE.STATE_WAIT);
										}
										break;
									case "off":
                                        if (m_b_voxSplit && (m_session != null)) {
                                            SplitRecordingSessionWithOverlap(0);  
                                        }
										break;
								}
							}
						} else {	// Vox per channel mode
							// In per-channel mode only VOX pause has an effect; split settings are
							// not consulted.
							if( m_b_voxPause ) {
								// Integer division maps a block to its channel: block 25 gives (25
								// - 1) / 10 = 2.
								int channelNum=(blockID-1)/10;

								if( "on" == voxValue ) {
									PauseChannel(channelNum,RECORDING_STATE.STATE_ANALYZE,false);
									
								}else{
									// Every value other than "on", including "sleep" and "off",
									// puts the channel into STATE_WAIT.
									PauseChannel(channelNum,RECORDING_STATE.STATE_WAIT,false);
								}
							}
						}
						break; 
						
						case "buffer.bufempty":
							// An empty buffer only disables further bufempty events for that
							// block; no slider is marked.
							m_trex.m_audioMatrix.IOEnableBufferEvent(blockID,"bufempty",false);
							break;
						case "buffer.buffull":
							// The event is disabled first so a full buffer is reported once per
							// enable.
							m_trex.m_audioMatrix.IOEnableBufferEvent(blockID,"buffull",false);
							foreach( Slider slider in m_inputSliderList ) {
								// Input sliders are matched on the unshifted id string, unlike
								// channel sliders; only the first match turns red and signals
								// m_reset.
								if( slider.ControlsObject(blockIdString) ) {
									slider.ValueForeColor = Color.Red;
									m_reset.Set();
									break;
								}
							}
							break;
						
						case "buffer.skip":
							// Skips are handled exactly like a full buffer: the event is disabled,
							// the first matching input slider turns red, and m_reset is signalled.
							m_trex.m_audioMatrix.IOEnableBufferEvent(blockID,"skip",false);
							foreach( Slider slider in m_inputSliderList ) {
								if( slider.ControlsObject(blockIdString) ) {
									slider.ValueForeColor = Color.Red;
									m_reset.Set();
									break;
								}
							}
							break;
						default:
							break;
					}
				}
				
				// A Lewis event ?
				else if( flexPlugIn is FlexPlugInLewis ) {

					// The type test above makes this cast succeed.
					FlexPlugInLewis plugInLewis = (FlexPlugInLewis) flexPlugIn;
					
					// PlugIn event
					switch ( pluginEvent ) {
						
						// HTTP connections
						case "connected":
							// Connect and disconnect both show the count reported by the plug-in
							// rather than keeping a counter here.
							toolStripStatusConnections.Text = "HTTP connections="+plugInLewis.NumberOfConnections.ToString();
							break;
						
						// HTTP disconnected
						case "disconnected":
							toolStripStatusConnections.Text = "HTTP connections="+plugInLewis.NumberOfConnections.ToString();
							break;
						
						// Trace
						case "trace":
							break;
						
						// Unused events
						case "page":
						case "script":
							break;
						
						// SetParam request
						case "setparam":
							// The parameter name and value pass unchanged to RemoteRequest.
							RemoteRequest(eventArgs.GetArgValue("Name"),eventArgs.GetArgValue("Value"));
							break;
						
						// SHTML
						case "shtml":
							// SHTML answers are written into the Tag argument's ValueOut; without
							// a Tag argument nothing is filled in.
							FlexArg arg = eventArgs.GetArg("Tag");
							if( arg != null ) {
								switch ( arg.Value ) {
									case "channels":
										arg.ValueOut=m_trex.m_channels.ToString();
										break;
									case "frequency":
										arg.ValueOut=m_trex.m_frequency.ToString();
										break;
									case "bitrate":
										arg.ValueOut=m_trex.m_bitrate.ToString();
										break;
									case "quality":
										arg.ValueOut=m_trex.m_quality.ToString();
										break;
									case "workingdir":
										arg.ValueOut=m_trex.m_workingDir;
										break;
									case "recordingstate":
										arg.ValueOut=m_recordingState.ToString();
										break;
									case "voxlevelthreshold":
										arg.ValueOut = m_voxLevelThreshold.ToString();
										break;
									case "voxpausetimethreshold":
										arg.ValueOut = m_voxPauseTimeThreshold.ToString();
										break;
									case "voxsplittimethreshold":
										arg.ValueOut = m_voxSplitTimeThreshold.ToString();
										break;
									case "b_voxpause":
										// bool.ToString gives "True"/"False", whereas the
										// sessionPerRecording answer below is lowercase
										// "true"/"false".
										arg.ValueOut = m_b_voxPause.ToString();
										break;
									case "b_voxsplit":
										arg.ValueOut = m_b_voxSplit.ToString();
										break;
									case "newsessionsperrecording":
										arg.ValueOut = m_trex.m_flexGUI.GetVariableBoolValue("sessionPerRecording")? "true": "false";
										break;
									case "recordingcolor":
										switch ( m_recordingState ) {
										case RECORDING_STATE.STATE_IDLE:
										case RECORDING_STATE.STATE_DEMO:
											arg.ValueOut = "000000";
											break;
										case RECORDING_STATE.STATE_RECORD:
										case RECORDING_STATE.RECORDING_RESTART:
										case RECORDING_STATE.STATE_ANALYZE:
										case RECORDING_STATE.STATE_AUTOISOLATE:
											// ToArgb in hex includes the alpha byte, which
											// Substring(2) drops: red gives "FFFF0000" and then
											// "FF0000", orange gives "FFA500", blue gives
											// "0000FF"; states without a case leave ValueOut
											// unset.
											arg.ValueOut = Color.Red.ToArgb().ToString("X").Substring(2);
											break;
										case RECORDING_STATE.STATE_PAUSE:
											arg.ValueOut = Color.Orange.ToArgb().ToString("X").Substring(2);
											break;
										case RECORDING_STATE.STATE_WAIT:
											arg.ValueOut = Color.Blue.ToArgb().ToString("X").Substring(2);
											break;
									}
									break;
									case "recordingsession":
									// The placeholder text stays when there is no session or when
									// Serialize returns null.
									arg.ValueOut = "No recording ongoing";
									if( m_session!=null) {
										string serializedSession = m_session.Serialize(true,true);
										if( serializedSession!=null) {
											// CRLF line breaks become <br/> so that the serialized
											// session shows as separate lines in the HTML page.
											arg.ValueOut = serializedSession.Replace("\r\n","<br/>");
										}
									}
										break;

							default:
                                // A tag such as "input3.volume" yields input "3" and param
                                // "volume"; the match is not anchored, so other text before
                                // "input" is allowed.
                                string pattern = "input(?<input>[0-9]*)\\.(?<param>.*)";
                                Match m = Regex.Match(arg.Value, pattern);
                                if (m != null && m.Success)
                                {
                                    int id = int.Parse(m.Groups["input"].Value);
                                    String param = m.Groups["param"].Value;
                                    if (param == "volume")
                                    {
                                        arg.ValueOut = "0";
                                        // Input numbers are 1-based; a number past the end of the
                                        // list answers "0", and the break leaves the switch
                                        // without trying the channel pattern.
                                        if( id <= m_inputSliderList.Count ) {
									        arg.ValueOut = ((Slider) m_inputSliderList[id - 1]).Value.ToString();
								        }
                                        //Exit, we found our linear level
                                        break;
                                    }
                                }

                                // A tag such as "channel2.ppm" or "channel2.volume" is read here;
                                // any other param leaves ValueOut unset.
                                pattern = "channel(?<channel>[0-9]*)\\.(?<param>.*)";
                                m = Regex.Match(arg.Value,pattern);
                                if( m!= null && m.Success) {
                                    int channel = int.Parse(m.Groups["channel"].Value);
                                    switch (m.Groups["param"].Value) {
                                        case "ppm":
                                            // The level meter of channel 2 is object 2 * 10 + 4 =
                                            // 24, the same object that block.s events for block 25
                                            // update.
                                            channel = (channel * 10) + 4;
                                            arg.ValueOut = "0";
                                            foreach (Slider slider in m_trex.m_channelSliderList) {
                                                if (slider.ControlsObject(channel.ToString())) {
                                                    arg.ValueOut = slider.Level.ToString();
                                                    break;
                                                }
                                            }
                                            break;
                                        case "volume":
                                            arg.ValueOut = "0";
									        // Channel volume is read by 1-based position in the
									        // channel slider list, and out-of-range channels
									        // answer "0".
									        if( channel <= m_trex.m_channelSliderList.Count ) {
										        arg.ValueOut = ((Slider) m_trex.m_channelSliderList[channel - 1]).Value.ToString();
									        }
									        break;
                                    }
                                    break;
                                }
                                break;
						}
							}
							break;

						// Unhandled requests
						default:
							break;
					}
				}
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
                return (false);
            }

            return (true);
        }

        #endregion Overrides

        #region Methods

        #region Recording session and data

        #region Information querry

        /// <summary>
        /// Compares the first media file name of every ordered pair of tracks, so each pair is
        /// checked twice; the first clash is logged and returns true.
        /// </summary>
        private bool GotSameFileName()
        {
            try
            {
                for (int i = 1; i <= m_recording.TrackList.Count; i++)
                {
                    for (int j = 1; j <= m_recording.TrackList.Count; j++)
                    {
                        if (i != j)
                        {
                            Track tTrack1 = (Track)m_recording.TrackList[i-1];
                            Track tTrack2 = (Track)m_recording.TrackList[j-1];
                            // Tracks without media, such as unnamed channels, never count as a
                            // clash.
                            if (tTrack1.MediaList.Count > 0 && tTrack2.MediaList.Count > 0)
                            {
                                Media tMedia1 = (Media)tTrack1.MediaList[0];
                                Media tMedia2 = (Media)tTrack2.MediaList[0];
                                // String equality is case-sensitive, so two paths that differ only
                                // in letter case are treated as different.
                                if (tMedia1.FileName == tMedia2.FileName)
                                {
                                    logger.Info(tTrack1.Name + " and " + tTrack2.Name + " have the same filename.");
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
                // If the check throws, the error is reported and the tracks are treated as having
                // no clash.
                return false;
            }
        }

        #endregion Information querry

        #region Session Template
        private bool SelectSessionTemplate()
        {
            logger.Trace("Selecting a session template");
            try
            {
                FrmSession frmSession = new FrmSession(m_trex, m_sessionDefinition, m_trex.m_channels, m_trex.m_headerCellStyle, m_trex.m_cellStyleRecordingIdle);
                // The dialog edits m_sessionDefinition directly; on cancel nothing is saved and
                // the GUI is not refreshed.
                if (DialogResult.OK == frmSession.ShowDialog())
                {
                    SaveSessionDefinition(m_sessionDefinition);
                    // After saving, the definition is rebuilt from the file, so the window then
                    // works on the stored form rather than the edited object.
                    m_sessionDefinition = ReadSessionDefinition("trex_session_definition.xml");
                    // Validate returns null when all required fields are filled, otherwise the
                    // names of the empty ones.
                    string emptyRequiredFields = m_sessionDefinition.Validate();
                    if (emptyRequiredFields != null
                        && DialogResult.No == m_trex.ApplicationErrorYesNo("Error during session initialization",
                            "Invalid session template ! The following required fields are left empty: '" + emptyRequiredFields + "'. Please fill in these fields or the next recorded session will be invalid. Continue with invalid session settings ? Choose No to re-configure the session. Choose Yes to use the invalid session template."))
                    {
                        // Answering No opens the dialog again through recursion; answering Yes
                        // keeps the invalid template and goes on to refresh the GUI.
                        return SelectSessionTemplate();
                    }
                    UpdateGUI2SessionDefinition();
                }
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
            // Each path, including the recursive one, ends with false.
            return false;
        }

        /// <summary>
        /// Reads the session definition for the current number of channels from the
        /// &lt;sessiondefinition&gt;&lt;session&gt; element (userfield and channelfield elements)
        /// of the file. Without that file every channel gets its default field.
        /// </summary>
        private SessionDefinition ReadSessionDefinition(string file)
        {
            logger.Trace("Reading the session definition from " + file);
            // The object starts sized for the current channel count and is returned even if
            // reading fails part way.
            SessionDefinition sessionDefinition = new SessionDefinition(m_trex.m_channels);
            try
            {
                System.Xml.XPath.XPathNodeIterator iter = null;
                if (File.Exists(file))
                {
                    iter = new System.Xml.XPath.XPathDocument(file).CreateNavigator().Select(SessionDefinition.XPATH_SESSIONDEFINITION + "/" + SessionDefinition.XPATH_SESSION);
                    // MoveNext puts the iterator on the first matching element; with no match it
                    // is set to null, so Read gets the same input as for a missing file.
                    if (!iter.MoveNext())
                    {
                        iter = null;
                    }
                }
                sessionDefinition.Read(iter);
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
            return sessionDefinition;
        }

        /// <summary>
        /// Writes the session definition to trex_session_definition.xml, as ReadSessionDefinition
        /// reads it.
        /// </summary>
        private void SaveSessionDefinition(SessionDefinition sessionDefinition)
        {
            logger.Trace("Saving the session definition");
            try
            {
                // The writer replaces the whole file, and the using block closes it even when Save
                // throws.
                using (System.Xml.XmlTextWriter tw = new System.Xml.XmlTextWriter(TReX.CONFIGFILE_SESSION_DEFINITION, System.Text.Encoding.UTF8))
                {
                    tw.Formatting = System.Xml.Formatting.Indented;
                    tw.WriteStartDocument();
                    // The element nesting mirrors the XPath that ReadSessionDefinition selects, so
                    // the saved file can be read back.
                    tw.WriteStartElement(SessionDefinition.XPATH_SESSIONDEFINITION);
                    tw.WriteStartElement(SessionDefinition.XPATH_SESSION);
                    sessionDefinition.Save(tw);
                    tw.WriteEndElement();
                    tw.WriteEndElement();
                    tw.WriteEndDocument();
                }
            }
            catch (Exception e)
            {
                // Errors are only reported; the caller is not told that saving failed.
                m_trex.ExceptionError(e);
            }
        }

        /// <summary>
        /// Brings the window in line with the session definition: the monitor choices (off, each
        /// live channel, then the recorded file of each named track as the negative channel) with
        /// the saved stereoOutChannel selected and routed, the session tree and the split controls.
        /// </summary>
        private void UpdateGUI2SessionDefinition()
        {
            logger.Trace("Update the GUI to the session definition");
            try
            {
                // The handler is detached so that clearing, refilling and selecting do not trigger
                // a monitor switch part way through, and it is attached again after the index is
                // set.
                cboOutputChannel.SelectedIndexChanged -= cboOutputChannel_SelectedIndexChanged;
                cboOutputChannel.Items.Clear();
                // Item tags encode the source: 0 means off, +i is live channel i, and -i is the
                // recorded file of channel i.
                cboOutputChannel.Items.Add(new TaggedItem(tag: 0, text: "Monitoring off"));
                for (int i = 1; i <= m_trex.m_channels; i++)
                {
                    cboOutputChannel.Items.Add(new TaggedItem(tag: i, text: "Channel " + i));
                }
                // Only channels whose channel field has a non-empty default get a "Recorded"
                // entry. With two channels named "A" and "", the list is Off, Channel 1, Channel
                // 2, Recorded A.
                for (int i = 1; m_sessionDefinition != null && i <= m_trex.m_channels && i <= m_sessionDefinition.ChannelFieldList.Count; i++)
                {
                    object track = ((SessionFieldDefinition)m_sessionDefinition.ChannelFieldList[i - 1]).DefaultValue;
                    if (track != null && "" != track.ToString())
                    {
                        cboOutputChannel.Items.Add(new TaggedItem(tag: -i, text: "Recorded " + track));
                    }
                }
                int index = m_trex.m_flexGUI.GetVariableIntValue("stereoOutChannel");
                // stereoOutChannel is used as an item position: in the list above 3 selects
                // "Recorded A", while 4 or any value of 0 or less falls back to 0, "Monitoring
                // off".
                cboOutputChannel.SelectedIndex = (index > 0 && index < cboOutputChannel.Items.Count) ? index : 0;
                cboOutputChannel.SelectedIndexChanged += cboOutputChannel_SelectedIndexChanged;
                // The monitor routing is applied only once the audio matrix exists.
                if (m_trex.m_audioMatrix != null)
                {
                    PrepareToSwitchMonitor(true, false);
                }

                FillTreeViewWithDummyRecording();
                ShowOrHideExportSRControls();
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
        }

        #endregion Session Template        

        #region SessionFieldDefinition
        //Helper to retrieve a specific SessionFieldDefinition from the SessionDefinition by name.
        private SessionFieldDefinition FindSessionFieldDefinitionByName(string name, SessionDefinition sessionDefinition)
        {
            // A null definition, field list or name gives null rather than an exception.
            if(sessionDefinition == null || 
                sessionDefinition.SessionFieldDefinitionList == null ||
                name == null)
            {
                return null;
            }

            foreach (SessionFieldDefinition sFDef in sessionDefinition.SessionFieldDefinitionList)
            {
                // Names are compared after lowercasing, so "SummaryRecords" matches
                // "summaryrecords"; the first match wins.
                if (sFDef.Name.ToLower().Equals(name.ToLower()))
                {
                    return sFDef;
                }
            }
            return null;
        }
        #endregion SessionFieldDefinition

        #region session

        private bool NewSession()
        {
            logger.Trace("Creating a new session");
            try
            {
                // The new session replaces m_session; later recordings are added to this object.
                m_session = new Session(this);

                FillTreeViewWithDummyRecording();
                // Control visibility is changed only on the UI thread, so calls from another
                // thread are marshalled with Invoke.
                if (this.InvokeRequired)
                {
                    this.Invoke((EventHandler)(delegate {
                        ShowOrHideExportSRControls();
                    }));
                }
                else
                {
                    ShowOrHideExportSRControls();
                }
                return true;
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
                return false;
            }
        }

        private void ShowOrHideExportSRControls()
        {
            // The summaryrecords field decides whether the split button and its label are shown.
            SessionFieldDefinition sessionFieldDefSummaryrecords = FindSessionFieldDefinitionByName("summaryrecords", m_sessionDefinition);
            if (sessionFieldDefSummaryrecords != null)
            {
                // Concatenating with "" turns a null default into "", which does not parse as a
                // bool and so hides both controls.
                string inputValueStringSR = "" + sessionFieldDefSummaryrecords.DefaultValue;
                bool b_summaryRecords;
                if (bool.TryParse(inputValueStringSR, out b_summaryRecords))
                {
                    if (b_summaryRecords == true)
                    {
                        btnRecordingSplit.Visible = true;
                        lblExportSR.Visible = true;
                    }
                    else
                    {
                        btnRecordingSplit.Visible = false;
                        lblExportSR.Visible = false;
                    }
                }
                else
                {
                    btnRecordingSplit.Visible = false;
                    lblExportSR.Visible = false;
                }
            }
            else
            {
                // Without a summaryrecords field the split button stays visible but the label is
                // hidden.
                btnRecordingSplit.Visible = true;
                lblExportSR.Visible = false;
            }
        }
        #endregion session

        #region recording
        /// <summary>
        /// Requires m_session, because the recording is appended to its RecordingList; when
        /// sessionPerRecording is off an earlier session is reused.
        /// </summary>
        private bool NewRecording(bool b_startTimeline)
        {
            logger.Trace("Create a new recording");
            try
            {
                m_recording = (Recording)m_session.RecordingList.Add(new Recording(this));
                foreach (SessionFieldDefinition fdDef in m_sessionDefinition.SessionFieldDefinitionList)
                {
                    logger.Trace("Adding session field definition " + fdDef.Name + " to the new recording");
                    // Every session field is copied onto the recording, with null defaults stored
                    // as "".
                    m_recording.FieldList.Add(fdDef.Name, fdDef.DefaultValue == null ? "" : fdDef.DefaultValue.ToString());
                }
                for (int i = 0; i < m_trex.m_channels; i++ )
                {
                    // One track is created per channel, named by the channel field default; this
                    // needs at least m_channels channel fields whose defaults are strings or null,
                    // or the exception path returns false.
                    m_recording.TrackList.Add(new Track(this, (String)((SessionFieldDefinition)m_sessionDefinition.ChannelFieldList[i]).DefaultValue));
                }

                // Only the date is kept, so the timeline starts at midnight today and the offset
                // handler extends Maximum from there.
                DateTime dtStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                if (b_startTimeline == true)
                {
                    m_trex.m_timeLine.Minimum = dtStart;
                    m_trex.m_timeLine.Maximum = dtStart;
                }

                // The marker list is always switched to the new recording, even when the timeline
                // is not restarted.
                m_trex.m_timeLine.UseMarkerOffset = true;
                m_trex.m_timeLine.MarkerList = m_recording.MarkerList;

                m_trex.UpdateMarkerColors();

                if (b_startTimeline == true)
                {
                    m_trex.m_timeLine.Start(false);
                }
                return true;
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
                return false;
            }
        }
        #endregion recording

        #region Filename generation

        // Obtain a real filename from a template
        // - day,month,year,recordingNumber,user,tagString,track are replaced by current values
        // - {V:variableName} is replaced by the variable value
        private string GetRealFileName(string variableName, string fileName)
        {
            // Failures are reported and return null, so callers store null as the file name.
            try
            {
                // The template is stored first, and the value read back from the variable, not the
                // template passed in, becomes the path.
                m_trex.m_flexGUI.SetVariable(variableName, fileName, true, true);
                System.IO.FileInfo tFileInfo = new System.IO.FileInfo(m_trex.m_flexGUI.GetVariableStringValue(variableName));
                // FileInfo makes the name absolute, so a relative template resolves against the
                // current directory, and the full path is stored back in the variable.
                m_trex.m_flexGUI.SetVariable(variableName, tFileInfo.FullName, false, true);
                return tFileInfo.FullName;

            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
            return null;
        }

        /// <summary>
        /// Fills the recording's start, names its marker, channel and archive files from Flex
        /// variable templates, then saves the session; b_gotAtLeast1File reports whether any track
        /// got a file.
        /// </summary>
        private bool UpdateRecording(out bool b_gotAtLeast1File)
        {
            b_gotAtLeast1File = false;
            string startDate = null;
            string startTime = null;
            logger.Trace("Update recording...");
            try
            {
                b_gotAtLeast1File = false;
                // The date is written as a four-digit year, two-digit month and two-digit day
                // joined by hyphens.
                startDate = DateTime.Today.Year.ToString("0000") + "-" + DateTime.Today.Month.ToString("00") + "-" + DateTime.Today.Day.ToString("00");
                startTime = m_trex.GetTimeString();
                logger.Trace("Update recording; start date: " + startDate + "; start time: " + startTime);

                m_recording.StartDateTime = System.DateTime.Now;
                m_recording.Start.Date = startDate;
                m_recording.Start.Time = startTime;
                // Stop and duration are cleared so that a reused recording object starts with no
                // end.
                m_recording.Stop.Date = null;
                m_recording.Stop.Time = null;
                m_recording.Duration = new TimeSpan();

                // Date, start time and session field values must be in the Flex variables before
                // any template is expanded, because templates read them.
                m_trex.DeformatDateIntoVariables(startDate, "date");
                m_trex.DeformatTimeIntoVariables(startTime, "starttime");
                foreach (SessionField sessionField in m_recording.FieldList)
                {
                    m_trex.m_flexGUI.SetVariable(sessionField.Name, sessionField.Value, false, true);
                }

                // The data directory template value is read once here and reused for every channel
                // file.
                string dataDirectoryTemplateValue = m_trex.m_flexGUI.GetVariableStringValue("dataDirectoryTemplate");
                // The marker file is chosen only while the session has none, so later recordings
                // in the same session keep the first one.
                if (m_session.SessionFile == null ||
                    "" == m_session.SessionFile)
                {
                    if( m_trex.m_flexGUI.GetVariableBoolValue("useCentralSettings")
                        && m_trex.m_centralSettings != null
                        && m_trex.m_centralSettings.MarkerFileTemplate != null )
                    {
                        StoreCentralSettingsNeededForRecordingInFlexGUI();
                        m_session.SessionFile = GetRealFileName("markerFile", m_trex.m_flexGUI.GetVariableStringValue("dataDirectoryTemplate") + m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.MarkerFileTemplate.Name));
                    }
                    else
                    {
            m_session.SessionFile = GetRealFileName("markerFile", m_trex.m_flexGUI.GetVariableStringValue("dataDirectoryTemplate") + m_trex.m_flexGUI.GetVariableStringValue("markerFileTemplate"));
                    }
                    int i = 0;
                    string tempSessionFile = Path.GetFileNameWithoutExtension(m_session.SessionFile);
                    string tempMarkerFile = m_session.SessionFile;
                    System.IO.FileInfo tFileInfo = new System.IO.FileInfo(tempMarkerFile);
                    // A taken name gets a counter before its extension: if "s.xml" exists,
                    // "s(1).xml", then "s(2).xml", and so on are tried until a free name is found.
                    while (false != System.IO.File.Exists(tempMarkerFile))
                    {
                        i++;
                        String iTxt = "(" + i + ")";
                        tempMarkerFile = tFileInfo.DirectoryName + @"\" + tempSessionFile + iTxt + tFileInfo.Extension;
                    }
                    m_session.SessionFile = tempMarkerFile;
                }

                string fileExtension = m_trex.m_flexGUI.GetVariableStringValue("fileFormat");
                for (int i = 0; i <= m_trex.m_channels - 1; i++)
                {
                    Track tTrack = (Track)m_recording.TrackList[i];
                    // The channel variable holds this track's name while its file template is
                    // expanded.
                    m_trex.m_flexGUI.SetVariable("channel", tTrack.Name, false, true);

                    // The channelFile variable is cleared first so an unnamed track leaves no file
                    // name from an earlier recording.
                    m_trex.m_flexGUI.SetVariable("channelFile" + (i+1), null, true, true);
                    Media tFile = null;
                    // Only named tracks get a file; they reuse their first media entry or create
                    // one.
                    if (tTrack.Name != null && "" != tTrack.Name)
                    {
                        if (tTrack.MediaList.Count > 0)
                        {
                            tFile = (Media)tTrack.MediaList[0];
                        }
                        else
                        {
                            tFile = (Media)tTrack.MediaList.Add(new Media(this));
                        }
                        
                        if (m_trex.m_flexGUI.GetVariableBoolValue("useCentralSettings")
                            && m_trex.m_centralSettings != null
                            && m_trex.m_centralSettings.ChannelFileTemplate != null)
                        {
                            StoreCentralSettingsNeededForRecordingInFlexGUI();
                            // The file name is the data directory value, then the channel
                            // template, then "." and the fileFormat extension.
                            tFile.FileName = GetRealFileName("channelFile" + (i + 1),
                                dataDirectoryTemplateValue + m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ChannelFileTemplate.Name) + "." + fileExtension);
                        }
                        else
                        {
                            tFile.FileName = GetRealFileName("channelFile" + (i + 1), dataDirectoryTemplateValue + m_trex.m_flexGUI.GetVariableStringValue("channelFileTemplate") + "." + fileExtension);
                        }
                    }
                    else
                    {
                        //erase unused tracks
                        tTrack.MediaList.Clear();
                    }

                    // Any named track counts as a file, even if its name could not be resolved.
                    if (tFile != null)
                    {
                        b_gotAtLeast1File = true;
                    }
                }

                // The archive name goes through exportZIPFile, using the central template only
                // when central settings are enabled and provide one.
                if (m_trex.m_flexGUI.GetVariableBoolValue("useCentralSettings")
                    && m_trex.m_centralSettings != null
                    && m_trex.m_centralSettings.ArchiveFileTemplate != null)
                {
                    StoreCentralSettingsNeededForRecordingInFlexGUI();
                    m_recording.ArchiveFile = GetRealFileName("exportZIPFile", m_trex.m_flexGUI.GetVariableStringValue("dataDirectoryTemplate") + m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ArchiveFileTemplate.Name));
                }
                else
                {
                    m_recording.ArchiveFile = GetRealFileName("exportZIPFile", m_trex.m_flexGUI.GetVariableStringValue("dataDirectoryTemplate") + m_trex.m_flexGUI.GetVariableStringValue("exportZIPFileTemplate"));
                }
                logger.Trace("Save the session");
                // The session is saved only after every file name is set, and marker logging is
                // then pointed at the session's marker file.
                m_session.Save();

                m_trex.m_timeLine.EnableLogging(m_session.SessionFileMarkers, "markerlist");
                return true;
            }
            catch(Exception ex)
            {
                m_trex.ExceptionError(ex);
            }
            return false;
        }
        #endregion Filename generation

        /// <summary>
        /// Builds a throwaway session with one recording, naming its marker file the same way
        /// UpdateRecording does, so that the tree view can preview the next recording without
        /// touching m_session.
        /// </summary>
        private void FillTreeViewWithDummyRecording()
        {
            try
            {
                Session dummySession = new Session(this);
                Recording dummyRecording = (Recording)dummySession.RecordingList.Add(new Recording(this));
                string startDate = DateTime.Today.Year.ToString("0000") + "-" + DateTime.Today.Month.ToString("00") + "-" + DateTime.Today.Day.ToString("00");
                string startTime = m_trex.GetTimeString();
                dummyRecording.Duration = new TimeSpan();

                // Add an undefined title to the recording that is to be made.
                if (m_sessionDefinition != null &&
                    m_sessionDefinition.SessionFieldDefinitionList != null)
                {
                    foreach (SessionFieldDefinition fdDef in m_sessionDefinition.SessionFieldDefinitionList)
                    {
                        dummyRecording.FieldList.Add(fdDef.Name, fdDef.DefaultValue == null ? "" : fdDef.DefaultValue.ToString());
                    }
                }

                // As in UpdateRecording, date, time and field values go into Flex variables before
                // the marker template is expanded; this also leaves them set for later use.
                m_trex.DeformatDateIntoVariables(startDate, "date");
                m_trex.DeformatTimeIntoVariables(startTime, "starttime");

                // Export session variable values into Flex variables...
                if (dummyRecording.FieldList != null)
                {
                    foreach (SessionField sessionField in dummyRecording.FieldList)
                    {
                        m_trex.m_flexGUI.SetVariable(sessionField.Name, sessionField.Value, false, true);
                    }
                }

                // Central settings replace the marker template only when they are enabled and
                // provide one.
                if (m_trex.m_flexGUI.GetVariableBoolValue("useCentralSettings")
                    && m_trex.m_centralSettings != null
                    && m_trex.m_centralSettings.MarkerFileTemplate != null)
                {
                    StoreCentralSettingsNeededForRecordingInFlexGUI();
                    dummySession.SessionFile = GetRealFileName("markerFile", m_trex.m_flexGUI.GetVariableStringValue("dataDirectoryTemplate") + m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.MarkerFileTemplate.Name));
                }
                else
                {
                    dummySession.SessionFile = GetRealFileName("markerFile", m_trex.m_flexGUI.GetVariableStringValue("dataDirectoryTemplate") + m_trex.m_flexGUI.GetVariableStringValue("markerFileTemplate"));
                }
                // Same counter suffix as for the real session file, so the preview shows the name
                // the next recording would get.
                int i = 0;
                string tempSessionFile = Path.GetFileNameWithoutExtension(dummySession.SessionFile);
                string tempMarkerFile = dummySession.SessionFile;
                System.IO.FileInfo tFileInfo = new System.IO.FileInfo(tempMarkerFile);
                while (false != System.IO.File.Exists(tempMarkerFile))
                {
                    i++;
                    String iTxt = "(" + i + ")";
                    tempMarkerFile = tFileInfo.DirectoryName + @"\" + tempSessionFile + iTxt + tFileInfo.Extension;
                }
                dummySession.SessionFile = tempMarkerFile;
                // A new session can be created off the UI thread, so the tree view is filled
                // through Invoke.
                if (this.InvokeRequired)
                {
                    this.Invoke((EventHandler)(delegate {
                        dummySession.PopulateTreeView(this.trvSessionInfo, true, true, true);
                    }));
                }
                else
                {
                    dummySession.PopulateTreeView(this.trvSessionInfo, true, true, true);
                }
            }
            catch (Exception e)
            {
                // Errors here are only logged, not shown to the user.
                logger.ErrorException(e.Message, e);
            }
        }

        #endregion Recording session and data

        /// <summary>
        /// The return value tells whether recording can start; false means no named track, a failed
        /// update, or two tracks sharing one file.
        /// </summary>
        private bool Prepare4Recording(bool b_startTimeline)
        {
            try
            {
                //Only create a new session if the setting for sessionPerRecording is set to true (default).
                if (m_trex.m_flexGUI.GetVariableBoolValue("sessionPerRecording"))
                {
                    // The result of NewSession is not checked; NewRecording then relies on
                    // m_session.
                    NewSession();
                }

                // Return values are not checked here; a failure shows up through UpdateRecording
                // or the exception path.
                NewRecording(b_startTimeline);
                bool b_gotAtLeast1File;
                // At least one named track must get a file, otherwise there is nothing to record.
                if (!UpdateRecording(out b_gotAtLeast1File) || b_gotAtLeast1File == false)
                {
                    return false;
                }

                // Duplicate names are checked before counter suffixes are added, so two tracks
                // aiming at one file are refused instead of being renamed apart.
                if (GotSameFileName())
                {
                    m_trex.ApplicationError("Can' start recording", "Can't record 2 different channels in the same file. Please check the session.");
                    return false;
                }

                String[] channelFileList = new String[m_recording.TrackList.Count];
                for (int i = 0; i < m_recording.TrackList.Count; i++)
                {
                    Track tTrack = (Track)m_recording.TrackList[i];
                    if (tTrack.MediaList.Count > 0)
                    {
                        Media tMedia = (Media)tTrack.MediaList[0];
                        System.IO.FileInfo tFileInfo = new System.IO.FileInfo(tMedia.FileName);
                        string tempFileWrite = tFileInfo.FullName;
                        int i_ = 0;
                        string tempAudioFile = Path.GetFileNameWithoutExtension(tempFileWrite);
                        // An existing audio file is never overwritten: "a.wav" becomes "a(1).wav",
                        // then "a(2).wav", until a free name is found.
                        while (false != System.IO.File.Exists(tempFileWrite))
                        {
                            i_++;
                            String iTxt_ = "(" + i_ + ")";
                            tempFileWrite = tFileInfo.DirectoryName + @"\" + tempAudioFile + iTxt_ + tFileInfo.Extension;
                        }
                        tMedia.FileName = tempFileWrite;

                        tTrack.MediaList[0] = tMedia;
                    }

                    // The list keeps track positions, with null for tracks that have no media.
                    channelFileList[i] = tTrack.MediaList.Count > 0 ? ((Media)tTrack.MediaList[0]).FileName : null;
                }
                m_recording.ChannelFileList = channelFileList;

                // The offset handler only accepts growing offsets, so the time is reset to zero
                // for the new recording.
                m_recordingTime = 0;
                return true;
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
            return false;
        }

        #endregion Methods
    }
}
