/*
 * Runs the form's recording life cycle. The buttons call SetRecordingState, which adjusts the
 * volume controls at once, stores the wanted state in m_recordingNewState and signals
 * m_setNewState. ThreadRecording wakes on that signal and runs SetRecordingStateDirect on the UI
 * thread under TReX.marker_locker. That method checks the current m_recordingState, moves the
 * record and pause timers, adds timeline markers and calls Prepare4Recording and RecordingGo,
 * which send outputparamset strings to the audio matrix; PauseChannel does the same for one
 * channel. Each channel i owns output 100+i and alternate output 6000+i, and each media's
 * OutputIdRange records which output of the pair writes its file, which is what lets
 * SplitRecordingSessionWithOverlap open new files on the free output while the old ones keep
 * writing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Resources;
using System.Reflection;
using System.Security.AccessControl;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Management;
using System.Xml.Serialization;
using FlexInterop;
using FlexPlugIn;
using tuclib;
using tuclib.src;
using NLog;
using tccp;
using trex.src;


namespace TReX
{
    /// <summary>
    /// Main recording form.
    /// </summary>
    public partial class FrmTReXRec : System.Windows.Forms.Form, IFlexPlugIn, ITReX, ITimeLine, ISlider, tccp.ITCCP, tccp.ITCCP_TCP
    {
        #region Methods
        /// <summary>
        /// Splits the running recording into a new session while the old files keep being written
        /// for overlapSeconds, then closes and saves the old part while the new one goes on. Returns false when
        /// nothing is recording, when preparing the new recording fails, or when an exception is
        /// caught; true only means the overlap timers were started.
        /// </summary>
        private bool SplitRecordingSessionWithOverlap(int overlapSeconds)
        {
            // Central export is used only when both flex GUI variables agree: useCentralSettings
            // must be true and the export-enabled variable must read "yes" after trimming, in any
            // letter case. Both are read before the try block, so an exception here is not caught
            // by this method.
            bool useCentralSettings = m_trex.m_flexGUI.GetVariableBoolValue("useCentralSettings");
            String exportingEnabled = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportEnabled.Name);
            bool centralExporting = false;
            if (useCentralSettings && exportingEnabled.ToLower().Trim().Equals("yes"))
            {
                centralExporting = true;
            }
            // This one id tags every export status update made for this split: the progress entry,
            // the reset on failure, and the copy stored in the overlap context for the timer
            // handler.
            Guid id = Guid.NewGuid();
            
            logger.Info("Split the recording with " + overlapSeconds + " seconds overlap");
            try
            {
                // The guard runs before any field is touched, so returning here leaves nothing to
                // undo.
                if (m_recording == null || !this.WeAreRecording)
                {
                    logger.Info("Cancel the recording split due to no recording found or currently not recording");
                    return false;
                }

                IsOverlapping = true;

                if (centralExporting)
                {
                    this.ExportingInBackground = true;
                }

                //export current recording in background
                System.Collections.ArrayList oldFileNamesToBeExported = m_trex.GetChannelFileNamesFromSession(m_session);
                string oldMarkerFileNameToBeExported = m_trex.GetMarkerFileNameFromSession(m_session);
                Dictionary<string, List<string>> oldArchiveNamesToBeExported = m_trex.GetArchiveFileNamesFromSession(m_session);
                // The old recording and session are kept in fields so they stay reachable after
                // m_recording and m_session are reassigned for the new part.
                this.m_oldRecording = this.m_recording;
                this.m_oldSession = this.m_session;

                if (centralExporting)
                {                   
                    // The export status entry is created with the total size of the old channel
                    // and marker files and zero progress, so the background export is visible
                    // before the overlap ends.
                    int fileSize = m_trex.DetermineTotalExportFileSize(oldFileNamesToBeExported, oldMarkerFileNameToBeExported);
                    int fileProgress = 0;
                    UpdateExportStatus(id, false, true, fileSize, fileProgress, DateTime.Now);
                }


                // Remember the output range each channel is currently writing to
                List<Media.OutputRange> initialStates = new List<Media.OutputRange>();
                // Exactly one entry is added per channel, in channel order, even for unnamed or
                // empty tracks. This keeps initialStates[i-1] aligned with channel i in the second
                // loop below. Unnamed and empty tracks count as NORMAL.
                for (int i = 1; i <= m_trex.m_channels; i++)
                {
                    // Get track from current recording
                    Track currentTrack = (Track)this.m_recording.TrackList[i - 1];
                    // A track with a null or empty name is treated as unused and is given no
                    // output redirect.
                    if (currentTrack.Name != null && !"".Equals(currentTrack.Name))
                    {
                        // get media from current recording and update it's noutputs        
                        if (currentTrack.MediaList.Count > 0)
                        {
                            // Get media from current recording
                            Media currentMedia = (Media)currentTrack.MediaList[0];                            
                            // This is the output of the pair that the old file is being written on
                            // now, read from the track's first media only.
                            initialStates.Add(currentMedia.OutputIdRange);
                        }
                        else
                        {
                            initialStates.Add(Media.OutputRange.NORMAL);
                        }
                    }
                    else
                    {
                        initialStates.Add(Media.OutputRange.NORMAL);
                    }
                }

                // The old reference time is kept so it can be restored if Prepare4Recording fails.
                // The field then restarts at zero so the new part's elapsed time counts from the
                // split.
                this.m_referenceMSBeforeSplit = this.m_referenceMS;
                
                this.m_referenceMS = 0;
                // Builds the new recording and session; if it fails the split is abandoned before
                // any output has been redirected, and the overlap flag, reference time, export
                // status and export lock set above are undone.
                if (!Prepare4Recording(false))
                {
                    IsOverlapping = false;
                    this.m_referenceMS = this.m_referenceMSBeforeSplit;
                    if (centralExporting)
                    {
                        UpdateExportStatus(id, false, false, 0, 0, DateTime.Now);
                    }
                    ReleaseExportLockIfAllowed();
                    return false;
                }

                // The counter timer adds 100 to m_currentOverlapInMiliseconds on every tick, so
                // after about 3 seconds it reads roughly 3000; late ticks make the figure
                // approximate. Because it is a WinForms timer, the tick runs on the UI thread. It
                // is reset at the start of the overlap and started together with the overlap
                // timer.
                System.Windows.Forms.Timer overlapCounterTimer = new System.Windows.Forms.Timer();
                overlapCounterTimer.Interval = 100;
                overlapCounterTimer.Tick += delegate(Object o, System.EventArgs e) 
                    {   
                        m_currentOverlapInMiliseconds += 100;
                    };
               
                // The audio file time restarts at zero for the new part, just as m_referenceMS
                // did.
                this.m_audiofileMS = 0;

                // Output IDs follow the channel number. Channel 1 uses 101 and 6001, and channel 3
                // uses 103 and 6003, which matches the 100+channel and 6000+channel IDs in
                // PauseChannel and the 101/6001 counters in RecordingGo.
                int outputID = 101;
                int alternateOutputID = 6001;               
                
                for (int i = 1; i <= m_trex.m_channels; i++)
                {
                    // Get track from current recording
                    Track currentTrack = (Track)this.m_recording.TrackList[i - 1];

                    if (currentTrack.Name != null && !"".Equals(currentTrack.Name))
                    {
                        // get media from current recording and update it's outputs
                        if (currentTrack.MediaList.Count > 0)
                        {
                            // Get media from current recording
                            Media currentMedia = (Media)currentTrack.MediaList[0];

                            // Open new media alternate output with new filename! 
                            // and register the alternate output as new active output  for the old recording
                            if (initialStates[i-1] == Media.OutputRange.NORMAL)
                            {
                                this.m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + alternateOutputID + @" name=newfilename value=""" + currentMedia.FileName + @"""/]");
                                currentMedia.OutputIdRange = Media.OutputRange.SUFFIXED;
                            }
                            else
                            {
                                this.m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + outputID + @" name=newfilename value=""" + currentMedia.FileName + @"""/]");
                                currentMedia.OutputIdRange = Media.OutputRange.NORMAL;
                            }                                                       
                        }
                    }

                    // Both counters advance for every channel, including skipped ones, so an ID
                    // never drifts from its channel number.
                    outputID++;
                    alternateOutputID++;

                }
                
                // The session tree view is refreshed from m_session before the overlap starts.
                this.m_session.PopulateTreeView(this.trvSessionInfo, true, true, true);
                
                // The overlap count restarts at zero just before the timers are created.
                m_currentOverlapInMiliseconds = 0;
                System.Windows.Forms.Timer overlapTimer = new System.Windows.Forms.Timer();
                // A positive overlap of 5 seconds gives an interval of 5000 ms. Zero or a negative
                // value falls back to 1 ms, because a WinForms Timer rejects intervals below 1, so
                // the old part closes on the first tick possible.
                if (overlapSeconds > 0)
                {
                    overlapTimer.Interval = overlapSeconds * 1000;
                }
                else
                {
                    overlapTimer.Interval = 1;
                }
                // After the overlap, the handler closes the old recording's outputs, saves the old
                // session with its stop time and hands it to the background export.
                OverlapTimerContext overlapTimerContext = new OverlapTimerContext();
                overlapTimerContext.overlap = new OverlapContext();
                overlapTimerContext.overlap.form = this;
                overlapTimerContext.overlap.id = id;
                overlapTimerContext.overlap.overlapSeconds = overlapSeconds;
                overlapTimerContext.oldFileNamesToBeExported = oldFileNamesToBeExported;
                overlapTimerContext.oldMarkerFileNameToBeExported = oldMarkerFileNameToBeExported;
                overlapTimerContext.oldArchiveNamesToBeExported = oldArchiveNamesToBeExported;
                overlapTimerContext.overlapTimer = overlapTimer;
                overlapTimerContext.overlapCounterTimer = overlapCounterTimer;
                overlapTimer.Tick += new EventHandler(overlapTimerContext.OnOverlapTimerElapsed);
                
                // Both timers start only after every output has been redirected. Returning true
                // says the overlap is running, not that the old part has been saved or exported.
                overlapTimer.Start();
                overlapCounterTimer.Start();                
                return true;
            }            
            catch (Exception excp)
            {
                // On any exception, the error is reported, the export status entry is cleared when
                // central export was on, and the export lock is released if allowed, before false
                // is returned.
                this.m_trex.ExceptionError(excp);
                if (centralExporting)
                {
                    UpdateExportStatus(id, false, false, 0, 0, DateTime.Now);
                }
                ReleaseExportLockIfAllowed();
            }
            return false;
        }

        // Pause a specific channel
        private void PauseChannel(int channel, RECORDING_STATE state, bool b_onlyGUI)
        {
            try
            {
                // Requests for a channel outside 1..TrackList.Count, or made while there is no
                // recording, are ignored without an error.
                if (this.m_recording == null || channel < 1 || channel > m_recording.TrackList.Count)
                    return;

                Track track = (Track)m_recording.TrackList[channel - 1];

                // Nothing to do for an empty track
                if (track.MediaList.Count == 0)
                   return;
               
                // Pause and restart make sense only during an active recording, so idle and
                // stopped states return here.
                if(this.m_recordingState == RECORDING_STATE.RECORDING_IDLE || this.m_recordingState == RECORDING_STATE.RECORDING_STOP)
                    return;

                // Grab and prepare for pausing
                logger.Trace("Pause channel " + channel);

                // Only the pause and restart states are handled. Any other state passes through
                // the switch without effect.
                switch (state)
                {
                    case RECORDING_STATE.RECORDING_PAUSE:
                    case RECORDING_STATE.RECORDING_PAUSE_VOX:

                        // When b_onlyGUI is true, the outputs are not touched and only the slider
                        // and status display change. RecordingGo passes true when a manual pause
                        // follows a VOX pause, because the outputs are already paused then.
                        if (!b_onlyGUI)
                        {
                            // Both outputs of the channel's pair are paused because either one may
                            // hold the open file, depending on the media's OutputIdRange. For
                            // channel 2 that means 102 and 6002.
                            this.m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + (100 + channel) + " name=pause value=true/]");
                            this.m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + (6000 + channel) + " name=pause value=true/]");
                        }
                        // The display changes only when the slider list exists. Paused channels
                        // show orange and recording channels show red, and VOX and manual pauses
                        // look the same here.
                        if (this.m_trex.m_channelSliderList != null)
                        {
                            logger.Trace("Vox triggered to pause channel " + channel);
                            Slider slider = (Slider)this.m_trex.m_channelSliderList[channel - 1];
                            slider.RecordingState = state;
                            this.m_frmRecordStatus.SetChannel(channel, System.Drawing.Color.Orange, System.Drawing.Color.White);
                        }

                        break;
                    case RECORDING_STATE.RECORDING_RESTART:
                    case RECORDING_STATE.RECORDING_RESTART_VOX:
                        // Restart always unpauses both outputs and ignores b_onlyGUI, so a restart
                        // always reaches the audio matrix.
                        this.m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + (100 + channel) + " name=pause value=false/]");
                        this.m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + (6000 + channel) + " name=pause value=false/]");
                        if (this.m_trex.m_channelSliderList != null)
                        {
                            logger.Trace("Vox triggered to restart channel  " + channel);
                            Slider slider = (Slider)this.m_trex.m_channelSliderList[channel - 1];
                            slider.RecordingState = state;
                            this.m_frmRecordStatus.SetChannel(channel, System.Drawing.Color.Red, System.Drawing.Color.White);
                        }
                        break;
                }
            }
            catch (Exception excp)
            {
                this.m_trex.ExceptionError(excp);
            }
        }

        // Reset input errors
        private void ResetInputBufferErrors()
        {
            try
            {              
                // Input IDs start at 1001, one per input, so m_inputs = 4 covers 1001 to 1004. The
                // buffer-empty, buffer-full and skip events are re-enabled on each of them.
                int idinput = 1001;
                for (int i = 1; i <= m_trex.m_inputs; i++)
                {
                    this.m_trex.m_audioMatrix.IOEnableBufferEvent(idinput, "bufempty", true);
                    this.m_trex.m_audioMatrix.IOEnableBufferEvent(idinput, "buffull", true);
                    this.m_trex.m_audioMatrix.IOEnableBufferEvent(idinput, "skip", true);

                    idinput++;
                }
                // Each input slider's value color is set back to its ForeColor.
                foreach (Slider slider in this.m_inputSliderList)
                {
                    slider.ValueForeColor = slider.ForeColor;
                }
            }
            catch (Exception excp)
            {
                this.m_trex.ExceptionError(excp);
            }
        }

        // Recording management
        private bool RecordingGo(RECORDING_STATE state, bool b_onlyGUI)
        {
            String[] channelFileList;

            try
            {               
                // The file list is indexed by channel minus one. With no recording, this line
                // throws, and the catch below makes the method return false.
                channelFileList = m_recording.ChannelFileList;

                switch (state)
                {
                    // START runs two passes over the channels. The first pass updates the sliders
                    // and status for channels that have a file, and the second pass sets file
                    // names and links on the audio outputs.
                    case RECORDING_STATE.RECORDING_START:		// Start recording

                        // Set the control to "recording"
                        for (int i = 1; i <= m_trex.m_channels; i++)
                        {
                            // Channels whose file name is null or empty are skipped in both passes
                            // and keep their previous display and output settings.
                            if (channelFileList[i - 1] != null && !"".Equals(channelFileList[i - 1]))
                            {
                                if (this.m_trex.m_channelSliderList != null)
                                {
                                    Slider slider = (Slider)this.m_trex.m_channelSliderList[i - 1];
                                    slider.RecordingState = RECORDING_STATE.RECORDING_START;
                                    this.m_frmRecordStatus.SetChannel(i, System.Drawing.Color.Red, System.Drawing.Color.White);
                                }
                            }
                        }

                        //Start recording..Only start recording if files names are not null!
                        int outputID = 101;
                        int alternateOutputID = 6001;
                        for (int i = 1; i <= m_trex.m_channels; i++)
                        {
                            if (channelFileList[i - 1] != null && !"".Equals(channelFileList[i - 1]))
                            {
                                if (!b_onlyGUI)
                                {
                                   
                                    // The target folder is created if it is missing, so the writer
                                    // can open the file.
                                    FileInfo fileInfo = new FileInfo(channelFileList[i - 1]);
                                    if (!Directory.Exists(fileInfo.DirectoryName))
                                    {
                                        Directory.CreateDirectory(fileInfo.DirectoryName);
                                    }
                                    string fileName = channelFileList[i - 1];

                                    // Check for use of alternate output
                                    // copy current recording file to alternate output when currentrecording has normal output set.               
                                    Track currentTrack = (Track)this.m_recording.TrackList[i - 1];
                                    if (currentTrack.Name != null && !"".Equals(currentTrack.Name) && currentTrack.MediaList.Count > 0)
                                    {
                                        // Get media from current recording
                                        Media currentMedia = (Media)currentTrack.MediaList[0];

                                        // The file goes to the output the media's OutputIdRange
                                        // names, and the other output of the pair gets a single
                                        // space as its file name. For example, channel 1 as NORMAL
                                        // writes on 101 and 6001 gets a space; as SUFFIXED it
                                        // writes on 6001 and 101 gets a space.
                                        if (currentMedia.OutputIdRange == Media.OutputRange.NORMAL)
                                        {
                                            this.m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + (outputID) + @" name=newfilename value=""" + fileName + @"""/]");
                                            this.m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + (alternateOutputID) + @" name=newfilename value=""" + " " + @"""/]");
                                        }
                                        else
                                        {
                                            this.m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + (alternateOutputID) + @" name=newfilename value=""" + fileName + @"""/]");
                                            this.m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + (outputID) + @" name=newfilename value=""" + " " + @"""/]");
                                        }
                                    }
                                    else // To all filelist, copy current recording file
                                    {
                                        // A track with no name or no media always writes on the
                                        // normal output.
                                        this.m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + (outputID) + @" name=newfilename value=""" + fileName + @"""/]");
                                        this.m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + (alternateOutputID) + @" name=newfilename value=""" + " " + @"""/]");
                                    }
                                }
                                // Both outputs of the pair are linked to the ID 10*i+3, for
                                // example 13 for channel 1 and 23 for channel 2. This happens even
                                // when b_onlyGUI is true, as long as the channel has a file name.
                                this.m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + outputID + @" name=idlink value=" + (10 * i + 3) + @"/]");
                                this.m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + alternateOutputID + @" name=idlink value=" + (10 * i + 3) + @"/]");
                            }
                            outputID++;
                            alternateOutputID++;
                        }
                        // Buffer error events and input slider colors are reset each time
                        // recording starts.
                        ResetInputBufferErrors();
                        return true;

                    case RECORDING_STATE.RECORDING_STOP:		// Stop

                        outputID = 101;
                        alternateOutputID = 6001;
                        for (int i = 1; i <= m_trex.m_channels; i++)
                        {
                            // Stop checks only for null, so a channel with an empty file name is
                            // still closed and reset, unlike the START pass above.
                            if (channelFileList[i - 1] != null)
                            {
                                if (!b_onlyGUI)
                                {
                                    // Stop writing by settings paused and setting temporary file name

                                    if (!m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + outputID + @" name=pause value=false/]"))
                                        this.m_trex.ApplicationError("Error", "Error while closing file writers");
                                    if (!m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + outputID + @" name=newfilename value=""" + " " + @"""/]"))
                                        this.m_trex.ApplicationError("Error", "Error while closing file writers");

                                    if (!m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + alternateOutputID + @" name=pause value=false/]"))
                                        this.m_trex.ApplicationError("Error", "Error while closing file writers");
                                    if (!m_trex.m_audioMatrix.IODeSerializeConfiguration(@"[outputparamset idoutput=" + alternateOutputID + @" name=newfilename value=""" + " " + @"""/]"))
                                        this.m_trex.ApplicationError("Error", "Error while closing file writers");
                                    
                                }
                                if (this.m_trex.m_channelSliderList != null)
                                {
                                    Slider slider = (Slider)this.m_trex.m_channelSliderList[i - 1];
                                    slider.RecordingState = RECORDING_STATE.RECORDING_STOP;
                                    this.m_frmRecordStatus.SetChannel(i, System.Drawing.Color.Black, System.Drawing.Color.White);
                                }
                            }
                            outputID++;
                            alternateOutputID++;
                        }

                        // The recording time counter is cleared, and the stop time and duration
                        // are copied into flex variables under the names "stoptime" and
                        // "recordingtime".
                        m_recordingTime = 0;

                        m_trex.DeformatTimeIntoVariables(m_recording.Stop.Time, "stoptime");
                        m_trex.DeformatTimeIntoVariables(TimeLine.FormatSpanString(m_recording.Duration), "recordingtime");

                        // The timeline is stopped and its logging is switched off before the
                        // session is saved.
                        this.m_trex.m_timeLine.Stop();
                        this.m_trex.m_timeLine.EnableLogging(null, null);

                        // The marker file is deleted only if the session saved, so a failed save
                        // keeps the markers on disk.
                        if (m_session.Save())
                        {
                            // Remove the marker file
                            if (File.Exists(m_session.SessionFileMarkers))
                            { 
                                File.Delete(m_session.SessionFileMarkers);
                            }
                        }
                        // A missing media file is reported after the save, but the stop still
                        // returns true.
                        if(!m_session.RecordingMediaExist())
                        {
                            m_trex.ApplicationError("Error while saving the session.", "One of the session's media files doesn't exist ! The session will be invalid !");
                        }
                        ResetInputBufferErrors();

                        return true;

                    case RECORDING_STATE.RECORDING_PAUSE_VOX:
                    case RECORDING_STATE.RECORDING_PAUSE:
                        // Pause is passed on channel by channel with the caller's b_onlyGUI, for
                        // every channel whose file name is not null.
                        for (int i = 1; i <= m_trex.m_channels; i++)
                        {
                            int channel = i;
                            if (channelFileList[i - 1] != null)
                            {
                                this.PauseChannel(channel, state, b_onlyGUI);
                            }
                        }
                        return true;

                    case RECORDING_STATE.RECORDING_RESTART_VOX:
                    case RECORDING_STATE.RECORDING_RESTART:
                        // Restart always passes false for b_onlyGUI, so the outputs are unpaused
                        // whatever the caller asked for.
                        for (int i = 1; i <= m_trex.m_channels; i++)
                        {
                            int channel = i;
                            if (channelFileList[i - 1] != null)
                            {
                                this.PauseChannel(channel, state, false);
                            }
                        }
                        return true;

                }
            }
            catch (Exception excp)
            {
                m_trex.ExceptionError(excp);
            }
            // States not handled in the switch, such as idle, and any caught exception, both end
            // here with false.
            return false;
        }

        // Set button state
        private void SetButtonState(GlowControl button, bool b_enabled, GLOW_STATE state)
        {
            try
            {

                // When called from another thread, the call re-queues itself on the button's UI
                // thread through BeginInvoke and returns before the change is applied. The queued
                // call then takes the direct branch.
                if (button.InvokeRequired)
                {
                    button.BeginInvoke((EventHandler)delegate(Object o, System.EventArgs e)
                        {
                            this.SetButtonState(button, b_enabled, state);
                        });
                }
                else
                {
                    button.Enabled = b_enabled;
                    button.State = state;
                }
            }
            catch (Exception excp)
            {
                m_trex.ExceptionError(excp);
            }
        }

        // Set menu item state
        private void SetMenuItemState(System.Windows.Forms.ToolStripMenuItem mi, bool b_enabled)
        {
            try
            {
                // Thread access is checked on mnuMain, not on the item itself. The item's Enabled
                // change is queued through the menu strip when called from another thread.
                if (mnuMain.InvokeRequired)
                {
                    mnuMain.BeginInvoke((EventHandler)delegate(Object o, System.EventArgs e)
                        {
                            this.SetMenuItemState(mi, b_enabled);
                        });
                }
                else
                {
                    mi.Enabled = b_enabled;
                }
            }
            catch (Exception excp)
            {
                m_trex.ExceptionError(excp);
            }
        }

        // Thread for recording
        public void ThreadRecording()
        {

            try
            {
                // The loop runs until m_b_closing is set. The 1000 ms wait timeout means the flag
                // is checked again at least once a second, even when no state change is signalled.
                while(m_trex.m_b_closing == false)
                {
                    if (this.m_setNewState.WaitOne(1000, false))
                    {              
                        // The event is reset before m_recordingNewState is read. If several
                        // SetRecordingState calls arrive before the thread wakes, only the latest
                        // stored state is applied.
                        this.m_setNewState.Reset();                     
                        // Nothing is applied when the wanted state equals the current one, or when
                        // the form started closing during the wait.
                        if (m_recordingState != m_recordingNewState && m_trex.m_b_closing == false)
                        {                              
                            // Invoke is synchronous, so this thread waits until the UI thread has
                            // finished the transition. The transition runs under
                            // TReX.marker_locker.
                            this.Invoke((MethodInvoker)delegate() 
                            { 
                                 lock (TReX.marker_locker)
                                 {
                                     this.SetRecordingStateDirect(m_recordingNewState);
                                 }                                
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
        }

        // Set recording state in seperate thread
        public void SetRecordingState(RECORDING_STATE state)
        {
            logger.Trace("Recording state changed to "+state.ToString());
            try
            {                
                // Volume controls change at once on the caller's thread, before the queued
                // transition runs and whether or not it is later refused. Restart states leave the
                // controls as they are.
                switch (state)
                {
                    case RECORDING_STATE.RECORDING_START:
                        DisableVolumeControlsIfNecessary();
                        break;
                    case RECORDING_STATE.RECORDING_STOP:
                        EnableVolumeControls();
                        break;
                    case RECORDING_STATE.RECORDING_PAUSE_VOX:
                        EnableVolumeControls();
                        break;
                    case RECORDING_STATE.RECORDING_PAUSE:
                        EnableVolumeControls();
                        break;
                }
                // The state is handed over through m_recordingNewState and the m_setNewState
                // signal. ThreadRecording performs the actual transition.
                m_recordingNewState = state;
                this.m_setNewState.Set();
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
        }

        // Set recording state directly
        public bool SetRecordingStateDirect(RECORDING_STATE state)
        {
            logger.Trace("Recording state changed directly to " + state.ToString());
            try
            {                
                // In each case, the timers are adjusted first inside a try that swallows errors.
                // The checks that may refuse the transition come after that, so the timers move
                // even when false is returned.
                switch (state)
                {
                    case RECORDING_STATE.RECORDING_IDLE:
                        try
                        {
                            // Idle clears both millisecond counters and stops both timers.
                            this.m_referenceMS = 0;
                            this.m_audiofileMS = 0;

                            this.m_recordTimer.Stop();
                            this.m_pauseTimer.Stop();
                            VisualizeRecordingTimespan();
                        }
                        catch
                        {
                            //Do nothing for now..
                        }
                        // Remove markers
                        if (m_trex.LicenseApplication.MetaData == true)
                        {
                            DateTime start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                            m_trex.m_timeLine.Minimum = start;
                            m_trex.m_timeLine.Maximum = start;
                            this.m_trex.m_timeLine.UseMarkerOffset = false;
                            this.m_trex.m_timeLine.MarkerList = new MarkerList(this);
                            this.m_trex.UpdateMarkerColors();
                            this.m_trex.m_timeLine.Start(true);

                            this.AddMarker("TReX", null, "Idle", null);
                        }
                        this.WeAreRecording = false;
                        SetButtonState(this.btnRecordingPause, true, GLOW_STATE.GLOW_OFF);
                        break;

                    case RECORDING_STATE.RECORDING_START:

                        try
                        {
                            // Elapsed time restarts only from idle or stop. When the start leads
                            // into a restart from pause, the earlier counts are kept.
                            if (this.m_recordingState == RECORDING_STATE.RECORDING_IDLE || this.m_recordingState == RECORDING_STATE.RECORDING_STOP)
                            {
                                this.m_referenceMS = 0;
                                this.m_audiofileMS = 0;
                            }                            
                            this.m_referenceTimer = DateTime.Now;

                            this.m_recordTimer.Interval = 500;
                            this.m_recordTimer.Start();
                            this.m_pauseTimer.Stop();
                            VisualizeRecordingTimespan();
                        }
                        catch
                        {
                            //Do nothing for now..
                        }
                        // Check if we are in pause, if so then restart
                        if (m_recordingState == RECORDING_STATE.RECORDING_PAUSE || m_recordingState == RECORDING_STATE.RECORDING_PAUSE_VOX)
                        {
                            return this.SetRecordingStateDirect(RECORDING_STATE.RECORDING_RESTART);

                        }
                        // Check if not already recording, if so, do nothing
                        if (m_recordingState == RECORDING_STATE.RECORDING_START || m_recordingState == RECORDING_STATE.RECORDING_RESTART || m_recordingState == RECORDING_STATE.RECORDING_RESTART_VOX)
                            return false;

                        // Prepare for recording
                        if (!this.Prepare4Recording(true))
                            return false;
                        // Add markers 
                        if (m_trex.LicenseApplication.MetaData == true)
                        {
                            this.AddMarker("TReX", null, "Start recording", null);

                        }
                        // Start recording
                        if (!this.RecordingGo(RECORDING_STATE.RECORDING_START, false))
                            return false;
                        VisualizeRecordingTimespan();

                        this.m_session.PopulateTreeView(trvSessionInfo, true, true, true);

                        // Now we are recording
                        this.WeAreRecording = true;

                        // PrepareToSwitchMonitor always runs on the UI thread: through Invoke when
                        // called off it, and directly otherwise.
                        if(this.InvokeRequired)
                        {
                            this.Invoke((EventHandler)delegate(Object o, System.EventArgs e)
                            {
                                this.PrepareToSwitchMonitor(false, false);
                            });
                        }
                        else
                        {
                             this.PrepareToSwitchMonitor(false, false);
                        }
                        break;

                    case RECORDING_STATE.RECORDING_PAUSE_VOX:
                    case RECORDING_STATE.RECORDING_PAUSE:
                        try
                        {
                            this.m_recordTimer.Stop();
                            this.m_pauseTimer.Start();
                            VisualizeRecordingTimespan();
                        }
                        catch
                        {
                            //Do nothing for now..
                        }
                        // Check if recording, if not, do nothing
                        if (m_recordingState != RECORDING_STATE.RECORDING_START && m_recordingState != RECORDING_STATE.RECORDING_RESTART && m_recordingState != RECORDING_STATE.RECORDING_RESTART_VOX && m_recordingState != RECORDING_STATE.RECORDING_PAUSE_VOX)
                            return false;

                        SetButtonState(this.btnRecordingStart, true, GLOW_STATE.GLOW_OFF);

                        // When the current state is VOX pause, the outputs are already paused, so
                        // RecordingGo only updates the display.
                        if (!this.RecordingGo(state, m_recordingState == RECORDING_STATE.RECORDING_PAUSE_VOX))
                            return false;

                        // A manual pause shows an orange status and a VOX pause shows a blue one.
                        // Both add a marker and light the pause button while disabling it.
                        if (state == RECORDING_STATE.RECORDING_PAUSE)
                        {
                            // Indicate GUI is in pause : Add marker.
                            this.AddMarker("TReX", null, "Pause - manually", null);

                            SetButtonState(this.btnRecordingPause, false, GLOW_STATE.GLOW_ON);
                            this.m_frmRecordStatus.SetStatus(System.Drawing.Color.Orange, System.Drawing.Color.White, "Pause");
                        }
                        else // Pause triggered by voice operated switches
                        {
                            // Indicate GUI is in pause : Add marker.
                            this.AddMarker("TReX", null, "Pause - VOX", null);

                            SetButtonState(this.btnRecordingPause, false, GLOW_STATE.GLOW_ON);
                            this.m_frmRecordStatus.SetStatus(System.Drawing.Color.Blue, System.Drawing.Color.White, "Pause");
                        }                                                                            
                        break;

                    case RECORDING_STATE.RECORDING_RESTART_VOX:
                    case RECORDING_STATE.RECORDING_RESTART:
                        try
                        {
                            this.m_referenceTimer = DateTime.Now;
                            this.m_recordTimer.Start();
                            this.m_pauseTimer.Stop();

                            VisualizeRecordingTimespan();
                        }
                        catch
                        {
                            //Do nothing for now..
                        }
                        // Check if recording, if not, do nothing
                        if (state == RECORDING_STATE.RECORDING_RESTART_VOX && m_recordingState == RECORDING_STATE.RECORDING_PAUSE)
                            return false;
                        // A restart while already recording is refused, and a VOX restart is
                        // refused unless the current state is VOX pause.
                        if (m_recordingState == RECORDING_STATE.RECORDING_START || m_recordingState == RECORDING_STATE.RECORDING_RESTART || m_recordingState == RECORDING_STATE.RECORDING_RESTART_VOX)
                            return false;
                        if (state == RECORDING_STATE.RECORDING_RESTART_VOX && (m_recordingState != RECORDING_STATE.RECORDING_PAUSE_VOX))
                            return false;
                        if (!this.RecordingGo(state, false))
                            return false;

                        // Now we are recording
                        this.WeAreRecording = true;
                        SetButtonState(this.btnRecordingPause, true, GLOW_STATE.GLOW_OFF);

                        // Add markers 
                        this.AddMarker("TReX", null, "Restart recording", null);

                        if(this.InvokeRequired)
                        {
                            this.Invoke((EventHandler)delegate(Object o, System.EventArgs e)
                            {
                                this.PrepareToSwitchMonitor(false, false);
                            });
                        }
                        else
                        {
                            this.PrepareToSwitchMonitor(false, false);
                        }
                        break;
                    case RECORDING_STATE.RECORDING_STOP:
                        try
                        {
                            // The audio file time and the timers are cleared whether or not a
                            // recording is running.
                            this.m_audiofileMS = 0;

                            this.m_recordTimer.Stop();
                            this.m_pauseTimer.Stop();
                            VisualizeRecordingTimespan();
                        }
                        catch
                        {
                            //Do nothing for now..
                        }
                        // Check if not recording, so nothing has to be done
                        if(this.WeAreRecording == false)
                            return false;

                        // Go to stop
                        m_recordingState = RECORDING_STATE.RECORDING_STOP;
                        m_recording.StopDateTime = System.DateTime.Now;
                        m_recording.Stop.Time = m_trex.GetTimeString();
                        m_recording.Stop.Date = System.DateTime.Today.Year.ToString("0000") + "-" + System.DateTime.Today.Month.ToString("00") + "-" + System.DateTime.Today.Day.ToString("00");
                        // Add markers 
                        this.AddMarker("TReX", null, "Stop", null);
                        // The result of RecordingGo is not checked here, so a stop goes on to the
                        // tree view and export even if closing the writers reported errors.
                        this.RecordingGo(RECORDING_STATE.RECORDING_STOP, false);

                        this.m_session.PopulateTreeView(trvSessionInfo, true, true, true);

                        bool useCentralSettings = m_trex.m_flexGUI.GetVariableBoolValue("useCentralSettings");

                        if (useCentralSettings)
                        {
                            String exportingEnabled = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportEnabled.Name);
                            if (exportingEnabled.ToLower().Trim().Equals("yes"))
                            {
                                // We only want to export the newly created files and not the old ones..
                                this.ExportingInBackground = true;
                                // A new export id is created for each stop, and the export covers
                                // the file names of the session that just ended.
                                SilentExportSession(Guid.NewGuid(), m_trex.GetChannelFileNamesFromSession(m_session), m_trex.GetMarkerFileNameFromSession(m_session), m_trex.GetArchiveFileNamesFromSession(m_session));
                               
                            }
                        }
                        break;
                }
                // Every accepted transition, including stop, stores the new state here.
                this.m_recordingState = state;

                // Stop is reported as "recordingstop", and then the method calls itself for idle.
                // That nested call stores idle, reports "recordingidle" and sends its own TCCP
                // event before returning.
                if (m_recordingState == RECORDING_STATE.RECORDING_STOP)
                {                   
                    this.NotifySessionEvent(m_sessionDefinition,"recordingstop", m_session);
                    this.SetRecordingStateDirect(RECORDING_STATE.RECORDING_IDLE);
                }               
                else 
                {
                    // Send notification of session state change
                    String recordingState = null;
                    // Each VOX state is reported under the same event name as its manual
                    // counterpart, so listeners cannot tell the two apart.
                    switch(m_recordingState)
                    {
                        case RECORDING_STATE.RECORDING_IDLE:
                            recordingState = "recordingidle";
                            break;
                        case RECORDING_STATE.RECORDING_RESTART:
                            recordingState = "recordingrestart";
                            break;
                        case RECORDING_STATE.RECORDING_RESTART_VOX:
                            recordingState = "recordingrestart";
                            break;
                        case RECORDING_STATE.RECORDING_START:
                            recordingState = "recordingstart";
                            break;
                        case RECORDING_STATE.RECORDING_PAUSE:
                            recordingState = "recordingpause";
                            break;
                        case RECORDING_STATE.RECORDING_PAUSE_VOX:
                            recordingState = "recordingpause";
                            break;
                    }
                    if(recordingState != null)
                    {
                        this.NotifySessionEvent(m_sessionDefinition, recordingState, m_session);
                    }                  
                }

                // Reset the vox blocks when recording starts or restarts
                if (m_recordingState == RECORDING_STATE.RECORDING_START || m_recordingState == RECORDING_STATE.RECORDING_RESTART)
                {
                    // VOX blocks are reset only on a manual start or restart, not on a VOX
                    // restart. Block IDs start at BLOCK_ID_LD2 + 11 and step by 10 per channel, so
                    // channel 2 uses BLOCK_ID_LD2 + 21. The value written is a fixed string.
                    int voxBlockID = 11 + BLOCK_ID_LD2;
                    for (int channel = 1; channel <= m_trex.m_channels; channel++)
                    {
                        m_trex.m_audioMatrix.ApfBlockSetParam(voxBlockID, "vox", "anything ...");
                        voxBlockID = voxBlockID + 10;
                    }
                }

                // If there is a TCCP socket, then send updated recordingstate parameter
                if (m_tccp != null)
                    m_tccp.SendEVT("recordingstate", 0, new TCCPParamList("state", this.m_recordingState.ToString()));

                return true;
            }
            catch (Exception excp)
            {
                m_trex.ExceptionError(excp);
            }
            return false;
        }

        // Notify flex session event
        public void NotifySessionEvent(SessionDefinition sessionDefinition, string sessionEvent, Session session)
        {
            try
            {
                // The event is raised through the flex plug-in with the given event name, a fixed
                // description and an empty argument list.
                FlexArgList args = new FlexArgList();
                this.m_trex.m_flexPlugInTReX.NotifyEvent(sessionEvent, "Session state has changed.", args);
            }
            catch (Exception excp)
            {
                m_trex.ExceptionError(excp);
            }
        }

        /// <summary>
        /// Walks the whole control tree depth-first and sets Enabled only on AudioControl
        /// instances, which it marshals through Invoke so it can be called from any thread. It also
        /// recurses into the children of an AudioControl.
        /// </summary>
        private void EnableDisableSliders(Control control, bool enabled)
        {         
            if (control == null)
            {
                return;
            }
            AudioControl audioControl = control as AudioControl;
            if (audioControl != null)
            {
                control.Invoke((MethodInvoker)delegate()
                { 
                    control.Enabled = enabled; 
                });
            }
            foreach (Control childControl in control.Controls)
            {
                EnableDisableSliders(childControl, enabled);
            }
            
        }

        /*
         * Disables the input controls when recording starts, if so configured.
         */ 
        private void DisableVolumeControlsIfNecessary()
        {
            // Volume controls are disabled at start only when the disable-when-recording option is
            // set.
            if (this.m_b_disableRecordingVolumeWhenRecording == true && pnlChannels != null)
            {
                EnableDisableSliders(pnlChannels, false);
            }
        }

        
        /// <summary>
        /// Applies m_b_disableRecordingVolume in both directions: when it is true the controls are
        /// disabled, and when it is false they are enabled.
        /// </summary>
        private void DisableOrEnableVolumeControls()
        {
            if (this.m_b_disableRecordingVolume == true && pnlChannels != null)
            {
                EnableDisableSliders(pnlChannels, false);
            }
            else if (this.m_b_disableRecordingVolume == false && pnlChannels != null)
            {
                EnableDisableSliders(pnlChannels, true);
            }
        }

        /*
         * Enables all controls even if the recording was started.
         */ 
        private void EnableVolumeControls()
        {            
            // Controls are re-enabled only when m_b_disableRecordingVolume is false. With that
            // option set, the sliders stay disabled after a stop or pause.
            if (this.m_b_disableRecordingVolume == false && pnlChannels != null)
            {
                EnableDisableSliders(pnlChannels, true);
            }
        }
        #endregion

        #region Event Handlers
        // User Interface event handlers
        private void btnRecordingStart_Click(object sender, System.EventArgs e)
        {
            logger.Info("User requested to start the recording");
            // Start is queued for the recording thread, not run on the click.
            SetRecordingState(RECORDING_STATE.RECORDING_START);
        }

        private void btnRecordingPause_Click(object sender, System.EventArgs e)
        {
            // When the confirmation option is on, the pause is queued only if the user answers yes
            // in a 400 by 200 dialog.
            if (this.m_b_showConfirmationboxOnPauseRecording)
            {
                if (m_trex.AskYesNo("Pause recording?", "Are you sure you want to pause the recording?", 400, 200) == System.Windows.Forms.DialogResult.Yes)
                {
                    logger.Info("User requested to pause the recording");
                    SetRecordingState(RECORDING_STATE.RECORDING_PAUSE);
                }
            }
            else
            {               
                logger.Info("User requested to pause the recording");
                SetRecordingState(RECORDING_STATE.RECORDING_PAUSE);
            
            }
        }

        private void btnRecordingSplit_Click(object sender, System.EventArgs e)
        {
            if (this.m_b_showConfirmationboxOnSplitRecording)
            {
                if (m_trex.AskYesNo("Split recording?", "Are you sure you want to split the recording?", 400, 200) == System.Windows.Forms.DialogResult.Yes)
                {
                    logger.Info("User requested to split the recording");
                    // The central settings are stored in the flex GUI first, because the split
                    // reads useCentralSettings and the export flag from there. The split then runs
                    // at once on the UI thread, and its result is not used.
                    StoreCentralSettingsInFlexGUI();
                    SplitRecordingSessionWithOverlap(this.m_overlapWhenSplitting);                    
                }
            }
            else
            {
                logger.Info("User requested to split the recording");
                StoreCentralSettingsInFlexGUI();
                SplitRecordingSessionWithOverlap(this.m_overlapWhenSplitting);
            }
        }

        private void btnRecordingStop_Click(object sender, System.EventArgs e)
        {
            if (this.m_b_showConfirmationboxOnStopRecording)
            {
                if (m_trex.AskYesNo("Stop recording?", "Are you sure you want to stop the recording?", 400, 200) == System.Windows.Forms.DialogResult.Yes)
                {
                    logger.Info("User requested to stop the recording");
                    // The central settings are stored before the stop is queued, so the later stop
                    // transition finds the export variables it reads.
                    StoreCentralSettingsInFlexGUI();
                    SetRecordingState(RECORDING_STATE.RECORDING_STOP);
                }
            }
            else
            {
                logger.Info("User requested to stop the recording");
                StoreCentralSettingsInFlexGUI();
                SetRecordingState(RECORDING_STATE.RECORDING_STOP);

            } 
        }

        #endregion
    }
}
