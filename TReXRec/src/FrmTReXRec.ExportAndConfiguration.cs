/*
 * Runs the recorder form's background export, its shutdown path, user markers, configuration
 * dialogs and the embedded web server. SilentExportSession checks the central settings variables
 * and hands the session files to an FTP or SMB exporter. Progress comes in through
 * UpdateExportStatus, which moves onto the UI thread, records each export by Guid in
 * m_silentexports and repaints the status bar from the most recently started export. Settings move
 * between controls and FlexGUI in a fixed order: UpdateUserConfig copies control values into
 * variables and then into config values, the config dialog edits those, and on OK they are applied
 * back to variables and saved. ExportingInBackground blocks closing until
 * ReleaseExportLockIfAllowed finds no tracked exports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using FlexPlugIn;
using NLog;
using tuclib.src;
using tccp;

namespace TReX
{
    public partial class FrmTReXRec : System.Windows.Forms.Form, IFlexPlugIn, 
        ITReX, 
        tuclib.src.ITimeLine, ISlider, ITCCP, ITCCP_TCP
    {
        #region Exports

        /// <summary>
        /// Exports the session files in the background using the configured export method
        /// </summary>
        /// <param name="channelFileNames"></param>
        /// <param name="markerFileName"></param>
        /// <param name="archives"></param>
        public void SilentExportSession(Guid id, ArrayList channelFileNames, string markerFileName, Dictionary<string, List<string>> archives)
        {
            // Stop preview listening
            if (m_b_filePreListening)
            {
                if (this.InvokeRequired)
                {
                    SwitchMonitor(false, 0, false, false);
                }
                else
                {
                    SwitchMonitor(false, 0, false, false);
                }
            }

            // Preview listening is stopped before any of the checks below, so it is switched off
            // even when the export is then cancelled.
            logger.Info("Silently exporting session (in background) ...");

            try
            {
                // Get the settings from the central settings (latest) if applicable
                bool useCentralSettings = m_trex.m_flexGUI.GetVariableBoolValue("useCentralSettings");
                // Silent export runs only when central settings are enabled and loaded; if either
                // check fails, the method returns quietly with a trace entry, not a warning.
                if (!useCentralSettings)
                {
                    logger.Trace("Silent export cancelled due to central settings not enabled");
                    return;
                }
                if (m_trex.m_centralSettings == null)
                {
                    logger.Trace("Silent export cancelled due to no central settings found");
                    return;
                }
                // A null ExportMethod is handled like an unknown method: a warning is logged and
                // nothing is exported.
                if (m_trex.m_centralSettings.ExportMethod != null)
                {
                    // The central settings objects only supply variable names; the values are read
                    // fresh from FlexGUI on every export, so edits take effect with the next
                    // session exported.
                    string exportEnabled = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportEnabled.Name);
                    // The comparison ignores case and surrounding spaces, so " Yes " enables
                    // export; any other text, including empty, cancels it.
                    if (!exportEnabled.ToLower().Trim().Equals("yes"))
                    {
                        logger.Trace("Silent export cancelled due to not enabled");
                        return;
                    }

                    string exportMethod = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportMethod.Name);
                    string exportSource = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportSource.Name);
                    // Only the source value "zip" selects archive export; every other value passes
                    // false to the exporter.
                    bool exportArchive = exportSource.ToLower().Trim().Equals("zip");

                    // Method names use the same trimmed, case-insensitive matching; e.g. "FTP"
                    // takes the FTP path and "smb " the SMB path.
                    if (exportMethod.ToLower().Trim().Equals("ftp"))
                    {
                        logger.Info("Silently exporting session via FTP (in background) ...");
                        SilentFTPExportSession(id, channelFileNames, markerFileName, archives, exportArchive);
                    }
                    else if (exportMethod.ToLower().Trim().Equals("smb"))
                    {
                        logger.Info("Silently exporting session via SMB (in background) ...");
                        SilentSMBExportSession(id, channelFileNames, markerFileName, archives, exportArchive);
                    }
                    else
                    {
                        logger.Warn("No valid export method was found for exporting in background! Silent export cancelled.");
                    }
                }
                else
                {
                    logger.Warn("No valid export method was found for exporting in background! Silent export cancelled.");
                }
            }
            catch (Exception exc)
            {
                // Any exception from reading settings or starting an exporter is reported through
                // ExceptionError instead of propagating to the caller.
                m_trex.ExceptionError(exc);
            }
        }

        /// <summary>
        /// Reads the FTP settings from FlexGUI at call time and passes them, the session's file
        /// lists and the same id to a new SilentFTPUpload, then starts it.
        /// </summary>
        private void SilentFTPExportSession(Guid id, ArrayList channelFileNames, string markerFileName, Dictionary<string, List<string>> archives, bool exportarchive)
        {
            logger.Trace("Preparing silent FTP export ...");

            // Get the latest settings
            string exportDirectoryTemplate = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportDirectoryTemplate.Name);
            string exportFTPServerIP = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportFTPServerIP.Name);
            string exportFTPServerPort = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportFTPServerPort.Name);
            string exportFTPmakedirectorycommand = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportFTPmakedirectorycommand.Name);
            string exportFTPchangedirectorycommand = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportFTPchangedirectorycommand.Name);
            string exportUser = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportUser.Name);
            string exportPassword = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportPassword.Name);
            string exportMaxRetries = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportMaxRetries.Name);
            int exportMaxRetriesInt;
            // A value that is not an integer, such as empty or "abc", becomes 0, and a negative
            // value such as "-3" is raised to 0, so the exporter always gets a retry count of 0 or
            // more; "5" stays 5.
            if (!int.TryParse(exportMaxRetries, out exportMaxRetriesInt))
            {
                exportMaxRetriesInt = 0;
            }
            if (exportMaxRetriesInt < 0)
            {
                exportMaxRetriesInt = 0;
            }
            // The password is logged as a fixed mask, never its value; user, server and port
            // appear as plain text in the trace log.
            logger.Trace("Silent export to FTP server " + exportFTPServerIP + ", Port " + exportFTPServerPort + ", User " + exportUser + ", Password ******** (max retries: " + exportMaxRetriesInt + ")");

            // Do the export silently
            logger.Trace("Starting silent FTP export ...");
            // All settings and file lists go to the upload object's constructor; Start then begins
            // the transfer, and this method does not inspect any result.
            SilentFTPUpload upload = new SilentFTPUpload(
                id,
                m_trex,
                this,
                channelFileNames,
                markerFileName,
                archives,
                exportDirectoryTemplate,
                exportFTPServerIP,
                exportFTPServerPort,
                exportFTPmakedirectorycommand,
                exportFTPchangedirectorycommand,
                exportUser,
                exportPassword,
                exportMaxRetriesInt,
                exportarchive
            );
            upload.Start();
        }

        /// <summary>
        /// Works like the FTP path, but for an SMB share: the same template, credentials and retry
        /// handling, with the share path in place of server, port and directory commands.
        /// </summary>
        private void SilentSMBExportSession(Guid id, ArrayList channelFileNames, string markerFileName, Dictionary<string, List<string>> archives, bool exportarchive)
        {
            logger.Trace("Preparing silent SMB export ...");

            // Get the latest settings
            string exportSMBPath = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportSMBPath.Name);
            string exportDirectoryTemplate = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportDirectoryTemplate.Name);
            string exportUser = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportUser.Name);
            string exportPassword = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportPassword.Name);
            string exportMaxRetries = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportMaxRetries.Name);
            int exportMaxRetriesInt;
            // Uses the same retry normalization as the FTP path: values that cannot be parsed, and
            // negative values, become 0.
            if (!int.TryParse(exportMaxRetries, out exportMaxRetriesInt))
            {
                exportMaxRetriesInt = 0;
            }
            if (exportMaxRetriesInt < 0)
            {
                exportMaxRetriesInt = 0;
            }
            logger.Trace("Silent export to SMB share " + exportSMBPath + ", User " + exportUser + ", Password ******** (max retries: " + exportMaxRetriesInt + ")");

            // Do the export silently
            logger.Trace("Starting silent SMB export ...");
            // The argument order differs from SilentFTPUpload: the share path comes before the
            // directory template. Keep it matched to the SilentSMBExport constructor when editing.
            SilentSMBExport export = new SilentSMBExport(
                id,
                m_trex,
                this,
                channelFileNames,
                markerFileName,
                archives,
                exportSMBPath,
                exportDirectoryTemplate,
                exportUser,
                exportPassword,
                exportMaxRetriesInt,
                exportarchive
            );
            export.Start();
        }
        
        /// <summary>
        /// Shows one export status in the status strip, checking three cases in order: error, in
        /// progress, finished. It receives the most recently started export, which is not
        /// necessarily the one that just reported.
        /// </summary>
        private void VisualizeExportStatus(SilentExportStatus status)
        {
            // Export error
            if (status.Error)
            {
                logger.Warn("Silent export failed!");
                toolStripStatusExportProgress.Visible = false;
                toolStripStatusExport.Text = "Error occurred during last export";
                // The configured error text and the optional message box are used only when their
                // central settings entries exist and the text is not blank; otherwise the generic
                // error line stays.
                if (m_trex.m_centralSettings.ExportErrorMessage != null)
                {
                    string exportErrorMessage = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportErrorMessage.Name);
                    if (exportErrorMessage.Trim().Length > 0)
                    {
                        toolStripStatusExport.Text = toolStripStatusExport.Text + ": " + exportErrorMessage;
                        if (m_trex.m_centralSettings.ExportDisplayErrorMessageBox != null)
                        {
                            string exportDisplayErrorMessageBox = m_trex.m_flexGUI.GetVariableStringValue(m_trex.m_centralSettings.ExportDisplayErrorMessageBox.Name);
                            // A message box appears only for a trimmed, case-insensitive "yes",
                            // and only when an error message text is configured.
                            if (exportDisplayErrorMessageBox.ToLower().Trim().Equals("yes"))
                            {
                                m_trex.Error("An error occurred while exporting the recording files", exportErrorMessage);
                            }
                        }
                    }
                }
                return;
            }

            // In the middle of exporting files
            if (status.Exporting)
            {
                // Example: a total of 1000000 with 250000 completed gives 750000 remaining;
                // FileSize formats each number for the status text, while the log shows raw bytes.
                logger.Trace("Silently exporting " + status.TotalFileSize + " bytes, " + status.CompletedFileSize + " bytes completed, " + (status.TotalFileSize - status.CompletedFileSize) + " bytes remaining ...");
                toolStripStatusExport.Text = "Exporting " + m_trex.FileSize(status.TotalFileSize) + ": " + m_trex.FileSize(status.CompletedFileSize) + " completed; " + m_trex.FileSize(status.TotalFileSize - status.CompletedFileSize) + " remaining";
                toolStripStatusExportProgress.Visible = true;
                // Maximum is set before Value, and UpdateExportStatusLocal keeps completed at or
                // below total, so Value never exceeds Maximum, which ToolStripProgressBar would
                // reject.
                toolStripStatusExportProgress.Maximum = status.TotalFileSize;
                toolStripStatusExportProgress.Value = status.CompletedFileSize;
                return;
            }
            else
            {
                // No other exports pending, return status to last update time
                if (m_silentexports == null || m_silentexports.Count <= 1)
                {
                    // Export completed
                    toolStripStatusExportProgress.Visible = false;
                    // This branch runs only when at most one export is tracked. The finished
                    // export is still in m_silentexports at this point, because
                    // UpdateExportStatusLocal removes it after visualizing, so a count of 1 means
                    // no other export is running.
                    string timestamp;
                    // A DateTime that was never assigned has Year 1 and shows "unknown"; a real
                    // export time shows the date and short time joined by an underscore.
                    if (m_datetimeLastExport.Year > 1)
                    {
                        logger.Trace("Last successful silent export: " + m_datetimeLastExport.ToShortDateString() + "_" + m_datetimeLastExport.ToLongTimeString());
                        timestamp = m_datetimeLastExport.ToShortDateString() + "_" + m_datetimeLastExport.ToShortTimeString();
                    }
                    else
                    {
                        logger.Trace("Last successful silent export: unknown");
                        timestamp = "unknown";
                    }
                    toolStripStatusExport.Text = "Last successful export: " + timestamp;
                }
            }
        }

        /// <summary>
        /// Stores the report for one export, repaints from the most recently started export, and
        /// drops the entry once it reports an error or completion. UpdateExportStatus calls it on
        /// the UI thread.
        /// </summary>
        private void UpdateExportStatusLocal(Guid id, bool error, bool exporting, int totalFileSize, int completedFileSize, DateTime startTime)
        {
            // Keep the total at least as large as the completed size
            if (completedFileSize > totalFileSize)
            {
                // Example: a total of 1000 with 1200 completed is stored as 1200/1200, so the
                // progress bar never gets a value above its maximum.
                totalFileSize = completedFileSize;
            }

            // Create storage if necessary
            if (m_silentexports == null)
            {
                // The dictionary is created on the first report; the other members treat null the
                // same as empty.
                m_silentexports = new Dictionary<Guid, SilentExportStatus>();
            }

            // Update status
            if (m_silentexports.ContainsKey(id))
            {
                // Each report replaces the whole status object for its id; a report for a new id
                // adds an entry.
                m_silentexports[id] = new SilentExportStatus(error, exporting, totalFileSize, completedFileSize, startTime);
            }
            else
            {
                m_silentexports.Add(id, new SilentExportStatus(error, exporting, totalFileSize, completedFileSize, startTime));
            }

            // Visualize most recent status
            SilentExportStatus latest = GetLatestExportStatus();
            // Null only when no stored entry has a start time later than DateTime.MinValue.
            if (latest != null)
            {
                VisualizeExportStatus(latest);
            }

            // Clean-up completed exports
            if (error || !exporting)
            {
                // Removal comes after the repaint, so the final error or completion state of this
                // export is still shown. VisualizeExportStatus also still counts this entry when
                // deciding whether other exports are pending.
                m_silentexports.Remove(id);
            }
        }

        /// <summary>
        /// Picks the tracked export with the latest StartTime by comparing against a starting value
        /// of DateTime.MinValue. Example: exports started at 10:00 and 10:05 return the 10:05 one.
        /// With equal start times, the one enumerated first is kept because the comparison is
        /// strict. Entries with a null status or a MinValue start are never chosen, and if nothing
        /// beats the starting value the result is null.
        /// </summary>
        private SilentExportStatus GetLatestExportStatus()
        {
            // No storage
            if (m_silentexports == null)
            {
                return null;
            }

            // Find latest starting
            SilentExportStatus latest = new SilentExportStatus(false, false, 0, 0, DateTime.MinValue);
            foreach (KeyValuePair<Guid, SilentExportStatus> pair in m_silentexports)
            {
                if (pair.Value != null && pair.Value.StartTime > latest.StartTime)
                {
                    latest = pair.Value;
                }
            }

            // Return latest in storage, else nothing
            if (latest.StartTime > DateTime.MinValue)
            {
                return latest;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Update for all silent exports the export status on advance, done or error
        /// </summary>
        public void UpdateExportStatus(Guid id, bool error, bool exporting, int totalFileSize, int completedFileSize, DateTime startTime)
        {
            // Export reports may arrive off the UI thread; Invoke runs the update on the form's
            // thread and blocks the caller until it finishes, since status strip controls must be
            // touched on their own thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler(delegate
                {
                    UpdateExportStatusLocal(id, error, exporting, totalFileSize, completedFileSize, startTime);
                }));
            }
            else
            {
                UpdateExportStatusLocal(id, error, exporting, totalFileSize, completedFileSize, startTime);
            }
        }

        /// <summary>
        /// Check export threads and if none, stop locking
        /// </summary>
        public void ReleaseExportLockIfAllowed()
        {
            // The export lock is cleared only when no export status is tracked; the monitor
            // preparation below runs in both cases.
            if (m_silentexports == null || m_silentexports.Count <= 0)
            {
                ExportingInBackground = false;
            }
            // PrepareToSwitchMonitor is moved onto the UI thread, while the lock check above runs
            // on the calling thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler(delegate
                {
                    PrepareToSwitchMonitor(true, false);
                }));
            }
            else
            {
                PrepareToSwitchMonitor(true, false);
            }
        }

        #endregion

        #region GUI-events

        /// <summary>
        /// Cancels closing during a background export or a recording, and otherwise asks for
        /// confirmation. After that it shuts down in this order: hide the windows, stop monitoring,
        /// mark closing, move recording toward idle, close m_tccp, persist view and user settings,
        /// release the audio matrix, and upload central settings files.
        /// </summary>
        private void FrmTReXRec_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                //Ignore the form closing when starting up, this allows to use the close-function when the form is not done loading yet
                if (m_b_starting)
                {
                    // Returning without setting e.Cancel lets the close go ahead without
                    // confirmation and without any of the saving steps below.
                    return;
                }

                //If there is an export going on, we should not allow to close the software
                if (ExportingInBackground)
                {
                    m_trex.Message("Exit TReX", "TReX Recorder can't exit", "TReX Recorder can't exit due to an ongoing export. Please wait until the file export is finished.", MESSAGE_TYPE.MT_OK, BUTTON_TYPE.BT_OK, "", 450, 220, false);
                    // Setting e.Cancel keeps the form open; nothing below runs, so no settings are
                    // saved for this attempt.
                    e.Cancel = true;
                    return;
                }

                //Check the recording state and let the user decide to close or not
                logger.Info("User requested to shut down the TReX Recorder application");
                // Any state other than RS_IDLE, including pause and RS_TO_BE_IDLE, refuses to
                // close; only the idle state asks the user.
                if (m_recordingState != RECORDING_STATE.RS_IDLE)
                {
                    if (m_recordingState != RECORDING_STATE.RS_IDLE)
                    {
                        logger.Info("User requested to shut down TReX Recording, but failed because there is a recording ongoing");
                        m_trex.ApplicationError("T-ReX is recording. Can't exit", "Can't exit T-ReX while recording. Please stop recording first.");
                        e.Cancel = true;
                        return;
                    }
                }
                else
                {
                    // Any answer other than Yes, including closing the dialog, cancels the close.
                    DialogResult result = m_trex.AskYesNo("Exit T-ReX ?", "Are you sure ?", 340, 220);
                    if (DialogResult.Yes != result)
                    {
                        logger.Info("User requested to shut down TReX Recorder, but cancelled in the confirmation window");
                        e.Cancel = true;
                        return;
                    }
                }

                //Close down the application
                m_frmRecordStatus.Hide();
                this.Hide();

                // Deactivate monitoring
                SwitchMonitor(false, 0, true, false);

                m_trex.m_b_closing = true;
                logger.Trace("Stopping the recording to close down TreX Recorder");
                SetRecordingState(RECORDING_STATE.RS_TO_BE_IDLE);

                m_tccp.Close();

                // Window state is stored as the text Normal, Minimized or Maximized; any state
                // other than the first two is saved as Maximized.
                if (WindowState == FormWindowState.Normal)
                {
                    m_trex.m_flexGUI.SetVariable("windowState", "Normal", false, true);
                }
                else if (WindowState == FormWindowState.Minimized)
                {
                    m_trex.m_flexGUI.SetVariable("windowState", "Minimized", false, true);
                }
                else
                {
                    m_trex.m_flexGUI.SetVariable("windowState", "Maximized", false, true);
                }

                // Menu check states are stored as the bool strings "True" or "False".
                m_trex.m_flexGUI.SetVariable("viewAudio", audioToolStripMenuItem.Checked.ToString(), false, true);
                m_trex.m_flexGUI.SetVariable("viewMarkerTimeline", markersTimelineToolStripMenuItem.Checked.ToString(), false, true);
                // A zero height or width would divide by zero; the empty catch skips only the
                // splitter values, so the user config below is still saved.
                try
                {
                    // Splitter positions are saved as a whole percentage of the container's height
                    // or width, depending on orientation. E.g. a distance of 200 in an 800 pixel
                    // high horizontal split saves 25; integer division drops fractions, so 199
                    // saves 24.
                    int sizeMainPercentage = spcMain.SplitterDistance * 100 / (spcMain.Orientation == Orientation.Horizontal ? spcMain.Height : spcMain.Width);
                    m_trex.m_flexGUI.SetVariable("splitterDistanceMain", sizeMainPercentage.ToString(), false, true);
                    int sizeRecordingPercentage = spcAudioSession.SplitterDistance * 100 / (spcAudioSession.Orientation == Orientation.Horizontal ? spcAudioSession.Height : spcAudioSession.Width);
                    m_trex.m_flexGUI.SetVariable("splitterDistanceAudioSession", sizeRecordingPercentage.ToString(), false, true);
                }
                catch
                {
                }
                // Slider and wheel values are copied into FlexGUI variables first, so
                // UserConfigSave writes the final on-screen values.
                UpdateUserConfig();
                m_trex.m_flexGUI.UserConfigSave();

                m_trex.NotifyErrors = false;

                DeInitializeAudioMatrix(true);

                // Overwrite the central settings files
                if (m_b_overwriteCentralsettingfiles)
                {
                    // Runs after the user config is saved, and only when the flag loaded from
                    // overwriteCentralsettingsfile in ConfigUpdateRecording is set.
                    UploadLocalFileToCentralLocationIfChanges("trex_centralsettings.xml");
                    UploadLocalFileToCentralLocationIfChanges("trex_session_definition.xml");
                }

                logger.Info("Shutting down TreX Recorder ...");
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        #endregion

        #region Menu item clicks

        /// <summary>
        /// Add a user marker (trigger by Numpad+ key or main window menu item or 
        /// button in small window)
        /// </summary>
        private void AddUserMarker()
        {
            try
            {
                logger.Info("User requested to add user marker");
                // With the pause block on, markers are ignored during RS_PAUSING and
                // RECORDING_PAUSE_VOX; with the stop block on, they are ignored during RS_IDLE and
                // RS_TO_BE_IDLE. Every other state accepts a marker.
                if (m_b_blockMarkerUserPause)
                {
                    if (m_recordingState == RECORDING_STATE.RS_PAUSING || m_recordingState == RECORDING_STATE.RECORDING_PAUSE_VOX)
                    {
                        return;
                    }
                }
                if (m_b_blockMarkerUserStop)
                {
                    if (m_recordingState == RECORDING_STATE.RS_IDLE || m_recordingState == RECORDING_STATE.RS_TO_BE_IDLE)
                    {
                        return;
                    }
                }
                // While a split overlaps the previous recording, the marker is added to the
                // current recording and a copy also goes into m_oldRecording's marker list.
                if (IsOverlapping)
                {
                    DateTime now = m_trex.GetTime();
                    // The offset in the old recording is m_referenceMSBeforeSplit plus
                    // m_currentOverlapInMiliseconds, minus m_markerSubstractTime seconds. E.g.
                    // 60000 ms + 5000 ms - 10 s gives 55 s; a result below zero is clamped to
                    // zero.
                    TimeSpan markerOffset = TimeSpan.FromMilliseconds(m_referenceMSBeforeSplit + m_currentOverlapInMiliseconds);
                    markerOffset -= new TimeSpan(0, 0, m_markerSubstractTime);
                    if (markerOffset.TotalSeconds < 0)
                    {
                        markerOffset = TimeSpan.Zero;
                    }
                    // old marker
                    Marker userMarker = m_trex.AddUserMarker(m_trex.GetTime(m_markerSubstractTime), m_trex.GetTimeOffset(m_markerSubstractTime));
                    if (userMarker != null)
                    {
                        // The copy reuses type, ID, name and info from the new marker but takes
                        // the unadjusted current time, while the marker in the current recording
                        // uses the time reduced by m_markerSubstractTime. The copy is added only
                        // when AddUserMarker returned a marker.
                        m_oldRecording.MarkerList.Add(userMarker.Type, userMarker.ID, userMarker.Name, userMarker.Info, now, markerOffset, true);
                    }
                }
                else
                {
                    m_trex.AddUserMarker(m_trex.GetTime(m_markerSubstractTime), m_trex.GetTimeOffset(m_markerSubstractTime));
                }
            }
            catch (Exception exc)
            {
                // Exceptions are reported instead of thrown because this runs from key, menu and
                // button handlers.
                m_trex.ExceptionError(exc);
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Goes through FrmTReXRec_FormClosing, so the same export, recording and confirmation
            // checks apply.
            Close();
        }

        private void sessionDefinitionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Session definition edits are refused unless the recorder is idle, and then
                // require the technical password.
                if (m_recordingState != RECORDING_STATE.RS_IDLE)
                {
                    m_trex.ApplicationError("Can't open the configuration window", "It is not allowed to change the configuration while recording a session.");
                    return;
                }
                if (!m_trex.Prompt4Password("technicalPassword", 400, 250))
                {
                    return;
                }
                FrmSessionDefinition sessionDefinition = new FrmSessionDefinition(m_trex, m_sessionDefinition, m_trex.m_headerCellStyle, m_trex.m_cellStyleRecordingIdle);
                if (DialogResult.OK == sessionDefinition.ShowDialog())
                {
                    // Only a confirmed dialog saves anything. The edited definition is saved
                    // first; the template question follows because the change invalidates the
                    // current template, and the GUI is refreshed whether or not the user picks a
                    // template.
                    SaveSessionDefinition(sessionDefinition.SessionDefinition);

                    if (DialogResult.Yes == m_trex.AskYesNo("Select a session template ?", "The session definition has changed. The current session template became invalid. Please select a proper session template before starting recording ! Select a session template now ?", 500, 250))
                    {
                        SelectSessionTemplate();
                    }
                    UpdateGUI2SessionDefinition();
                }
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Walks the control tree depth first, writing each Slider's Value into the FlexGUI
        /// variable named by its VariableName. Sliders are not searched for nested controls; every
        /// other control is descended into. An exception is caught at the level where it occurs:
        /// the rest of that level is skipped, and the parent loop continues with its next child.
        /// </summary>
        private void UpdateUserConfigControl(Control control)
        {
            try
            {
                foreach (Control child in control.Controls)
                {
                    if (child is Slider)
                    {
                        Slider wheSlider = (Slider)child;
                        m_trex.m_flexGUI.SetVariable(wheSlider.VariableName, wheSlider.Value.ToString(), true, true);
                    }
                    else
                    {
                        UpdateUserConfigControl(child);
                    }
                }
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        /// <summary>
        /// Copies the live control values into FlexGUI variables and then into the config values,
        /// so the configuration dialog and UserConfigSave see what is on screen.
        /// </summary>
        private void UpdateUserConfig()
        {
            try
            {
                // import all sliders in FlexGUI
                UpdateUserConfigControl(pnlChannels);
                UpdateUserConfigControl(pnlChannelsControl);

                logger.Info("Update monitor volume: " + wheMonitor.Value.ToString());
                m_trex.m_flexGUI.SetVariable("stereoOutVolume", wheMonitor.Value.ToString(), false, true);

                logger.Info("Update vox level threshold: " + wheVoxLevel.Value.ToString());
                m_trex.m_flexGUI.SetVariable("voxLevelThreshold", wheVoxLevel.Value.ToString(), false, true);

                logger.Info("Update vox pause threshold: " + wheVoxPause.Value.ToString());
                m_trex.m_flexGUI.SetVariable("voxPauseTimeThreshold", wheVoxPause.Value.ToString(), false, true);

                logger.Info("Update vox split threshold: " + wheVoxSplit.Value.ToString());
                m_trex.m_flexGUI.SetVariable("voxSplitTimeThreshold", wheVoxSplit.Value.ToString(), false, true);

                // No selection (index -1) is stored as channel 0.
                int monitorChannelIndex = cboOutputChannel.SelectedIndex >= 0 ? cboOutputChannel.SelectedIndex : 0;
                logger.Info("Update monitor channel: " + monitorChannelIndex.ToString());
                m_trex.m_flexGUI.SetVariable("stereoOutChannel", monitorChannelIndex.ToString(), false, true);


                // update the GUI configVariables
                m_trex.m_flexGUI.FlexVariableList.ApplyVariableValues2ConfigValues();
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }
        /// <summary>
        /// Checks each input device against the current sample frequency and allows at most one
        /// device with useInput set to 1, showing an error for each problem found. Returns false if
        /// any check failed.
        /// </summary>
        private bool CheckInputs()
        {
            int nr_of_asio_devices_configured = 0;

            string deviceType = null;
            bool useCoop = false;
            int useInput = 0;
            int useOutput = 0;
            string ioDeviceName = null;
            string ioLineName = null;
            string ioRoutingLineName = null;
            int useBeep = 0;
            bool b_ok = true;

            try
            {
                // CHeck devices
                for (int device_i = 1; device_i <= m_trex.m_inputs; device_i++)
                {
                    // Input devices are numbered from 1 to m_inputs inclusive; a device for which
                    // GetInputParameters returns false is skipped.
                    if (GetInputParameters(device_i, out deviceType, out useCoop, out useInput, out useOutput, out ioDeviceName, out ioLineName, out ioRoutingLineName, out useBeep))
                    {
                        if (1 == useInput)
                        {
                            // The device is counted before the lookup, so a device marked for
                            // input counts even if its name is not in m_deviceList.
                            nr_of_asio_devices_configured++;
                        }
                        foreach (IODevice ioDevice in m_trex.m_deviceList)
                        {
                            if (ioDevice.Name == ioDeviceName)
                            {
                                if (ioDevice.InputList == null)
                                {
                                    // A matching device without an input list ends the check at
                                    // once with false and no message; later inputs are not
                                    // checked.
                                    return false;
                                }
                                foreach (IOLine ioLine in ioDevice.InputList)
                                {
                                    if (ioLine.Name == ioLineName)
                                    {
                                        if (!ioLine.SupportsFrequency(m_trex.m_frequency))
                                        {
                                            // Checking continues after a mismatch, so several
                                            // unsupported lines each get their own error message.
                                            b_ok = false;
                                            m_trex.ApplicationError("Mismatch in sample frequency", "The request sample frequency " + m_trex.m_frequency + " is not supported by device '" + ioDeviceName + "', line '" + ioLine.Name + "'! Please select one of the following sample frequencies, supported by this device: " + ioLine.SampleRatesString + ".");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Example: two inputs with useInput 1 give a count of 2 and one extra error, even
                // if their frequencies are fine.
                if (nr_of_asio_devices_configured > 1)
                {
                    b_ok = false;
                    m_trex.ApplicationError("Error during device configuration", "Only one ASIO device can be selected at the time!");
                }
            }
            catch (Exception exc)
            {
                // After an exception, the result is whatever b_ok held at that point.
                m_trex.ExceptionError(exc);
            }
            return b_ok;
        }

        /// <summary>
        /// Opens the FlexGUI configuration dialog for one category after the password and
        /// recording-state checks, then applies the edited values and refreshes only the parts tied
        /// to that category. Returns true only when the user confirms and every refresh step
        /// succeeds; cancelling, a wrong password or a failed audio rebuild return false.
        /// </summary>
        private bool Config(string category, int width, int height, string caption, bool b_allowWhenRecording)
        {
            FlexGUI.FormFlexConfig cfg = null;

            logger.Trace("Config: " + category + "; " + caption);
            try
            {
                // b_allowWhenRecording lets a caller open a category during recording; without it,
                // any non-idle state refuses.
                if (!b_allowWhenRecording && m_recordingState != RECORDING_STATE.RS_IDLE)
                {
                    logger.Warn("Config-method is not allowed when recording and should not occur!");
                    m_trex.ApplicationError("Can't open the configuration window", "It is not allowed to change the configuration while recording a session.");
                    return false;
                }

                // Only the "interface" category uses interfacePassword; every other category asks
                // for technicalPassword.
                if (category.Equals("interface"))
                {
                    if (!m_trex.Prompt4Password("interfacePassword", 400, 250))
                    {
                        logger.Info("User failed to enter the correct password");
                        return false;
                    }
                }
                else
                {
                    if (!m_trex.Prompt4Password("technicalPassword", 400, 250))
                    {
                        logger.Info("User failed to enter the correct password");
                        return false;
                    }
                }

                // On-screen slider and wheel values are pushed into the config values first, so
                // the dialog starts from what is on screen.
                UpdateUserConfig();

                cfg = new FlexGUI.FormFlexConfig(
                    m_trex.m_flexGUI,
                    "T-ReX configuration - " + caption,
                    category,
                    m_trex.m_backcolorForms,
                    m_trex.m_backcolorPanels,
                    m_trex.m_backcolorControls,
                    m_trex.m_forecolor,
                    width,
                    height,
                    300,
                    btnDummy);
                cfg.ShowDialog();

                // ApplyConfigValues2VariableValues is the reverse of the last step in
                // UpdateUserConfig. It must run before UserConfigSave and before the refresh steps
                // below read the variables.
                if (cfg.OK)
                {
                    // update the FlexVariableList
                    m_trex.m_flexGUI.FlexVariableList.ApplyConfigValues2VariableValues();
                    m_trex.m_flexGUI.UserConfigSave();

                    if ("interface" == category)
                    {
                        logger.Trace("Update interface");
                        m_trex.UpdateGUI(this);
                        ShowRecordStatus();
                    }

                    if ("markers" == category)
                    {
                        logger.Trace("Update markers");
                        m_trex.UpdateTimelineAppearance();
                        ShowTimeLineParameters();
                    }

                    if ("recording-audio" == category || "recording-audio-advanced" == category)
                    {
                        logger.Trace("Reinitialize audio matrix");
                        // For audio categories the matrix is torn down and rebuilt; if rebuilding
                        // fails, the method returns false before the matrix is started and before
                        // the session GUI refresh.
                        DeInitializeAudioMatrix(false);
                        if (!InitializeAudioMatrix())
                        {
                            return false;
                        }
                        DisableOrEnableVolumeControls();
                    }

                    if ("recording-general" == category)
                    {
                        // Reloads the recording variables (which also restarts the web server),
                        // then updates the VOX panel and volume controls, which depend on the
                        // values just loaded.
                        ConfigUpdateRecording();
                        HideVoxIfNecessary();
                        DisableOrEnableVolumeControls();
                    }

                    if ("recording-audio" == category || "recording-audio-advanced" == category)
                    {
                        // Starting the matrix is separate from the rebuild above and comes after
                        // the recording-general block; a single category never triggers both
                        // blocks.
                        m_trex.m_audioMatrix.Start();
                    }
                    UpdateGUI2SessionDefinition();
                    return true;
                }
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
            return false;

        }

        /// <summary>
        /// Copies recording-related FlexGUI variables into form fields and converts units. The VOX
        /// pause value is multiplied by 1000 (seconds to milliseconds) and the split value by 60000
        /// (minutes to milliseconds); e.g. a split value of 5 becomes 5 * 1000 * 60 = 300000.
        /// </summary>
        private void ConfigUpdateRecording()
        {
            m_markerSubstractTime = m_trex.m_flexGUI.GetVariableIntValue("markerSubstractTime");
            m_voxLevelThreshold = m_trex.m_flexGUI.GetVariableIntValue("voxLevelThreshold");
            m_voxPauseTimeThreshold = m_trex.m_flexGUI.GetVariableIntValue("voxPauseTimeThreshold") * 1000;
            m_voxSplitTimeThreshold = m_trex.m_flexGUI.GetVariableIntValue("voxSplitTimeThreshold") * 1000 * 60;
            m_b_voxPause = m_trex.m_flexGUI.GetVariableBoolValue("b_voxPause");
            m_b_voxSplit = m_trex.m_flexGUI.GetVariableBoolValue("b_voxSplit");
            m_b_voxPerChannel = m_trex.m_flexGUI.GetVariableBoolValue("b_voxPerChannel");
            m_b_voxHide = m_trex.m_flexGUI.GetVariableBoolValue("b_voxHide");

            m_b_disableRecordingVolume = m_trex.m_flexGUI.GetVariableBoolValue("disableRecordingVolume");
            m_b_disableRecordingVolumeWhenRecording = m_trex.m_flexGUI.GetVariableBoolValue("disableRecordingVolumeWhenRecording");
            m_b_showSessionWizard = m_trex.m_flexGUI.GetVariableBoolValue("showSessionWizard");
            m_b_showSessionWizardOnStartup = m_trex.m_flexGUI.GetVariableBoolValue("showSessionWizardOnStartup");
            m_b_showMicOnEvent = m_trex.m_flexGUI.GetVariableBoolValue("showMicOn");
            m_b_showMicOffEvent = m_trex.m_flexGUI.GetVariableBoolValue("showMicOff");
            m_b_showConfirmationboxOnPauseRecording = m_trex.m_flexGUI.GetVariableBoolValue("showConfirmationboxOnPauseRecording");
            m_b_showConfirmationboxOnStopRecording = m_trex.m_flexGUI.GetVariableBoolValue("showConfirmationboxOnStopRecording");
            m_b_showConfirmationboxOnSplitRecording = m_trex.m_flexGUI.GetVariableBoolValue("showConfirmationboxOnSplitRecording");
            m_locationCentralsettingsfile = m_trex.m_flexGUI.GetVariableStringValue("locationCentralsettingsfile");
            m_alertmessageCentralsettings = m_trex.m_flexGUI.GetVariableStringValue("alertmessageCentralsettings");
            m_b_overwriteCentralsettingfiles = m_trex.m_flexGUI.GetVariableBoolValue("overwriteCentralsettingsfile");

            // Overlap when splitting updated using central settings if applicable; else default settings
            if (m_trex.m_flexGUI.GetVariableBoolValue("useCentralSettings") && m_trex.m_centralSettings != null && m_trex.m_centralSettings.OverlapWhenSplitting != null)
            {
                // The central overlap is used only when central settings are enabled, loaded and
                // define OverlapWhenSplitting. StoreCentralSettingsNeededForRecordingInFlexGUI
                // runs before that variable is read; otherwise the local overlapWhenSplitting
                // variable applies.
                StoreCentralSettingsNeededForRecordingInFlexGUI();
                m_overlapWhenSplitting = m_trex.m_flexGUI.GetVariableIntValue(m_trex.m_centralSettings.OverlapWhenSplitting.Name);
            }
            else
            {
                m_overlapWhenSplitting = m_trex.m_flexGUI.GetVariableIntValue("overlapWhenSplitting");
            }

            // The web server is restarted on every call with the setting check on, so
            // m_trex.m_b_httpServer decides whether it comes back.
            RestartLewis(true);
        }
        /// <summary>
        /// Hides the VOX panel only when hiding is requested and neither VOX pause nor VOX split is
        /// on, giving its height to the audio panel; showing it takes that height back. The Visible
        /// checks make repeated calls leave the sizes unchanged.
        /// </summary>
        private void HideVoxIfNecessary()
        {
            logger.Trace("Hide the VOX panel if necessary");
            if (m_b_voxHide && !m_b_voxPause && !m_b_voxSplit)
            {
                if (pnlChannelsControl.Visible)
                {
                    // hide
                    logger.Trace("Hiding VOX panel ...");
                    pnlChannelsControl.Visible = false;
                    // The height is saved so the show branch can subtract exactly what was added;
                    // e.g. a 120 pixel panel grows pnlAudio by 120 and later shrinks it by 120.
                    _voxPanelHeight = pnlChannelsControl.Height;
                    pnlAudio.Height += _voxPanelHeight;
                }
            }
            else
            {
                if (!pnlChannelsControl.Visible)
                {
                    // show
                    logger.Trace("Showing VOX panel ...");
                    pnlChannelsControl.Visible = true;
                    pnlAudio.Height -= _voxPanelHeight;
                }
            }
        }

        private void ShowTimeLineParameters()
        {
            // The zoom buttons are only shown in the horizontal view.
            if (m_trex.m_timeLine.ViewMode == VIEW_MODE.HORIZONTAL)
            {
                logger.Trace("Show timeline parameters");
                btnTimeLineZoomIn.Visible = true;
                btnTimeLineZoomOut.Visible = true;
                btnTimeLineZoomAll.Visible = true;
            }
            else
            {
                logger.Trace("Hide timeline parameters");
                btnTimeLineZoomIn.Visible = false;
                btnTimeLineZoomOut.Visible = false;
                btnTimeLineZoomAll.Visible = false;
            }
        }

        #endregion

        #region About

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The info form is stored on m_trex before it is shown modally.
                m_trex.m_frmInfo = new FrmInfo(this, "Recorder");
                m_trex.m_frmInfo.ShowDialog();
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        #endregion

        #region WebServer
        // Log file of the web server (loggingLewis), in the working directory
        private const string LOGGINGFILE_LEWIS = "trex_lewis_log.txt";

        /// <summary>
        /// Always stops any running server first. A new one starts only when the license includes
        /// the web server and, if b_checkSetting is true, m_trex.m_b_httpServer is set; passing
        /// false starts it regardless of that setting. Logging is enabled only for the first
        /// instance with loggingLewis on.
        /// </summary>
        public void RestartLewis(bool b_checkSetting)
        {
            try
            {
                StopLewis();

                // start only if the license is appropriate               
                if (m_trex.LicenseApplication.WebServer)
                {
                    // start only if the software settings is allow to do so
                    if (!b_checkSetting || m_trex.m_b_httpServer)
                    {
                        m_lewis = new FlexPlugInLewis(this, null);
                        m_lewis.ParseAllFileTypes = true;
                        if (m_b_firstInstance)
                        {
                            if (m_trex.m_flexGUI.GetVariableBoolValue("loggingLewis"))
                            {
                                m_lewis.SetLogging(LOGGINGFILE_LEWIS);
                            }
                        }
                        logger.Info("Starting webservice ...");
                        m_lewis.Start(0, m_trex.m_httpServerPort, ".");
                    }
                }
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        /// <summary>
        /// Stopping, disposing and clearing the field lets RestartLewis and repeated stops run
        /// without touching a disposed server; with no server, only the log line is written.
        /// </summary>
        public void StopLewis()
        {
            logger.Info("Stopping webservice ...");
            try
            {
                if (m_lewis != null)
                {
                    m_lewis.Stop();
                    m_lewis.Dispose();
                    m_lewis = null;
                }
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        #endregion

        #region UserSetting
        /// <summary>
        /// Only enables features the license grants; it never hides or disables anything, so
        /// unlicensed items keep whatever state they already have.
        /// </summary>
        private void SetGUI2License()
        {
            logger.Trace("Set the GUI to match the TReX license");
            try
            {
                if (m_trex.LicenseApplication.MetaData)
                {
                    // The marker filter list is read from its file and shared with the timeline
                    // before the marker panel is shown.
                    m_trex.m_markerFilterList.Read("trex_marker_filter_recorder.xml");
                    m_trex.m_timeLine.MarkerFilterList = m_trex.m_markerFilterList;
                    pnlMarkers.Visible = true;
                    markerToolStripMenuItem.Enabled = true;
                }

                if (m_trex.LicenseApplication.WebServer)
                {
                    webInterfaceToolStripMenuItem.Enabled = true;
                }

            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        private void ShowRecordStatus()
        {
            if (m_trex.m_flexGUI.GetVariableBoolValue("showRecordingStatus"))
            {
                m_frmRecordStatus.Show();
            }
            else
            {
                m_frmRecordStatus.Show();
                m_frmRecordStatus.Hide();
            }
        }

        #endregion
    }
}
