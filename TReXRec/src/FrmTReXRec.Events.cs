/*
 * Startup and event handling for the recorder's main form. FrmTReXRec_Shown builds the TReX shell
 * and configures the timeline. It reads the central settings and the session definition, then
 * starts the recording and reset threads, the timers, the audio matrix and the web and TCCP
 * servers, and finally opens a new session. Keyboard keys, menu items, TCCP calls and the random
 * test timer all lead to SetRecordingState, AddUserMarker or AddMarker. Central settings go from
 * the central folder into a local copy, then into m_trex.m_centralSettings, then into FlexGUI
 * variables. The session wizard path saves, reloads and validates the session definition and
 * carries the last selected field values across the reload.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Threading;
using System.Timers;
using System.Runtime.InteropServices;
using System.Media;
using System.Net;
using System.Diagnostics;
using System.Management;
using System.IO;

using FlexPlugIn;
using tuclib;
using tuclib.src;
using tccp;

using NLog;

namespace TReX
{
    public partial class FrmTReXRec : System.Windows.Forms.Form, FlexPlugIn.IFlexPlugIn, ITReX, ITimeLine, ISlider, ITCCP, ITCCP_TCP
    {
        #region Form events

        /// <summary>
        /// This is the main form of the TReX record application.
        /// It initializes the application (by loading all DLL's and showing 
        /// the complete configuration procedure.
        /// </summary>
        private void FrmTReXRec_Shown(object sender, System.EventArgs e)
        {
            // All startup steps share one try block. An exception at any step skips every step
            // after it, including the threads, timers and servers, and is reported through
            // ExceptionError.
            try
            {
                logger.Info("Starting TReX Recorder application ...");

                // INTIALIZE CONFIGURATION SHELL
                // -----------------------------
                m_trex = new TReX("Recorder", this, this, this, pnlAudio, btnDummy, mnuMain, lblHeaderChannels, pnlTimeLine);
                // The timeline is set up before Initialize runs. Marker edit requests coming from
                // the timeline are routed to m_timeLine_OnMarkerEdit, which opens the marker
                // dialog.
                m_trex.m_timeLine.ViewMode = VIEW_MODE.HORIZONTAL;
                m_trex.m_timeLine.DockingMode = DOCKING_MODE.DOCK_BOTTOM;
                m_trex.m_timeLine.UserMode = USER_MODE.MODE_NONE;
                m_trex.m_timeLine.UseMarkerOffset = true;
                m_trex.m_timeLine.AllowMarkerMoving = true;
                m_trex.m_timeLine.ShowOffset = false;
                m_trex.m_timeLine.OnMarkerEdit += new EventHandler(m_timeLine_OnMarkerEdit);

                // When Initialize returns false the form closes and returns at once, so no thread,
                // timer or server below is ever started.
                if (m_trex.Initialize(pnlAudio) == false)
                {
                    Close();
                    return;
                }

                // SET LICENSING FROM THE APPLICATION, IF NECESSARY
                // ------------------------------------------------
                // After Initialize: the licence can be checked only once the settings are read
                SetGUI2License();

                // INITIALIZE RECORDING RELATED VARS
                // ---------------------------------
                m_inputSliderList = new ArrayList();

                // SET RECORDING INFO BOX POSITION AND SIZE
                // ----------------------------------------
                m_frmRecordStatus = new FrmRecordStatus(this);
                // The status box is placed 40 pixels in from the right and bottom edges of the
                // primary screen. For example, on a 1920x1080 screen with a 300x100 box, x = 1920
                // - 300 - 40 = 1580 and y = 1080 - 100 - 40 = 940.
                m_frmRecordStatus.SetBounds(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - m_frmRecordStatus.Width - 40, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - m_frmRecordStatus.Height - 40, m_frmRecordStatus.Width, m_frmRecordStatus.Height);
                ShowRecordStatus();

                // INITIALIZE CONFIGURATION SHELL EVENTS
                // -------------------------------------
                m_cbo_Validating = new System.ComponentModel.CancelEventHandler(this.cbo_Validating);


                // TIMER FOR DATE / TIME UPDATE ON GUI
                // -----------------------------------
                m_dateTimeTimer = new System.Windows.Forms.Timer();
                // The clock timer is created disabled and is only enabled near the end of startup.
                // Once running, it ticks every 1000 ms.
                m_dateTimeTimer.Enabled = false;
                m_dateTimeTimer.Interval = 1000;
                m_dateTimeTimer.Tick += new EventHandler(m_dateTimeTimer_Tick);

                // TIMER FOR CHECKING HARD DISK SPACE
                // ----------------------------------
                m_HDTimer = new System.Windows.Forms.Timer();
                // The disk space timer is enabled here and enabled again near the end of startup.
                // It ticks every 30000 ms, so the free space label can lag behind by up to 30
                // seconds.
                m_HDTimer.Enabled = true;
                m_HDTimer.Interval = 30000;
                m_HDTimer.Tick += new EventHandler(m_HDTimer_Tick);

                // INIT RECORDING STATES
                // ---------------------
                SetRecordingStateDirect(RECORDING_STATE.RECORDING_STOPPED);

                // MANUALRESETEVENT ALSO SIGNALLED IF A NEW STATE CHANGE OCCURS
                // -----------------------------------------------------------
                m_setNewState = new ManualResetEvent(false);

                // KICK OFF RECORDING THREAD
                // -------------------------
                m_recordingThread = new Thread(ThreadRecording);
                // The recording thread starts after both the stopped state and m_setNewState
                // exist.
                m_recordingThread.Start();

                // KICK OFF RESET THREAD
                // ---------------------
                m_reset = new ManualResetEvent(false);
                // m_reset is created unsignalled before ThreadReset starts, so the thread's first
                // wait only times out and does not run a reset.
                m_threadReset = new Thread(ThreadReset);
                m_threadReset.Start();

                // FILE PRELISTENING
                m_b_filePreListening = false;

                // START
                spcMain.Visible = true;

                // User can trigger mouse events on these
                wheMonitor.OnAudioControlValueChanged += new EventHandler(OnMonitorVolumeChanged);
                // The four wheels report value changes through OnAudioControlValueChanged. Monitor
                // volume and the three vox values each get their own handler.
                wheVoxLevel.OnAudioControlValueChanged += new EventHandler(OnVoxLevelChanged);
                wheVoxPause.OnAudioControlValueChanged += new EventHandler(OnVoxPauseChanged);
                wheVoxSplit.OnAudioControlValueChanged += new EventHandler(OnVoxSplitChanged);

                // SHOW GUI IN SELECTED LANGUAGE
                // -----------------------------
                m_trex.UpdateGUI(this);

                // READ RELEVANT SETTINGS FROM CENTRAL SETTINGS FILE
                // -------------------------------------------------
                ReadCentralSettings("trex_centralsettings.xml");
                // ReadCentralSettings has just copied the central file over the local one and
                // filled m_trex.m_centralSettings. ApplyCentralSettings uses that object and does
                // nothing when useCentralSettings is off or nothing was read.
                ApplyCentralSettings();

                // Copy the central session definition file to the local program data location
                CopyCentralFileToLocalFolder("trex_session_definition.xml");

                // INIT AUDIO MATRIX (NEEDS SETTINGS)
                // ----------------------------------
                InitializeAudioMatrix();

                // SET STARTING MARKER STATE + COLOR
                // ---------------------------------
                m_trex.UpdateGUI(this);
                // UpdateGUI runs a second time here, after the audio matrix is initialised. The
                // timeline parameters are then shown.
                ShowTimeLineParameters();

                // The tooltip takes the panel background and foreground colours from the shell.
                tipMain.BackColor = m_trex.m_backcolorPanels;
                tipMain.ForeColor = m_trex.m_forecolor;                

                // SET CORRECT VIEW MODE
                // ---------------------
                audioToolStripMenuItem.Checked = m_trex.m_flexGUI.GetVariableBoolValue("viewAudio");
                // The two view menu items start from the stored viewAudio and viewMarkerTimeline
                // flags. The same flags are passed to SetView further down.
                markersTimelineToolStripMenuItem.Checked = m_trex.m_flexGUI.GetVariableBoolValue("viewMarkerTimeline");

                // SET BLOCKING OF MARKERS
                // ---------------------
                m_b_blockMarkerWebPause = m_trex.m_flexGUI.GetVariableBoolValue("blockMarkerWebPause");
                // The eight marker blocking flags are read only here, once at startup. This is why
                // blockMarkersToolStripMenuItem_Click asks for a restart after they change.
                m_b_blockMarkerWebStop = m_trex.m_flexGUI.GetVariableBoolValue("blockMarkerWebStop");
                m_b_blockMarkerUserPause = m_trex.m_flexGUI.GetVariableBoolValue("blockMarkerUserPause");
                m_b_blockMarkerUserStop = m_trex.m_flexGUI.GetVariableBoolValue("blockMarkerUserStop");
                m_b_blockMarkerTCCPPause = m_trex.m_flexGUI.GetVariableBoolValue("blockMarkerTCCPPause");
                m_b_blockMarkerTCCPStop = m_trex.m_flexGUI.GetVariableBoolValue("blockMarkerTCCPStop");
                m_b_blockMarkerDefaultPause = m_trex.m_flexGUI.GetVariableBoolValue("blockMarkerDefaultPause");
                m_b_blockMarkerDefaultStop = m_trex.m_flexGUI.GetVariableBoolValue("blockMarkerDefaultStop");


                // LOAD + SHOW SESSION DEFINITION
                // ------------------------------
                m_sessionDefinition = ReadSessionDefinition("trex_session_definition.xml");
                // The session definition is read after the central copy of the same file name, so
                // a central version replaces the local one when it exists.
                UpdateGUI2SessionDefinition();

                // NEW SESSION
                // -----------
                NewSession();

                // GO MAX SCREEN
                // -------------
                switch (m_trex.m_flexGUI.GetVariableStringValue("windowState"))
                {
                    // Only the exact strings "Maximized", "Normal" and "Minimized" are recognised.
                    // Any other value, including an empty one, falls back to Maximized.
                    case ("Maximized"): WindowState = FormWindowState.Maximized; break;
                    case ("Normal"): WindowState = FormWindowState.Normal; break;
                    case ("Minimized"): WindowState = FormWindowState.Minimized; break;
                    default: WindowState = FormWindowState.Maximized; break;
                }

                // SetView runs after the window state change. The splitters are therefore sized
                // with the final window bounds.
                SetView(m_trex.m_flexGUI.GetVariableBoolValue("viewAudio"), m_trex.m_flexGUI.GetVariableBoolValue("viewMarkerTimeline"));

                // HIDE INFO PANEL
                // ---------------
                m_trex.m_frmInfo.Dissapear();

                // START RECORDING RELATED TIMERS
                // ------------------------------
                m_dateTimeTimer.Enabled = true;
                // Both timers are enabled only after the session and the view are set up.
                m_HDTimer.Enabled = true;

                // START WEB SERVER + TCCP SERVER
                // ------------------------------
                RestartLewis(true);

                // The form is passed as both callback targets of the TCCP server, so OnState,
                // OnConnect, OnCall and the other TCCP methods below handle its traffic. The
                // identification is built from six empty strings.
                m_tccp = new TCCP_TCP(this, this, new TCCPIdentification("", "", "", "", "", ""));
                m_tccp.OpenServer(9010);

                // NOTIFY USER IN CASE OF DEMO-MODE
                // --------------------------------
                if (m_trex.LicenseApplication.DemoRecorder == true)
                {
                    // In demo mode the licence text is shown in a 400x250 notification. The
                    // licence menu item shows the same text on request.
                    m_trex.Notify("License information", m_trex.LicenseApplication.LicenseInfoRecorder, 400, 250);
                }

                // START AUDIO MATRIX
                // ------------------
                if (m_trex.m_audioMatrix != null)
                {
                    // The audio matrix is started only when the shell created one. With a null
                    // matrix, startup continues without audio.
                    m_trex.m_audioMatrix.Start();
                }

                BringToFront();

                // Vox visibility and volume control enablement are adjusted once all settings have
                // been applied.
                HideVoxIfNecessary();
                DisableOrEnableVolumeControls();

                // m_b_starting is cleared only after every step above has succeeded. An exception
                // earlier in startup leaves it set.
                m_b_starting = false;

                // SHOW A NEW WIZARDSESSION OR START A NEW SESSION WITHOUT WIZARD
                CreateNewSessionWithOrWithoutWizard(m_b_showSessionWizardOnStartup);
            }
            catch (Exception exc)
            {
                // Any startup exception lands here, after the steps before it have already taken
                // effect.
                m_trex.ExceptionError(exc);
            }
        }

        /// <summary>
        /// The loop checks m_trex.m_b_closing at least every 2000 ms, so the thread ends within
        /// about two seconds of closing, or up to five more when a reset is sleeping. Any exception
        /// ends the thread without being reported.
        /// </summary>
        public void ThreadReset()
        {
            try
            {
                while (m_trex.m_b_closing == false)
                {
                    if (m_reset.WaitOne(2000, false) == true)
                    {
                        // The manual event is cleared before the sleep. Several Set calls made
                        // before this point collapse into one reset pass, while a Set made during
                        // the 5000 ms sleep leaves the event signalled and causes one more pass.
                        m_reset.Reset();

                        // ALLOW TARGET RECORD HARD DRIVE TO STABILIZE
                        Thread.Sleep(5000);

                        ResetInputBufferErrors();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #region Timers

        /// <summary>
        /// Shows the time and date in the status bar and the time as the "Current time".
        /// </summary>
        private void m_dateTimeTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The same time string goes to the status bar and to the current time label. The
                // date is written as zero-padded year-month-day.
                string time = m_trex.GetTimeString();
                toolStripStatusTime.Text = time;
                toolStripStatusDate.Text = DateTime.Today.ToString("yyyy-MM-dd");
                lblTimeNow.Text = time;
            }
            catch (Exception exc)
            {
                logger.ErrorException(exc.Message, exc);
            }
        }

        /// <summary>
        /// Shows the free space of the drive that holds the data directory.
        /// </summary>
        private void m_HDTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Pairs of backslashes in the template are collapsed to one before the full path
                // and its root are taken. For example, a value with two backslashes between each
                // folder, such as D:\\rec, becomes D:\rec with root D:\. A failure, such as a
                // drive that is not ready, is only logged and the label keeps its last text.
                string dataDirectory = Path.GetFullPath(m_trex.m_flexGUI.GetVariableStringValue("dataDirectoryTemplate").Replace("\\\\", "\\"));
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(dataDirectory));
                toolStripStatusHD.Text = "Free HD=" + m_trex.FileSize(drive.AvailableFreeSpace);
            }
            catch (Exception exc)
            {
                logger.ErrorException(exc.Message, exc);
            }
        }

        /// <summary>
        /// Every 500 ms while recording: the recording offset and the length of the audio files
        /// advance by the time since the last tick, and are shown.
        /// </summary>
        private void m_recordTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                DateTime now = DateTime.Now;
                // The elapsed time is measured from the real clock instead of assuming the
                // interval, so late ticks do not make the counters drift. For example, ticks at 0,
                // 520 and 1010 ms add 520 and then 490.
                double elapsed = (now - m_referenceTimer).TotalMilliseconds;
                // m_referenceTimer moves forward on every tick, even when not recording. Time
                // spent outside a recording is therefore never added when recording resumes.
                m_referenceTimer = now;
                if (WeAreRecording)
                {
                    m_referenceMS += elapsed;
                    m_audiofileMS += elapsed;
                }
                VisualizeRecordingTimespan();
            }
            catch (Exception exc)
            {
                logger.ErrorException(exc.Message, exc);
            }
        }

        /// <summary>
        /// Every second while paused: the pause time, which Session.Save subtracts from the
        /// recording time, grows by a second and is shown.
        /// </summary>
        private void m_pauseTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (WeAreRecording && m_recording != null)
                {
                    // This counts ticks, not measured time. Each tick adds exactly one second to
                    // the pause time, however late the tick arrives.
                    m_recording.PauseSubtractSeconds++;
                }
                VisualizeRecordingTimespan();
            }
            catch (Exception exc)
            {
                logger.ErrorException(exc.Message, exc);
            }
        }

        /// <summary>
        /// Shows the recording offset (lblTimestampOffset) and the length of the audio files
        /// (lblTimestamp), and the recording status: recording with its time, paused with the
        /// pause time, or idle.
        /// </summary>
        private void VisualizeRecordingTimespan()
        {
            // Also called from the audio matrix events
            if (InvokeRequired)
            {
                // BeginInvoke posts the call to the UI thread and returns immediately, so the
                // calling audio matrix thread never waits on the GUI.
                BeginInvoke((MethodInvoker)delegate() { VisualizeRecordingTimespan(); });
                return;
            }
            try
            {
                // The millisecond counters are truncated to int before formatting. For example,
                // 1234.7 ms is shown as 1234 ms.
                string offset = m_trex.GetTimeSpanString((int)m_referenceMS);
                lblTimestampOffset.Text = offset;
                lblTimestamp.Text = m_trex.GetTimeSpanString((int)m_audiofileMS);
                // The record timer is checked first: while it runs, the status is red. Otherwise,
                // while recording with the pause timer running, it is blue for a vox pause and
                // orange for any other pause. Everything else shows Idle in black.
                if (WeAreRecording && m_recordTimer.Enabled)
                {
                    m_frmRecordStatus.SetStatus(System.Drawing.Color.Red, System.Drawing.Color.White, "Recording " + offset);
                }
                else if (WeAreRecording && m_pauseTimer.Enabled)
                {
                    // The pause time is shown in milliseconds from whole seconds. For example,
                    // PauseSubtractSeconds = 75 is formatted from 75000 ms.
                    m_frmRecordStatus.SetStatus(m_recordingState == RECORDING_STATE.RECORDING_PAUSE_VOX ? System.Drawing.Color.Blue : System.Drawing.Color.Orange, System.Drawing.Color.White, "Pause " + m_trex.GetTimeSpanString(m_recording.PauseSubtractSeconds * 1000));
                }
                else
                {
                    m_frmRecordStatus.SetStatus(System.Drawing.Color.Black, System.Drawing.Color.White, "Idle");
                }
            }
            catch (Exception exc)
            {
                logger.ErrorException(exc.Message, exc);
            }
        }

        #endregion

        void m_timeLine_OnMarkerEdit(object sender, EventArgs e)
        {
            logger.Info("User requested to edit a marker");

            try
            {
                // EDIT SELECTED MARKER
                // --------------------
                Marker marker = ((OnMarkerEditEventArgs)e).Marker;

                // The dialog takes its country choices from the central settings. When no central
                // settings were read, the resulting exception is reported by ExceptionError and no
                // dialog opens.
                FrmMarker frmMarker = new FrmMarker(m_trex, marker, true, true, false, m_trex.m_centralSettings.CountryList.DataList, m_trex.m_timeLine.ShowMarkerInfo);
                // Only an Abort result removes the marker from the timeline's list. Any other
                // result leaves the marker in place.
                if (DialogResult.Abort == frmMarker.ShowDialog())
                {
                    m_trex.m_timeLine.MarkerList.Remove(marker);
                }
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        private void FrmTReXRec_KeyDown(object sender, KeyEventArgs e)
        {
            // bUsed starts true and is cleared for every key that is not handled. Handled keys are
            // Ctrl+P, Ctrl+S, Ctrl+R, Ctrl+M and a plain Space.
            bool bUsed = true;

            if (e.Control == true)
            {
                switch (e.KeyCode)
                {
                    case (Keys.P): logger.Info("User requested to pause the recording by pressing the P-key");
                        if (m_b_showConfirmationboxOnPauseRecording)
                        {
                            // A declined confirmation only breaks out of the switch. bUsed stays
                            // true, so the key is still swallowed.
                            if (DialogResult.Yes != m_trex.AskYesNo("Pause recording?", "Are you sure you want to pause the recording?", 400, 200)) break;
                        }
                        logger.Info("User requested to pause the recording");
                        SetRecordingState(RECORDING_STATE.RECORDING_PAUSING); break;
                    
                    case (Keys.S): logger.Info("User requested to stop the recording by pressing the S-key");
                        if (m_b_showConfirmationboxOnStopRecording)
                        {
                            if (DialogResult.Yes != m_trex.AskYesNo("Stop recording?", "Are you sure you want to stop the recording?", 400, 200)) break;
                        }
                        // The central settings are stored expanded before stopping, just as the
                        // TCCP RecordingStop call and the random test split do.
                        StoreCentralSettingsInFlexGUI();
                        SetRecordingState(RECORDING_STATE.RECORDING_STOPPING); break;
                    
                    // Starting a recording with Ctrl+R asks for no confirmation, unlike pause and
                    // stop.
                    case (Keys.R): logger.Info("User requested to start the recording by pressing the R-key"); SetRecordingState(RECORDING_STATE.RECORDING_STARTING); break;
                    case (Keys.M): logger.Info("User requested to add a usermarker by pressing the M-key"); AddUserMarker(); break;
                    default: bUsed = false; break;
                }
            }
            else if (e.KeyCode == Keys.Space)
            {
                logger.Info("User requested to add a usermarker by pressing the SPACEBAR");
                // Space adds a user marker without any modifier key, so handled key presses never
                // reach the focused control.
                AddUserMarker();
            }
            else
                bUsed = false;

            if (bUsed == true)
            {
                // SuppressKeyPress also stops the KeyPress and KeyUp events for this key, so a
                // handled Space cannot, for example, also click a focused button.
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private void interfaceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The value returned by Config is ignored here. The plugin and block-markers items use
            // it to decide whether to show a restart notice.
            Config("interface", 700, 700, "Interface", false);
        }

        private void audioSetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Config("recording-audio", 700, 700, "Audio", false);
            // After the audio dialog closes, both channel panels get the GUI colours applied
            // again.
            m_trex.SetGUIColors(pnlChannels);
            m_trex.SetGUIColors(pnlChannelsControl);
        }

        private void recordingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Config("recording-general", 800, 700, "Recording", false);
        }

        private void pluginsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The restart notice appears only when Config returns true.
            if (Config("recording-plugin", 600, 600, "Plugins", false))
                m_trex.Notify("Restart application", "In order to re-initialize the plugins, please restart the application!", 300, 200);
        }

        private void resetCacheToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The cache reset is passed to m_lewis with both flags set to true.
            m_lewis.ResetCache(true, true);
        }

        private void openInBrowserToolStripMenuItem_Click(object sender, EventArgs e)
        {
            logger.Info("User requested to open TReX Recorder in the webbrowser");
            string sWebBrowser = m_trex.m_flexGUI.GetVariableStringValue("webBrowser");
            IPHostEntry hostEntry = Dns.GetHostByName(Dns.GetHostName());
            // The configured browser is started with the first address in the DNS entry of this
            // host's own name as its argument.
            Process.Start(sWebBrowser, hostEntry.AddressList[0].ToString());
        }


        private void dagSessions_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Only combo box editors are changed. The DropDown style lets the user type a value
            // that is not in the list.
            if (e.Control.GetType() == typeof(DataGridViewComboBoxEditingControl))
            {
                DataGridViewComboBoxEditingControl cboEditedCell = e.Control as DataGridViewComboBoxEditingControl;
                cboEditedCell.DropDownStyle = ComboBoxStyle.DropDown;
                // Removing the handler before adding it keeps exactly one subscription, even
                // though the grid reuses the same editing control for many cells.
                cboEditedCell.Validating -= m_cbo_Validating;
                cboEditedCell.Validating += m_cbo_Validating;
            }
        }

        private void cbo_Validating(object sender, CancelEventArgs e)
        {
            DataGridViewComboBoxEditingControl connectedCell = sender as DataGridViewComboBoxEditingControl;
            DataGridView SessionInfoDataGridView = connectedCell.EditingControlDataGridView;
            string newValue = connectedCell.Text;

            // Typed text that is not already an item is added both to the editor and to the
            // column's items, and then set as the cell value, so the grid accepts it. For example,
            // with items A and B, typing C adds C to both lists. Empty text is added the same way
            // when it is not yet an item.
            if (connectedCell.Items.IndexOf(newValue) == -1)
            {
                DataGridViewComboBoxColumn clnNewCombo = SessionInfoDataGridView.Columns[SessionInfoDataGridView.CurrentCell.ColumnIndex] as DataGridViewComboBoxColumn;
                connectedCell.Items.Add(newValue);
                clnNewCombo.Items.Add(newValue);
                SessionInfoDataGridView.CurrentCell.Value = newValue;
            }
        }


        private void substractTimestampSecondsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_trex.SetSubstractTimestampSeconds();
        }

        private void addToolStripMenuItem_Click(object sender, EventArgs e)
        {
            logger.Info("User requested to add a usermarker by pressing the corresponding item in the menu");
            AddUserMarker();
        }

        private void btnSessionTemplate_Click(object sender, EventArgs e)
        {
            // Choosing a session template needs the technicalPassword prompt to succeed. A failed
            // prompt returns with nothing changed.
            if (!m_trex.Prompt4Password("technicalPassword", 400, 250)) return;
            SelectSessionTemplate();
        }

        private void btnSessionExport_Click(object sender, EventArgs e)
        {
            // Export is refused unless the state is exactly stopped. This button also asks for
            // exportPassword, while the export menu item does not.
            if (m_recordingState != RECORDING_STATE.RECORDING_STOPPED)
            {
                logger.Warn("A session cannot be exported while recording and should not occur!");
                m_trex.ApplicationError("Can't export the session", "It is not allowed to export a session overview while it is being recorded.");
                return;
            }

            logger.Trace("Export session ...");
            if (!m_trex.Prompt4Password("exportPassword", 400, 250))
            {
                logger.Info("User failed to enter the correct password");
                return;
            }
            // Once the password check passes, the export works on the current m_session.
            m_trex.ExportSession(m_session);
        }

        private void restartServerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            logger.Info("User requested to restart the webservice");
            // A menu restart passes false, while startup passes true to the same method.
            RestartLewis(false);
        }

        private void stopServerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            logger.Info("User requested to stop the webservice");
            StopLewis();
        }

        #endregion
        #region GUI

        /// <summary>
        /// Collapsing is the inverse of each flag: a hidden audio view collapses Panel1 of
        /// spcAudioSession, and a hidden marker timeline collapses Panel2 of spcMain. Orientation
        /// and distance are then taken from the stored variables.
        /// </summary>
        private void SetView(bool b_audio, bool b_markersTimeline)
        {
            try
            {
                spcAudioSession.Panel1Collapsed = !b_audio;
                spcMain.Panel2Collapsed = !b_markersTimeline;

                m_trex.SwapSplitter(spcMain, m_trex.m_flexGUI.GetVariableStringValue("splitterOrientationMain"),
                m_trex.m_flexGUI.GetVariableStringValue("splitterDistanceMain"));
                m_trex.SwapSplitter(spcAudioSession, m_trex.m_flexGUI.GetVariableStringValue("splitterOrientationAudioSession"),
                m_trex.m_flexGUI.GetVariableStringValue("splitterDistanceAudioSession"));
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }

        }

        private void audioToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Both view items call SetView with the state of both items, so changing one keeps
                // the other panel as it is.
                SetView(audioToolStripMenuItem.Checked, markersTimelineToolStripMenuItem.Checked);
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        private void markersTimelineToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                SetView(audioToolStripMenuItem.Checked, markersTimelineToolStripMenuItem.Checked);
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        #endregion

        #region SessionInfo

        private void refreshSessionOverviewToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // The data directory template is read outside the try, with doubled backslashes
            // collapsed, just as the disk space timer does.
            string localSessionDataDirFormat = m_trex.m_flexGUI.GetVariableStringValue("dataDirectoryTemplate").Replace("\\\\", "\\");

            // CREATE A NEW XML File for the overview FROM ALL EXISTING XML FILES
            // ------------------------------------------------------------------
            try
            {
                // The overview XML is rebuilt under the http folder of the working directory. It
                // is built from the data directory, with session_overview.xsl and "txs" passed on
                // to DirectoryDump.
                FlexPlugIn.FlexPlugInFileIO.DirectoryDump(localSessionDataDirFormat, m_trex.m_workingDir + "\\\\http\\\\session_overview.xml", "session_overview.xsl", "txs");
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        #endregion

        #region Central settings

        /// <summary>
        /// Reads the central settings file (with useCentralSettings first copied from the central
        /// folder) into m_trex.m_centralSettings. Its root element is centralcentralsettings.
        /// </summary>
        private void ReadCentralSettings(string file)
        {
            logger.Trace("Reading central settings from " + file);
            try
            {
                // The central copy happens before the read, so a central file replaces the local
                // one. Without a central folder, only the local file is used.
                CopyCentralFileToLocalFolder(file);
                if (!File.Exists(file))
                {
                    logger.Warn("No central settings file " + file);
                    // With no local file, m_trex.m_centralSettings keeps whatever it held before.
                    return;
                }
                System.Xml.XPath.XPathNodeIterator iter = new System.Xml.XPath.XPathDocument(file).CreateNavigator().Select(CentralSettings.XPATH_CENTRALSETTINGS);
                // Only the first node matching the XPath is read. When there is none, the existing
                // central settings stay unchanged.
                if (iter.MoveNext())
                {
                    CentralSettings centralSettings = new CentralSettings();
                    centralSettings.Read(iter);
                    m_trex.m_centralSettings = centralSettings;
                }
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        /// <summary>
        /// With useCentralSettings: the central rooms become the choices of the room name, and the
        /// central values go into their variables.
        /// </summary>
        private void ApplyCentralSettings()
        {
            try
            {
                // Nothing is applied unless useCentralSettings is on and a settings object was
                // read.
                if (!m_trex.m_flexGUI.GetVariableBoolValue("useCentralSettings") || m_trex.m_centralSettings == null)
                {
                    return;
                }
                if (m_trex.m_centralSettings.RoomList != null && m_trex.m_centralSettings.RoomList.DataList != null)
                {
                    // Registered again with the rooms as choices; the chosen room is kept
                    string roomName = m_trex.m_flexGUI.GetVariableStringValue(TReX.VARIABLE_ROOM_NAME);
                    // The room list ArrayList is turned into a string array. A non-string entry
                    // would throw an InvalidCastException, which is caught below.
                    m_trex.m_flexGUI.AddVariable(TReX.VARIABLE_ROOM_NAME, "", new FlexGUI.FlexValueConfig("", "Room Name", "Choose a room name to indicate the current room.", TReX.CONFIG_CATEGORY_RECORDING_GENERAL, "combobox", new FlexGUI.ConfigData((string[])m_trex.m_centralSettings.RoomList.DataList.ToArray(typeof(string)))));
                    m_trex.m_flexGUI.SetVariable(TReX.VARIABLE_ROOM_NAME, roomName, false, true);
                }
                // The remaining central values are then written into their FlexGUI variables.
                StoreCentralSettingsInFlexGUI();
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        /// <returns>The file in the central folder (locationCentralsettingsfile), or null when
        /// central settings are not used or no folder is set.</returns>
        private string GetCentralFileName(string file)
        {
            string location = m_trex.m_flexGUI.GetVariableStringValue("locationCentralsettingsfile");
            // Both a blank location and one that holds only whitespace count as no folder.
            if (!m_trex.m_flexGUI.GetVariableBoolValue("useCentralSettings") || location == null || location.Trim() == "")
            {
                return null;
            }
            // For example, location X:\central with file trex_centralsettings.xml gives
            // X:\central\trex_centralsettings.xml. A rooted file name would be returned as it is
            // by Path.Combine.
            return Path.Combine(location, file);
        }

        /// <summary>
        /// Copies the file from the central folder over the local one. When it is not there, the
        /// alert message (alertmessageCentralsettings) is shown and the local file stays in use.
        /// </summary>
        private void CopyCentralFileToLocalFolder(string file)
        {
            try
            {
                string centralFile = GetCentralFileName(file);
                if (centralFile == null)
                {
                    return;
                }
                if (!File.Exists(centralFile))
                {
                    string alert = m_trex.m_flexGUI.GetVariableStringValue("alertmessageCentralsettings");
                    // A non-blank alertmessageCentralsettings replaces the default text. In both
                    // cases the local file is left untouched.
                    m_trex.ApplicationError("Central settings file not found", (alert != null && alert.Trim() != "") ? alert : "The file '" + centralFile + "' isn't found. The local file is used.");
                    return;
                }
                logger.Info("Copying central file " + centralFile + " to the local folder");
                // The copy overwrites the local file. The local target is the bare file name,
                // resolved against the current directory.
                File.Copy(centralFile, file, true);
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        /// <summary>
        /// Copies the local file to the central folder when it differs from the one there.
        /// </summary>
        private void UploadLocalFileToCentralLocationIfChanges(string file)
        {
            try
            {
                string centralFile = GetCentralFileName(file);
                // Nothing is uploaded when there is no central folder or no local file, or when a
                // central file exists with exactly the same text. A missing central file is
                // created by the copy.
                if (centralFile == null || !File.Exists(file)
                    || (File.Exists(centralFile) && File.ReadAllText(centralFile) == File.ReadAllText(file)))
                {
                    return;
                }
                logger.Info("Uploading " + file + " to " + centralFile);
                File.Copy(file, centralFile, true);
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        /// <summary>
        /// Stores the value of each central setting in the variable of its name, where the
        /// recording and the background export read it.
        /// </summary>
        private void StoreCentralSettingsInFlexGUI()
        {
            CentralSettings cs = m_trex.m_centralSettings;
            if (cs != null)
            {
                // Stored expanded, as its callers do right before a stop or split: the export
                // directory template then holds the date and times of that recording
                StoreCentralSettings(true, cs.RoomList, cs.CountryList, cs.ExportEnabled, cs.ExportMethod, cs.ExportSource,
                    cs.ExportFTPServerIP, cs.ExportFTPServerPort, cs.ExportFTPmakedirectorycommand, cs.ExportFTPchangedirectorycommand,
                    cs.ExportSMBPath, cs.ExportDirectoryTemplate, cs.ExportUser, cs.ExportPassword,
                    cs.ExportErrorMessage, cs.ExportDisplayErrorMessageBox, cs.ExportMaxRetries);
                // The four recording templates are stored unexpanded after the expanded call, so
                // they stay templates even on a stop or a split.
                StoreCentralSettingsNeededForRecordingInFlexGUI();
            }
        }

        /// <summary>
        /// Stores only the central file templates and the split overlap, which a recording needs.
        /// </summary>
        private void StoreCentralSettingsNeededForRecordingInFlexGUI()
        {
            CentralSettings cs = m_trex.m_centralSettings;
            if (cs != null)
            {
                // Kept as templates: GetRealFileName expands them for each new file
                StoreCentralSettings(false, cs.MarkerFileTemplate, cs.ChannelFileTemplate, cs.ArchiveFileTemplate, cs.OverlapWhenSplitting);
            }
        }

        private void StoreCentralSettings(bool b_expand, params CentralSetting[] settings)
        {
            try
            {
                // Null settings and settings with a null or empty name are skipped. Each value is
                // cast to string, so a non-string value throws and is reported by ExceptionError,
                // which also skips the remaining settings.
                foreach (CentralSetting setting in settings)
                {
                    // A setting missing from the file has no name
                    if (setting != null && setting.Name != null && setting.Name != "")
                    {
                        // b_expand goes through as SetVariable's third argument. The fourth
                        // argument is always true.
                        m_trex.m_flexGUI.SetVariable(setting.Name, (string)setting.Value, b_expand, true);
                    }
                }
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        #endregion

        #region ToolStrip

        private void licenseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // This shows the same licence text that startup shows in demo mode.
                m_trex.Notify("License information", m_trex.LicenseApplication.LicenseInfoRecorder, 400, 250);
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        private void markerFilteringToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                FrmMarkerFilter frmMarkerFilter = new FrmMarkerFilter(m_trex);
                m_trex.SetGUIColors(frmMarkerFilter);
                // Only an OK result saves the filter list to trex_marker_filter_recorder.xml and
                // hands it to the timeline.
                if (DialogResult.OK == frmMarkerFilter.ShowDialog())
                {
                    m_trex.m_markerFilterList.Save("trex_marker_filter_recorder.xml");
                    m_trex.m_timeLine.MarkerFilterList = m_trex.m_markerFilterList;
                }
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        private void exportSessionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_recordingState != RECORDING_STATE.RECORDING_STOPPED)
                {
                    logger.Warn("Exporting a session is not allowed while recording and should not occur!");
                    m_trex.ApplicationError("Can't export the session", "It is not allowed to export a session overview while it is being recorded.");
                    return;
                }
                // This menu item exports after the stopped-state check alone, without a password
                // prompt.
                m_trex.ExportSession(m_session);
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        private void openSessionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The session picker gets the data directory with doubled backslashes collapsed.
                // The two flags differ from the session overview item's.
                string localSessionDataDirFormat = m_trex.m_flexGUI.GetVariableStringValue("dataDirectoryTemplate").Replace("\\\\", "\\");

                FrmSessionOverview frmSessionOverview = new FrmSessionOverview(m_trex, localSessionDataDirFormat, true, false);

                if (DialogResult.OK == frmSessionOverview.ShowDialog())
                {
                    // On OK the chosen session replaces m_session and the session tree is filled
                    // again from it.
                    m_session = frmSessionOverview.Session;
                    m_session.PopulateTreeView(trvSessionInfo, true, true, true);
                }
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        private void newSessionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu passes m_b_showSessionWizard, while startup passes
            // m_b_showSessionWizardOnStartup.
            CreateNewSessionWithOrWithoutWizard(m_b_showSessionWizard);
        }

        private void CreateNewSessionWithOrWithoutWizard(bool showWizard)
        {
            try
            {
                // A new session is allowed only in the exact stopped state. Any other state shows
                // an error and returns.
                if (m_recordingState != RECORDING_STATE.RECORDING_STOPPED)
                {
                    logger.Warn("Creating a new session is not allowed while recording");
                    m_trex.ApplicationError("Can't create new session", "It is not allowed to create a new session while a recording is ongoing");
                    return;
                }

                if (showWizard)
                {
                    FrmSessionWizard frmSessionWizard = new FrmSessionWizard(m_trex, m_sessionDefinition, m_trex.GetForegroundColor(), m_trex.m_channels);
                    // A handler is attached to each new wizard instance. Only WizardFinished
                    // continues to the definition reload and NewSession, while the path without
                    // the wizard calls NewSession directly.
                    frmSessionWizard.WizardFinished += new EventHandler(sessionwizard_WizardFinished);
                    frmSessionWizard.ShowDialog();
                }
                else
                    NewSession();
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        void sessionwizard_WizardFinished(object sender, EventArgs e)
        {
            // The definition is saved first and the last selected values are recorded by Id. The
            // file is then read back, which rebuilds the definition objects, and the values are
            // put back by Id. When a list is null, its dictionary is not rebuilt, so values from
            // an earlier run stay in it.
            SaveSessionDefinition(m_sessionDefinition);
            if (m_sessionDefinition != null && m_sessionDefinition.SessionFieldDefinitionList != null)
            {
                m_sessionFieldDefinitionValues = new Dictionary<string, object>();
                foreach (SessionFieldDefinition sessionFieldDefinition in m_sessionDefinition.SessionFieldDefinitionList)
                {
                    // A duplicate Id overwrites the earlier entry, so the last field wins. For
                    // example, two fields with Id "room" and values A then B leave B.
                    if (m_sessionFieldDefinitionValues.ContainsKey(sessionFieldDefinition.Id))
                    {
                        m_sessionFieldDefinitionValues[sessionFieldDefinition.Id] = sessionFieldDefinition.LastSelectedValue;
                    }
                    else
                    {
                        m_sessionFieldDefinitionValues.Add(sessionFieldDefinition.Id, sessionFieldDefinition.LastSelectedValue);
                    }
                }
            }

            if (m_sessionDefinition != null && m_sessionDefinition.ChannelFieldList != null)
            {
                m_channelFieldDefinitionValues = new Dictionary<string, object>();
                foreach (SessionFieldDefinition sessionFieldDefinition in m_sessionDefinition.ChannelFieldList)
                {
                    if (m_channelFieldDefinitionValues.ContainsKey(sessionFieldDefinition.Id))
                    {
                        m_channelFieldDefinitionValues[sessionFieldDefinition.Id] = sessionFieldDefinition.LastSelectedValue;
                    }
                    else
                    {
                        m_channelFieldDefinitionValues.Add(sessionFieldDefinition.Id, sessionFieldDefinition.LastSelectedValue);
                    }
                }
            }

            m_sessionDefinition = ReadSessionDefinition("trex_session_definition.xml");
            // Validate returns null when the definition is valid, otherwise the names of the empty
            // required fields. A No answer opens template selection, while Yes continues with the
            // invalid template; both paths go on to restore values and start a new session.
            string sTemplateError = m_sessionDefinition.Validate();
            if (sTemplateError != null)
            {
                if (DialogResult.No == m_trex.ApplicationErrorYesNo("Error during session initialization",
                    "Invalid session template ! The following required fields are left empty: " +
                        "'" + sTemplateError + "'. " +
                        "Please fill in these fields or the next recorded session will be invalid. " +
                        "Continue with invalid session settings ? " +
                        "Choose No to re-configure the session. " +
                        "Choose Yes to use the invalid session template."))
                {
                    SelectSessionTemplate();
                }
            }
            if (m_sessionDefinition != null && m_sessionDefinition.SessionFieldDefinitionList != null)
            {
                foreach (SessionFieldDefinition sessionFieldDefinition in m_sessionDefinition.SessionFieldDefinitionList)
                {
                    // Only Ids present in both the old and the reloaded definition get their value
                    // back. Fields that are new in the file keep the values read from it.
                    if (m_sessionFieldDefinitionValues != null && m_sessionFieldDefinitionValues.ContainsKey(sessionFieldDefinition.Id))
                    {
                        sessionFieldDefinition.LastSelectedValue = m_sessionFieldDefinitionValues[sessionFieldDefinition.Id];
                    }
                }
            }

            if (m_sessionDefinition != null && m_sessionDefinition.ChannelFieldList != null)
            {
                foreach (SessionFieldDefinition sessionFieldDefinition in m_sessionDefinition.ChannelFieldList)
                {
                    if (m_channelFieldDefinitionValues != null && m_channelFieldDefinitionValues.ContainsKey(sessionFieldDefinition.Id))
                    {
                        sessionFieldDefinition.LastSelectedValue = m_channelFieldDefinitionValues[sessionFieldDefinition.Id];
                    }
                }
            }
            UpdateGUI2SessionDefinition();
            // The GUI is updated to the restored definition before the new session starts.
            NewSession();
        }

        private void sessionOverviewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                string localSessionDataDirFormat = m_trex.m_flexGUI.GetVariableStringValue("dataDirectoryTemplate").Replace("\\\\", "\\");

                // Unlike the open session item, this dialog's result is ignored and m_session is
                // not changed.
                FrmSessionOverview frmSessionOverview = new FrmSessionOverview(m_trex, localSessionDataDirFormat, false, true);
                frmSessionOverview.ShowDialog();
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        #endregion

        private void btnTimeLineZoomIn_MouseDown(object sender, MouseEventArgs e)
        {
            // Zoom in and zoom out act on MouseDown, while zoom all acts on Click.
            m_trex.m_timeLine.ZoomIn();
        }

        private void btnTimeLineZoomOut_MouseDown(object sender, MouseEventArgs e)
        {
            m_trex.m_timeLine.ZoomOut();
        }

        private void btnTimeLineZoomAll_Click(object sender, EventArgs e)
        {
            m_trex.m_timeLine.ZoomAll();
        }

        public void Error(Exception exc)
        {
            // Both Error overloads pass straight through to the shell's exception and application
            // error dialogs.
            m_trex.ExceptionError(exc);
        }

        public void Error(string err, string info)
        {
            m_trex.ApplicationError(err, info);
        }

        private void timelineAppearanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Config("markers", 700, 500, "Marker timeline appearance", true);
        }

        public void SliderValueChanged(Slider slider, string id)
        {
            SLIDER_TYPE type = slider.Type;

            try
            {
                switch (type)
                {
                    // For an input slider the id and value are put into a config string. For
                    // example, id 3 with value 20 gives "[inputparamset idinput=3 name=volume
                    // value=20/]".
                    case SLIDER_TYPE.INPUT: m_trex.m_audioMatrix.IODeSerializeConfiguration("[inputparamset idinput=" + id + " name=volume value=" + slider.Value + "/]"); break;
                    // For a gain slider the id must parse as an int, or the FormatException is
                    // reported. The third kneelist number is -10 minus the value: value 5 gives
                    // "-100 -100 -15 -10 0 0", and value -10 gives 0 there.
                    case SLIDER_TYPE.GAIN: m_trex.m_audioMatrix.ApfBlockSetParam(int.Parse(id), "kneelist", "-100 -100 " + (-10 - slider.Value).ToString() + " -10 0 0"); break;
                    default: break;
                }
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        private void blockMarkersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Config("block-markers", 700, 500, "Block markers", true))
            {
                // The notice appears only when Config returns true. The blocking flags themselves
                // are read only at startup.
                m_trex.Notify("Restart application", "Please restart the application to apply these settings.", 300, 200);
            }
        }

        private void btnOrientationMain_MouseClick(object sender, MouseEventArgs e)
        {
            // SWAP WINDOW AND KEEP IT CENTERED
            m_trex.SwapSplitter(spcMain, null, "50");

            // The orientation after the swap is stored as "horizontal" or "vertical", so SetView's
            // next SwapSplitter reuses it. The distance variable is not updated here.
            m_trex.m_flexGUI.SetVariable("splitterOrientationMain", spcMain.Orientation == Orientation.Horizontal ? "horizontal" : "vertical", false, true);
        }

        private void btnOrientationSession_MouseClick(object sender, MouseEventArgs e)
        {
            // SWAP WINDOW AND KEEP IT CENTERED
            m_trex.SwapSplitter(spcAudioSession, null, "50");

            // The same is done for the audio/session splitter, stored under its own variable.
            m_trex.m_flexGUI.SetVariable("splitterOrientationAudioSession", spcAudioSession.Orientation == Orientation.Horizontal ? "horizontal" : "vertical", false, true);
        }

        #region TCCP

        public bool OnState(TCCP tccp, TCCP_STATE state)
        {
            logger.Trace("TCCP OnState: " + state);
            if (state == TCCP_STATE.TCCP_STATE_CONNECT)
            {
                // On connect the peer is sent the current recording state by its enum name, for
                // example RECORDING_STOPPED. Every state is accepted, since true is returned.
                tccp.SendEVT("recordingstate", 0, new TCCPParamList("state", m_recordingState.ToString()));
            }

            return true;
        }
        /// <summary>
        /// The TCCP error and trace callbacks have empty bodies, so these reports are neither
        /// logged nor shown.
        /// </summary>
        public void OnError(TCCP tccp, Guid guid, string error) { }
        public void OnError(TCCP tccp, Guid guid, string error, Exception exc) { }
        public void OnError(TCCP tccp, string error) { }
        public void OnError(TCCP tccp, Exception exc) { }
        public void OnTrace(TCCP tccp, string trace) { }

        public bool OnIdentify(TCCP tccp, TCCPIdentification idy, out string state, out string stateInfo)
        {
            // The passed identification object is filled in. A state of "0" comes with true.
            idy.Name = "TReX recorder";
            idy.Info = "The TReX recorder is a PC application, capable of recording audio to HD.";
            state = "0";
            stateInfo = "Here's my identification information";
            logger.Trace("TCCP OnIdentify: " + idy.Info);
            return true;
        }

        public bool OnHelp(TCCP tccp, out string help, out string state, out string stateInfo)
        {
            // The help text is fixed, with a state of "0".
            help = "The TReX recorder is a PC application, capable of recording audio to HD. Please check my manual for more information.";
            state = "0";
            stateInfo = "Here's my help";
            logger.Trace("TCCP OnHelp: " + help);
            return true;
        }

        public bool OnConnect(TCCP tccp, TCCPIdentification idy, out string state, out string stateInfo)
        {
            // Every connection is accepted, and the same name and info are filled in as by
            // OnIdentify.
            idy.Name = "TReX recorder";
            idy.Info = "The TReX recorder is a PC application, capable of recording audio to HD.";
            state = "0";
            stateInfo = "Connection allowed, welcome !";
            logger.Trace("TCCP OnConnect: " + idy.Info + " - " + stateInfo);
            return true;
        }
        public bool OnCall(TCCP tccp, string name, TCCPParamList paramList)
        {
            // FUNCTION CALL WITHOUT RESULT

            logger.Trace("TCCP OnCall: " + name);
            // Names are matched exactly, including case. Unknown names are ignored, but true is
            // still returned.
            switch (name)
            {
                case "RecordingStart":
                    // Remote start, stop and pause skip the confirmation boxes that the keyboard
                    // path may show.
                    SetRecordingState(RECORDING_STATE.RECORDING_STARTING);
                    break;
                case "RecordingStop":
                    // As with Ctrl+S, the central settings are stored expanded before the stop
                    // state is set.
                    StoreCentralSettingsInFlexGUI();
                    SetRecordingState(RECORDING_STATE.RECORDING_STOPPING);
                    break;
                case "RecordingPause":
                    SetRecordingState(RECORDING_STATE.RECORDING_PAUSING);
                    break;
                case "MarkerAdd":
                        lock (TReX.marker_locker)
                        {
                            // The marker is added under TReX.marker_locker. Missing parameters get
                            // the defaults: id "0", marker "Remote marker", info "This is a remote
                            // marker".
                            AddMarker("TCCP", paramList.GetValue("id", "0"), paramList.GetValue("marker", "Remote marker"), paramList.GetValue("info", "This is a remote marker"));
                        }
                    break;
            }

            return true;
        }
        public bool OnFunction(TCCP tccp, string name, TCCPParamList paramListIn, out TCCPParamList paramListOut, out string state, out string stateInfo)
        {
            // FUNCTION GIVEN RESULT

            paramListOut = null;
            // No function is supported: the output is null, the state is "-1", and false is
            // returned for every name.
            state = "-1";
            stateInfo = "None supported";
            return false;
        }

        public bool OnProcess(TCCP tccp, string name, TCCPParamList paramListIn, out TCCPParamList paramListOut, out string state, out string stateInfo)
        {
            // FUNCTION LONG PROCESSING; I.E. SENDS OBTAIN BACK IMMEDIATLY; RETURNS RESULT ON OBTAINED EVT

            paramListOut = null;
            // Processes are refused in the same way as functions.
            state = "-1";
            stateInfo = "None supported";
            return false;
        }

        public bool OnSet(TCCP tccp, string name, TCCPParamList propertyList)
        {
            // SET VARIABLE

            return false;
        }
        public bool OnGet(TCCP tccp, string name, TCCPParamList propertyListIn, out TCCPParamList propertyListOut, out string state, out string stateInfo)
        {
            // GET VARIABLE

            propertyListOut = null;
            // Gets are refused in the same way, with a null property list.
            state = "-1";
            stateInfo = "None supported";
            return false;
        }
        public bool OnEvent(TCCP tccp, string name, TCCPParamList paramList)
        {
            // EVT function

            return false;
        }
        /// <summary>
        /// Messages are refused, and connection changes are ignored.
        /// </summary>
        public bool OnMessage(TCCP tccp, string text) { return false; }
        public void IsConnected(bool b_connected) { }

        #endregion

        #region LICENSING

        private void browseLicenseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Browsing for a licence file is handed to the licence object with true.
            m_trex.LicenseApplication.BrowseForLicenseFile(true);
        }

        #endregion

        #region RANDOM MARKER TEST
        private void startMarkerTestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each start disposes the previous test timer and builds a new one, so only one test
            // timer ticks. The first tick comes after 2000 ms.
            if (m_randomRecordingTimer != null)
            {
                m_randomRecordingTimer.Dispose();
            }
            m_randomRecordingTimer = new System.Windows.Forms.Timer();
            m_randomRecordingTimer.Enabled = false;
            m_randomRecordingTimer.Interval = 2000;
            m_randomRecordingTimer.Tick += new EventHandler(m_randomRecordingTimer_Tick);

            m_randomRecordingTimer.Enabled = true;
        }

        private void stopMarkerTestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Stop only disables the timer. It is kept until the next start replaces it.
            m_randomRecordingTimer.Enabled = false;
        }

        private void m_randomMarkerTimer_Tick(object sender, EventArgs e)
        {
            m_randomMarkerNumber++;

            Random rand = new Random();
            // The next interval is drawn from 100 to 499 ms, since the upper bound of Next is
            // exclusive.
            m_randomMarkerTimer.Interval = rand.Next(100, 500);

            // The marker is posted to the UI thread without waiting. Its name holds the running
            // count, such as "Test 7".
            BeginInvoke(new MethodInvoker(delegate
            {
                AddMarker("User", null, "Test " + m_randomMarkerNumber, null);
            }));
        }

        private void m_randomRecordingTimer_Tick(object sender, EventArgs e)
        {
            // Invoke runs the state change on the UI thread and waits for it to finish before the
            // next interval is set.
            Invoke(new MethodInvoker(delegate
            {
                if (m_recordingState == RECORDING_STATE.RECORDING_STARTING)
                {
                    Random rand = new Random();
                    // Next(1, 4) gives 1, 2 or 3, so only a 3 splits the recording. That is one
                    // chance in three; otherwise the recording stops.
                    if (rand.Next(1, 4) >= 3)
                    {
                        StoreCentralSettingsInFlexGUI();
                        // The central settings are stored expanded before the split, as they are
                        // before a stop.
                        SplitRecordingSessionWithOverlap(m_overlapWhenSplitting);
                    }
                    else
                        SetRecordingState(RECORDING_STATE.RECORDING_STOPPING);
                }
                else
                    SetRecordingState(RECORDING_STATE.RECORDING_STARTING);
            }));

            Random rnd = new Random();
            // The next state change comes after a random 5000 to 29999 ms.
            m_randomRecordingTimer.Interval = rnd.Next(5000, 30000);
        }
        #endregion

    }
}
