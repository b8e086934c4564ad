using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FlexPlugIn;
using tccp;
using trex.src;
using tuclib.src;

namespace TReX
{
    public partial class FrmTReXRec
    {
        /// <summary>
        /// Builds the layout hidden and minimized; KeyPreview routes keys like SPACE to the form
        /// first.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmTReXRec));
            this.pnlMarkers = new System.Windows.Forms.Panel();
            this.btnOrientationMain = new tuclib.src.GlowControl();
            this.pnlTimeLine = new System.Windows.Forms.Panel();
            this.btnTimeLineZoomAll = new tuclib.src.GlowControl();
            this.btnTimeLineZoomOut = new tuclib.src.GlowControl();
            this.btnTimeLineZoomIn = new tuclib.src.GlowControl();
            this.lblTimestamp = new System.Windows.Forms.Label();
            this.lblTimestampT = new System.Windows.Forms.Label();
            this.lblTimeNow = new System.Windows.Forms.Label();
            this.lblTimeNowT = new System.Windows.Forms.Label();
            this.lblHeaderMarkers = new System.Windows.Forms.Label();
            this.lblTimestampOffset = new System.Windows.Forms.Label();
            this.pnlAudio = new System.Windows.Forms.Panel();
            this.pnlChannels = new System.Windows.Forms.Panel();
            this.pnlChannelsControl = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.wheVoxSplit = new trex.src.AudioControl();
            this.wheVoxPause = new trex.src.AudioControl();
            this.wheVoxLevel = new trex.src.AudioControl();
            this.lblHeaderChannels = new System.Windows.Forms.Label();
            this.pnlSession = new System.Windows.Forms.Panel();
            this.btnSessionExport = new tuclib.src.GlowControl();
            this.btnSessionTemplate = new tuclib.src.GlowControl();
            this.pnlSessionInfo = new System.Windows.Forms.Panel();
            this.trvSessionInfo = new System.Windows.Forms.TreeView();
            this.btnOrientationSession = new tuclib.src.GlowControl();
            this.btnDummy = new System.Windows.Forms.Button();
            this.lblHeaderSession = new System.Windows.Forms.Label();
            this.stsStatus = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusDate = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusConnections = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusHD = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusExport = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusExportProgress = new System.Windows.Forms.ToolStripProgressBar();
            this.mnuMain = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newSessionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openSessionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.exportSessionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.sessionOverviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.markerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.substractTimestampSecondsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
            this.markerFilteringToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timelineAppearanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.blockMarkersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.webInterfaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openInBrowserToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.restartServerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopServerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.resetCacheToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshSessionOverviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.audioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.markersTimelineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.interfaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.audioSetupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recordingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.pluginsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sessionDefinitionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.browseLicenseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.licenseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.Recording = new System.Windows.Forms.Panel();
            this.lblExportSR = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cboOutputChannel = new System.Windows.Forms.ComboBox();
            this.wheMonitor = new trex.src.AudioControl();
            this.btnRecordingStop = new tuclib.src.GlowControl();
            this.btnRecordingPause = new tuclib.src.GlowControl();
            this.btnRecordingStart = new tuclib.src.GlowControl();
            this.btnRecordingSplit = new tuclib.src.GlowControl();
            this.spcMain = new System.Windows.Forms.SplitContainer();
            this.spcAudioSession = new System.Windows.Forms.SplitContainer();
            this.tipMain = new System.Windows.Forms.ToolTip(this.components);
            this.pnlMarkers.SuspendLayout();
            this.pnlAudio.SuspendLayout();
            this.pnlChannelsControl.SuspendLayout();
            this.pnlSession.SuspendLayout();
            this.pnlSessionInfo.SuspendLayout();
            this.stsStatus.SuspendLayout();
            this.mnuMain.SuspendLayout();
            this.Recording.SuspendLayout();
            this.spcMain.Panel1.SuspendLayout();
            this.spcMain.Panel2.SuspendLayout();
            this.spcMain.SuspendLayout();
            this.spcAudioSession.Panel1.SuspendLayout();
            this.spcAudioSession.Panel2.SuspendLayout();
            this.spcAudioSession.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMarkers
            // 
            this.pnlMarkers.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
            this.pnlMarkers.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlMarkers.Controls.Add(this.btnOrientationMain);
            this.pnlMarkers.Controls.Add(this.pnlTimeLine);
            this.pnlMarkers.Controls.Add(this.btnTimeLineZoomAll);
            this.pnlMarkers.Controls.Add(this.btnTimeLineZoomOut);
            this.pnlMarkers.Controls.Add(this.btnTimeLineZoomIn);
            this.pnlMarkers.Controls.Add(this.lblTimestamp);
            this.pnlMarkers.Controls.Add(this.lblTimestampT);
            this.pnlMarkers.Controls.Add(this.lblTimeNow);
            this.pnlMarkers.Controls.Add(this.lblTimeNowT);
            this.pnlMarkers.Controls.Add(this.lblHeaderMarkers);
            this.pnlMarkers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMarkers.ForeColor = System.Drawing.Color.Black;
            this.pnlMarkers.Location = new System.Drawing.Point(0, 0);
            this.pnlMarkers.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.pnlMarkers.Name = "pnlMarkers";
            this.pnlMarkers.Size = new System.Drawing.Size(867, 144);
            this.pnlMarkers.TabIndex = 3;
            this.pnlMarkers.Tag = "ColorPanels";
            this.pnlMarkers.Visible = false;
            // 
            // btnOrientationMain
            // 
            this.btnOrientationMain.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOrientationMain.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(150)))), ((int)(((byte)(150)))), ((int)(((byte)(150)))));
            this.btnOrientationMain.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnOrientationMain.BackgroundImage")));
            this.btnOrientationMain.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnOrientationMain.CheckBox = false;
            this.btnOrientationMain.ImageList = null;
            this.btnOrientationMain.Location = new System.Drawing.Point(840, 0);
            this.btnOrientationMain.Name = "btnOrientationMain";
            this.btnOrientationMain.Size = new System.Drawing.Size(20, 20);
            this.btnOrientationMain.State = tuclib.src.GLOW_STATE.IDLE;
            this.btnOrientationMain.TabIndex = 38;
            this.btnOrientationMain.TransparancyChecked = 100;
            this.btnOrientationMain.TransparancyEntered = 50;
            this.btnOrientationMain.TransparancyIdle = 0;
            this.btnOrientationMain.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnOrientationMain_MouseClick);
            // 
            // pnlTimeLine
            // 
            this.pnlTimeLine.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlTimeLine.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(20)))), ((int)(((byte)(20)))));
            this.pnlTimeLine.Location = new System.Drawing.Point(5, 49);
            this.pnlTimeLine.Name = "pnlTimeLine";
            this.pnlTimeLine.Size = new System.Drawing.Size(855, 85);
            this.pnlTimeLine.TabIndex = 29;
            this.pnlTimeLine.Tag = "ColorControls";
            // 
            // btnTimeLineZoomAll
            // 
            this.btnTimeLineZoomAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTimeLineZoomAll.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(150)))), ((int)(((byte)(255)))));
            this.btnTimeLineZoomAll.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnTimeLineZoomAll.BackgroundImage")));
            this.btnTimeLineZoomAll.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnTimeLineZoomAll.CheckBox = false;
            this.btnTimeLineZoomAll.ImageList = null;
            this.btnTimeLineZoomAll.Location = new System.Drawing.Point(666, 11);
            this.btnTimeLineZoomAll.Name = "btnTimeLineZoomAll";
            this.btnTimeLineZoomAll.Size = new System.Drawing.Size(30, 30);
            this.btnTimeLineZoomAll.State = tuclib.src.GLOW_STATE.IDLE;
            this.btnTimeLineZoomAll.TabIndex = 37;
            this.tipMain.SetToolTip(this.btnTimeLineZoomAll, "Zoom all");
            this.btnTimeLineZoomAll.TransparancyChecked = 100;
            this.btnTimeLineZoomAll.TransparancyEntered = 50;
            this.btnTimeLineZoomAll.TransparancyIdle = 0;
            this.btnTimeLineZoomAll.Click += new System.EventHandler(this.btnTimeLineZoomAll_Click);
            // 
            // btnTimeLineZoomOut
            // 
            this.btnTimeLineZoomOut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTimeLineZoomOut.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(150)))), ((int)(((byte)(255)))));
            this.btnTimeLineZoomOut.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnTimeLineZoomOut.BackgroundImage")));
            this.btnTimeLineZoomOut.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnTimeLineZoomOut.CheckBox = false;
            this.btnTimeLineZoomOut.ImageList = null;
            this.btnTimeLineZoomOut.Location = new System.Drawing.Point(630, 11);
            this.btnTimeLineZoomOut.Name = "btnTimeLineZoomOut";
            this.btnTimeLineZoomOut.Size = new System.Drawing.Size(30, 30);
            this.btnTimeLineZoomOut.State = tuclib.src.GLOW_STATE.IDLE;
            this.btnTimeLineZoomOut.TabIndex = 36;
            this.tipMain.SetToolTip(this.btnTimeLineZoomOut, "Zoom out");
            this.btnTimeLineZoomOut.TransparancyChecked = 100;
            this.btnTimeLineZoomOut.TransparancyEntered = 50;
            this.btnTimeLineZoomOut.TransparancyIdle = 0;
            this.btnTimeLineZoomOut.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnTimeLineZoomOut_MouseDown);
            // 
            // btnTimeLineZoomIn
            // 
            this.btnTimeLineZoomIn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTimeLineZoomIn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(150)))), ((int)(((byte)(255)))));
            this.btnTimeLineZoomIn.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnTimeLineZoomIn.BackgroundImage")));
            this.btnTimeLineZoomIn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnTimeLineZoomIn.CheckBox = false;
            this.btnTimeLineZoomIn.ImageList = null;
            this.btnTimeLineZoomIn.Location = new System.Drawing.Point(594, 11);
            this.btnTimeLineZoomIn.Name = "btnTimeLineZoomIn";
            this.btnTimeLineZoomIn.Size = new System.Drawing.Size(30, 30);
            this.btnTimeLineZoomIn.State = tuclib.src.GLOW_STATE.IDLE;
            this.btnTimeLineZoomIn.TabIndex = 35;
            this.tipMain.SetToolTip(this.btnTimeLineZoomIn, "Zoom in");
            this.btnTimeLineZoomIn.TransparancyChecked = 100;
            this.btnTimeLineZoomIn.TransparancyEntered = 50;
            this.btnTimeLineZoomIn.TransparancyIdle = 0;
            this.btnTimeLineZoomIn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnTimeLineZoomIn_MouseDown);
            // 
            // lblTimestamp
            // 
            this.lblTimestamp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTimestamp.BackColor = System.Drawing.Color.Transparent;
            this.lblTimestamp.ForeColor = System.Drawing.Color.White;
            this.lblTimestamp.Location = new System.Drawing.Point(775, 22);
            this.lblTimestamp.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTimestamp.Name = "lblTimestamp";
            this.lblTimestamp.Size = new System.Drawing.Size(59, 20);
            this.lblTimestamp.TabIndex = 24;
            this.lblTimestamp.Tag = "ColorPanels";
            this.lblTimestamp.Text = "00:00:00";
            this.lblTimestamp.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTimestampT
            // 
            this.lblTimestampT.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTimestampT.BackColor = System.Drawing.Color.Transparent;
            this.lblTimestampT.ForeColor = System.Drawing.Color.White;
            this.lblTimestampT.Location = new System.Drawing.Point(714, 22);
            this.lblTimestampT.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTimestampT.Name = "lblTimestampT";
            this.lblTimestampT.Size = new System.Drawing.Size(60, 20);
            this.lblTimestampT.TabIndex = 21;
            this.lblTimestampT.Tag = "ColorPanels";
            this.lblTimestampT.Text = "Timestamp";
            this.lblTimestampT.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTimeNow
            // 
            this.lblTimeNow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTimeNow.BackColor = System.Drawing.Color.Transparent;
            this.lblTimeNow.ForeColor = System.Drawing.Color.White;
            this.lblTimeNow.Location = new System.Drawing.Point(775, 7);
            this.lblTimeNow.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTimeNow.Name = "lblTimeNow";
            this.lblTimeNow.Size = new System.Drawing.Size(59, 20);
            this.lblTimeNow.TabIndex = 28;
            this.lblTimeNow.Tag = "ColorPanels";
            this.lblTimeNow.Text = "00:00:00";
            this.lblTimeNow.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTimeNowT
            // 
            this.lblTimeNowT.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTimeNowT.BackColor = System.Drawing.Color.Transparent;
            this.lblTimeNowT.ForeColor = System.Drawing.Color.White;
            this.lblTimeNowT.Location = new System.Drawing.Point(706, 7);
            this.lblTimeNowT.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTimeNowT.Name = "lblTimeNowT";
            this.lblTimeNowT.Size = new System.Drawing.Size(68, 20);
            this.lblTimeNowT.TabIndex = 27;
            this.lblTimeNowT.Tag = "ColorPanels";
            this.lblTimeNowT.Text = "Current time";
            this.lblTimeNowT.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblHeaderMarkers
            // 
            this.lblHeaderMarkers.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
            this.lblHeaderMarkers.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblHeaderMarkers.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.lblHeaderMarkers.ForeColor = System.Drawing.Color.White;
            this.lblHeaderMarkers.Image = ((System.Drawing.Image)(resources.GetObject("lblHeaderMarkers.Image")));
            this.lblHeaderMarkers.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lblHeaderMarkers.Location = new System.Drawing.Point(0, 0);
            this.lblHeaderMarkers.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblHeaderMarkers.Name = "lblHeaderMarkers";
            this.lblHeaderMarkers.Size = new System.Drawing.Size(867, 46);
            this.lblHeaderMarkers.TabIndex = 14;
            this.lblHeaderMarkers.Tag = "ColorPanelsHeader";
            this.lblHeaderMarkers.Text = "Markers";
            this.lblHeaderMarkers.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTimestampOffset
            // 
            this.lblTimestampOffset.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lblTimestampOffset.BackColor = System.Drawing.Color.Transparent;
            this.lblTimestampOffset.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.lblTimestampOffset.ForeColor = System.Drawing.Color.White;
            this.lblTimestampOffset.Location = new System.Drawing.Point(526, 25);
            this.lblTimestampOffset.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTimestampOffset.Name = "lblTimestampOffset";
            this.lblTimestampOffset.Size = new System.Drawing.Size(92, 20);
            this.lblTimestampOffset.TabIndex = 25;
            this.lblTimestampOffset.Tag = "";
            this.lblTimestampOffset.Text = "00:00:00";
            this.lblTimestampOffset.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlAudio
            // 
            this.pnlAudio.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlAudio.AutoScroll = true;
            this.pnlAudio.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
            this.pnlAudio.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlAudio.Controls.Add(this.pnlChannels);
            this.pnlAudio.Location = new System.Drawing.Point(0, 46);
            this.pnlAudio.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.pnlAudio.Name = "pnlAudio";
            this.pnlAudio.Size = new System.Drawing.Size(287, 61);
            this.pnlAudio.TabIndex = 1;
            this.pnlAudio.Tag = "ColorPanels";
            // 
            // pnlChannels
            // 
            this.pnlChannels.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlChannels.AutoScroll = true;
            this.pnlChannels.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(20)))), ((int)(((byte)(20)))));
            this.pnlChannels.Location = new System.Drawing.Point(5, 9);
            this.pnlChannels.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.pnlChannels.Name = "pnlChannels";
            this.pnlChannels.Size = new System.Drawing.Size(280, 44);
            this.pnlChannels.TabIndex = 1;
            this.pnlChannels.Tag = "ColorPanels";
            // 
            // pnlChannelsControl
            // 
            this.pnlChannelsControl.AutoScroll = true;
            this.pnlChannelsControl.BackColor = System.Drawing.Color.Black;
            this.pnlChannelsControl.Controls.Add(this.label6);
            this.pnlChannelsControl.Controls.Add(this.label4);
            this.pnlChannelsControl.Controls.Add(this.label3);
            this.pnlChannelsControl.Controls.Add(this.label2);
            this.pnlChannelsControl.Controls.Add(this.wheVoxSplit);
            this.pnlChannelsControl.Controls.Add(this.wheVoxPause);
            this.pnlChannelsControl.Controls.Add(this.wheVoxLevel);
            this.pnlChannelsControl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlChannelsControl.Location = new System.Drawing.Point(0, 113);
            this.pnlChannelsControl.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.pnlChannelsControl.Name = "pnlChannelsControl";
            this.pnlChannelsControl.Size = new System.Drawing.Size(289, 100);
            this.pnlChannelsControl.TabIndex = 2;
            this.pnlChannelsControl.Tag = "ColorPanels";
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.Color.Black;
            this.label6.Dock = System.Windows.Forms.DockStyle.Top;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.label6.ForeColor = System.Drawing.Color.White;
            this.label6.Image = ((System.Drawing.Image)(resources.GetObject("label6.Image")));
            this.label6.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.label6.Location = new System.Drawing.Point(0, 0);
            this.label6.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(289, 39);
            this.label6.TabIndex = 3;
            this.label6.Tag = "ColorPanelsHeader";
            this.label6.Text = "VOX";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.BackColor = System.Drawing.Color.Black;
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(190, 39);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(96, 20);
            this.label4.TabIndex = 30;
            this.label4.Tag = "ColorPanels";
            this.label4.Text = "Split timeout (min)";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.BackColor = System.Drawing.Color.Black;
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(104, 39);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(81, 20);
            this.label3.TabIndex = 29;
            this.label3.Tag = "ColorPanels";
            this.label3.Text = "Timeout (sec)";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.BackColor = System.Drawing.Color.Black;
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(19, 39);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 20);
            this.label2.TabIndex = 28;
            this.label2.Tag = "ColorPanels";
            this.label2.Text = "Level";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // wheVoxSplit
            // 
            this.wheVoxSplit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.wheVoxSplit.BackColor = System.Drawing.Color.Transparent;
            this.wheVoxSplit.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.wheVoxSplit.Cursor = System.Windows.Forms.Cursors.Hand;
            this.wheVoxSplit.ForeColor = System.Drawing.Color.White;
            this.wheVoxSplit.Image = ((System.Drawing.Image)(resources.GetObject("wheVoxSplit.Image")));
            this.wheVoxSplit.Location = new System.Drawing.Point(210, 61);
            this.wheVoxSplit.Maximum = 120;
            this.wheVoxSplit.MaximumAngle = 135;
            this.wheVoxSplit.Minimum = 1;
            this.wheVoxSplit.MinimumAngle = -135;
            this.wheVoxSplit.Name = "wheVoxSplit";
            this.wheVoxSplit.Range = 7;
            this.wheVoxSplit.ShowValue = true;
            this.wheVoxSplit.Size = new System.Drawing.Size(62, 31);
            this.wheVoxSplit.TabIndex = 2;
            this.wheVoxSplit.Value = 1;
            this.wheVoxSplit.ValueBackColor = System.Drawing.Color.Transparent;
            this.wheVoxSplit.ValueForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.wheVoxSplit.Visualisation = trex.src.VISUALISATION.RANGE;
            // 
            // wheVoxPause
            // 
            this.wheVoxPause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.wheVoxPause.BackColor = System.Drawing.Color.Transparent;
            this.wheVoxPause.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.wheVoxPause.Cursor = System.Windows.Forms.Cursors.Hand;
            this.wheVoxPause.ForeColor = System.Drawing.Color.White;
            this.wheVoxPause.Image = ((System.Drawing.Image)(resources.GetObject("wheVoxPause.Image")));
            this.wheVoxPause.Location = new System.Drawing.Point(122, 61);
            this.wheVoxPause.Maximum = 120;
            this.wheVoxPause.MaximumAngle = 135;
            this.wheVoxPause.Minimum = 1;
            this.wheVoxPause.MinimumAngle = -135;
            this.wheVoxPause.Name = "wheVoxPause";
            this.wheVoxPause.Range = 7;
            this.wheVoxPause.ShowValue = true;
            this.wheVoxPause.Size = new System.Drawing.Size(62, 31);
            this.wheVoxPause.TabIndex = 1;
            this.wheVoxPause.Value = 1;
            this.wheVoxPause.ValueBackColor = System.Drawing.Color.Transparent;
            this.wheVoxPause.ValueForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.wheVoxPause.Visualisation = trex.src.VISUALISATION.RANGE;
            // 
            // wheVoxLevel
            // 
            this.wheVoxLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.wheVoxLevel.BackColor = System.Drawing.Color.Transparent;
            this.wheVoxLevel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.wheVoxLevel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.wheVoxLevel.ForeColor = System.Drawing.Color.White;
            this.wheVoxLevel.Image = ((System.Drawing.Image)(resources.GetObject("wheVoxLevel.Image")));
            this.wheVoxLevel.Location = new System.Drawing.Point(37, 61);
            this.wheVoxLevel.Maximum = 90;
            this.wheVoxLevel.MaximumAngle = 135;
            this.wheVoxLevel.Minimum = 0;
            this.wheVoxLevel.MinimumAngle = -135;
            this.wheVoxLevel.Name = "wheVoxLevel";
            this.wheVoxLevel.Range = 5;
            this.wheVoxLevel.ShowValue = true;
            this.wheVoxLevel.Size = new System.Drawing.Size(54, 31);
            this.wheVoxLevel.TabIndex = 0;
            this.wheVoxLevel.Value = 0;
            this.wheVoxLevel.ValueBackColor = System.Drawing.Color.Transparent;
            this.wheVoxLevel.ValueForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.wheVoxLevel.Visualisation = trex.src.VISUALISATION.RANGE;
            // 
            // lblHeaderChannels
            // 
            this.lblHeaderChannels.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
            this.lblHeaderChannels.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblHeaderChannels.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.lblHeaderChannels.ForeColor = System.Drawing.Color.White;
            this.lblHeaderChannels.Image = ((System.Drawing.Image)(resources.GetObject("lblHeaderChannels.Image")));
            this.lblHeaderChannels.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lblHeaderChannels.Location = new System.Drawing.Point(0, 0);
            this.lblHeaderChannels.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblHeaderChannels.Name = "lblHeaderChannels";
            this.lblHeaderChannels.Size = new System.Drawing.Size(289, 34);
            this.lblHeaderChannels.TabIndex = 0;
            this.lblHeaderChannels.Tag = "ColorPanelsHeader";
            this.lblHeaderChannels.Text = "Channels";
            this.lblHeaderChannels.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlSession
            // 
            this.pnlSession.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
            this.pnlSession.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlSession.Controls.Add(this.btnSessionExport);
            this.pnlSession.Controls.Add(this.btnSessionTemplate);
            this.pnlSession.Controls.Add(this.pnlSessionInfo);
            this.pnlSession.Controls.Add(this.btnOrientationSession);
            this.pnlSession.Controls.Add(this.btnDummy);
            this.pnlSession.Controls.Add(this.lblHeaderSession);
            this.pnlSession.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSession.ForeColor = System.Drawing.Color.White;
            this.pnlSession.Location = new System.Drawing.Point(0, 0);
            this.pnlSession.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.pnlSession.Name = "pnlSession";
            this.pnlSession.Size = new System.Drawing.Size(568, 213);
            this.pnlSession.TabIndex = 2;
            this.pnlSession.Tag = "ColorPanels";
            // 
            // btnSessionExport
            // 
            this.btnSessionExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSessionExport.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.btnSessionExport.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnSessionExport.BackgroundImage")));
            this.btnSessionExport.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnSessionExport.CheckBox = false;
            this.btnSessionExport.ImageList = null;
            this.btnSessionExport.Location = new System.Drawing.Point(475, 12);
            this.btnSessionExport.Name = "btnSessionExport";
            this.btnSessionExport.Size = new System.Drawing.Size(60, 32);
            this.btnSessionExport.State = tuclib.src.GLOW_STATE.IDLE;
            this.btnSessionExport.TabIndex = 21;
            this.tipMain.SetToolTip(this.btnSessionExport, "Export current session");
            this.btnSessionExport.TransparancyChecked = 100;
            this.btnSessionExport.TransparancyEntered = 50;
            this.btnSessionExport.TransparancyIdle = 0;
            this.btnSessionExport.Click += new System.EventHandler(this.btnSessionExport_Click);
            // 
            // btnSessionTemplate
            // 
            this.btnSessionTemplate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSessionTemplate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.btnSessionTemplate.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnSessionTemplate.BackgroundImage")));
            this.btnSessionTemplate.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnSessionTemplate.CheckBox = false;
            this.btnSessionTemplate.ImageList = null;
            this.btnSessionTemplate.Location = new System.Drawing.Point(409, 12);
            this.btnSessionTemplate.Name = "btnSessionTemplate";
            this.btnSessionTemplate.Size = new System.Drawing.Size(60, 32);
            this.btnSessionTemplate.State = tuclib.src.GLOW_STATE.IDLE;
            this.btnSessionTemplate.TabIndex = 22;
            this.tipMain.SetToolTip(this.btnSessionTemplate, "Session configuration");
            this.btnSessionTemplate.TransparancyChecked = 100;
            this.btnSessionTemplate.TransparancyEntered = 50;
            this.btnSessionTemplate.TransparancyIdle = 0;
            this.btnSessionTemplate.Click += new System.EventHandler(this.btnSessionTemplate_Click);
            // 
            // pnlSessionInfo
            // 
            this.pnlSessionInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSessionInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(20)))), ((int)(((byte)(20)))));
            this.pnlSessionInfo.Controls.Add(this.trvSessionInfo);
            this.pnlSessionInfo.Location = new System.Drawing.Point(5, 55);
            this.pnlSessionInfo.Name = "pnlSessionInfo";
            this.pnlSessionInfo.Size = new System.Drawing.Size(557, 150);
            this.pnlSessionInfo.TabIndex = 40;
            this.pnlSessionInfo.Tag = "ColorControls";
            // 
            // trvSessionInfo
            // 
            this.trvSessionInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(20)))), ((int)(((byte)(20)))));
            this.trvSessionInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.trvSessionInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trvSessionInfo.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.trvSessionInfo.ForeColor = System.Drawing.Color.White;
            this.trvSessionInfo.Location = new System.Drawing.Point(0, 0);
            this.trvSessionInfo.Name = "trvSessionInfo";
            this.trvSessionInfo.Size = new System.Drawing.Size(557, 150);
            this.trvSessionInfo.TabIndex = 41;
            this.trvSessionInfo.Tag = "ColorPanels";
            // 
            // btnOrientationSession
            // 
            this.btnOrientationSession.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOrientationSession.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(150)))), ((int)(((byte)(150)))), ((int)(((byte)(150)))));
            this.btnOrientationSession.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnOrientationSession.BackgroundImage")));
            this.btnOrientationSession.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnOrientationSession.CheckBox = false;
            this.btnOrientationSession.ImageList = null;
            this.btnOrientationSession.Location = new System.Drawing.Point(541, 3);
            this.btnOrientationSession.Name = "btnOrientationSession";
            this.btnOrientationSession.Size = new System.Drawing.Size(20, 20);
            this.btnOrientationSession.State = tuclib.src.GLOW_STATE.IDLE;
            this.btnOrientationSession.TabIndex = 39;
            this.btnOrientationSession.TransparancyChecked = 100;
            this.btnOrientationSession.TransparancyEntered = 50;
            this.btnOrientationSession.TransparancyIdle = 0;
            this.btnOrientationSession.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnOrientationSession_MouseClick);
            // 
            // btnDummy
            // 
            this.btnDummy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDummy.BackColor = System.Drawing.Color.Transparent;
            this.btnDummy.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnDummy.BackgroundImage")));
            this.btnDummy.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnDummy.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnDummy.ForeColor = System.Drawing.Color.White;
            this.btnDummy.Location = new System.Drawing.Point(175, 16);
            this.btnDummy.Name = "btnDummy";
            this.btnDummy.Size = new System.Drawing.Size(75, 30);
            this.btnDummy.TabIndex = 15;
            this.btnDummy.Tag = "";
            this.btnDummy.Text = "Dummy";
            this.btnDummy.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.btnDummy.UseVisualStyleBackColor = false;
            this.btnDummy.Visible = false;
            // 
            // lblHeaderSession
            // 
            this.lblHeaderSession.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
            this.lblHeaderSession.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblHeaderSession.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.lblHeaderSession.ForeColor = System.Drawing.Color.White;
            this.lblHeaderSession.Image = ((System.Drawing.Image)(resources.GetObject("lblHeaderSession.Image")));
            this.lblHeaderSession.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lblHeaderSession.Location = new System.Drawing.Point(0, 0);
            this.lblHeaderSession.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblHeaderSession.Name = "lblHeaderSession";
            this.lblHeaderSession.Size = new System.Drawing.Size(568, 34);
            this.lblHeaderSession.TabIndex = 11;
            this.lblHeaderSession.Tag = "ColorPanelsHeader";
            this.lblHeaderSession.Text = "Session";
            this.lblHeaderSession.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // stsStatus
            // 
            this.stsStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusTime,
            this.toolStripStatusDate,
            this.toolStripStatusConnections,
            this.toolStripStatusHD,
            this.toolStripStatusExport,
            this.toolStripStatusExportProgress});
            this.stsStatus.Location = new System.Drawing.Point(0, 456);
            this.stsStatus.Name = "stsStatus";
            this.stsStatus.Padding = new System.Windows.Forms.Padding(1, 0, 10, 0);
            this.stsStatus.Size = new System.Drawing.Size(867, 22);
            this.stsStatus.TabIndex = 12;
            this.stsStatus.Text = "statusStrip1";
            // 
            // toolStripStatusTime
            // 
            this.toolStripStatusTime.Name = "toolStripStatusTime";
            this.toolStripStatusTime.Size = new System.Drawing.Size(34, 17);
            this.toolStripStatusTime.Text = "Time";
            // 
            // toolStripStatusDate
            // 
            this.toolStripStatusDate.Name = "toolStripStatusDate";
            this.toolStripStatusDate.Size = new System.Drawing.Size(31, 17);
            this.toolStripStatusDate.Tag = "ColorForms";
            this.toolStripStatusDate.Text = "Date";
            // 
            // toolStripStatusConnections
            // 
            this.toolStripStatusConnections.Name = "toolStripStatusConnections";
            this.toolStripStatusConnections.Size = new System.Drawing.Size(119, 17);
            this.toolStripStatusConnections.Text = "HTTP connections=0";
            // 
            // toolStripStatusHD
            // 
            this.toolStripStatusHD.Name = "toolStripStatusHD";
            this.toolStripStatusHD.Size = new System.Drawing.Size(63, 17);
            this.toolStripStatusHD.Text = "Free HD=0";
            // 
            // toolStripStatusExport
            // 
            this.toolStripStatusExport.Name = "toolStripStatusExport";
            this.toolStripStatusExport.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripStatusExportProgress
            // 
            this.toolStripStatusExportProgress.Name = "toolStripStatusExportProgress";
            this.toolStripStatusExportProgress.Size = new System.Drawing.Size(200, 16);
            this.toolStripStatusExportProgress.Visible = false;
            // 
            // mnuMain
            // 
            this.mnuMain.BackColor = System.Drawing.Color.Black;
            this.mnuMain.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("mnuMain.BackgroundImage")));
            this.mnuMain.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.markerToolStripMenuItem,
            this.webInterfaceToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.setupToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.mnuMain.Location = new System.Drawing.Point(0, 0);
            this.mnuMain.Name = "mnuMain";
            this.mnuMain.Size = new System.Drawing.Size(867, 24);
            this.mnuMain.TabIndex = 3;
            this.mnuMain.Tag = "ColorForms";
            this.mnuMain.Text = "mnuMain";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newSessionToolStripMenuItem,
            this.openSessionToolStripMenuItem,
            this.toolStripMenuItem2,
            this.exportSessionToolStripMenuItem,
            this.toolStripMenuItem1,
            this.sessionOverviewToolStripMenuItem,
            this.toolStripMenuItem4,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // newSessionToolStripMenuItem
            // 
            this.newSessionToolStripMenuItem.Name = "newSessionToolStripMenuItem";
            this.newSessionToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            this.newSessionToolStripMenuItem.Text = "New session";
            this.newSessionToolStripMenuItem.Click += new System.EventHandler(this.newSessionToolStripMenuItem_Click);
            // 
            // openSessionToolStripMenuItem
            // 
            this.openSessionToolStripMenuItem.Name = "openSessionToolStripMenuItem";
            this.openSessionToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            this.openSessionToolStripMenuItem.Text = "Open session ...";
            this.openSessionToolStripMenuItem.Click += new System.EventHandler(this.openSessionToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(172, 6);
            // 
            // exportSessionToolStripMenuItem
            // 
            this.exportSessionToolStripMenuItem.Name = "exportSessionToolStripMenuItem";
            this.exportSessionToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            this.exportSessionToolStripMenuItem.Text = "Export session ...";
            this.exportSessionToolStripMenuItem.Click += new System.EventHandler(this.exportSessionToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(172, 6);
            // 
            // sessionOverviewToolStripMenuItem
            // 
            this.sessionOverviewToolStripMenuItem.Name = "sessionOverviewToolStripMenuItem";
            this.sessionOverviewToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            this.sessionOverviewToolStripMenuItem.Text = "Session overview ...";
            this.sessionOverviewToolStripMenuItem.Click += new System.EventHandler(this.sessionOverviewToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(172, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            this.exitToolStripMenuItem.Tag = "";
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // markerToolStripMenuItem
            // 
            this.markerToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem,
            this.substractTimestampSecondsToolStripMenuItem,
            this.toolStripMenuItem9,
            this.markerFilteringToolStripMenuItem,
            this.timelineAppearanceToolStripMenuItem,
            this.blockMarkersToolStripMenuItem});
            this.markerToolStripMenuItem.Enabled = false;
            this.markerToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.markerToolStripMenuItem.Name = "markerToolStripMenuItem";
            this.markerToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.markerToolStripMenuItem.Text = "Markers";
            // 
            // addToolStripMenuItem
            // 
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.addToolStripMenuItem.Text = "Add [SPACE]";
            this.addToolStripMenuItem.Click += new System.EventHandler(this.addToolStripMenuItem_Click);
            // 
            // substractTimestampSecondsToolStripMenuItem
            // 
            this.substractTimestampSecondsToolStripMenuItem.Name = "substractTimestampSecondsToolStripMenuItem";
            this.substractTimestampSecondsToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.substractTimestampSecondsToolStripMenuItem.Text = "Substract timestamp seconds ...";
            this.substractTimestampSecondsToolStripMenuItem.Click += new System.EventHandler(this.substractTimestampSecondsToolStripMenuItem_Click);
            // 
            // toolStripMenuItem9
            // 
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            this.toolStripMenuItem9.Size = new System.Drawing.Size(238, 6);
            // 
            // markerFilteringToolStripMenuItem
            // 
            this.markerFilteringToolStripMenuItem.Name = "markerFilteringToolStripMenuItem";
            this.markerFilteringToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.markerFilteringToolStripMenuItem.Text = "Marker filtering ...";
            this.markerFilteringToolStripMenuItem.Click += new System.EventHandler(this.markerFilteringToolStripMenuItem_Click);
            // 
            // timelineAppearanceToolStripMenuItem
            // 
            this.timelineAppearanceToolStripMenuItem.Name = "timelineAppearanceToolStripMenuItem";
            this.timelineAppearanceToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.timelineAppearanceToolStripMenuItem.Text = "Timeline appearance ...";
            this.timelineAppearanceToolStripMenuItem.Click += new System.EventHandler(this.timelineAppearanceToolStripMenuItem_Click);
            // 
            // blockMarkersToolStripMenuItem
            // 
            this.blockMarkersToolStripMenuItem.Name = "blockMarkersToolStripMenuItem";
            this.blockMarkersToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.blockMarkersToolStripMenuItem.Text = "Block markers ...";
            this.blockMarkersToolStripMenuItem.Click += new System.EventHandler(this.blockMarkersToolStripMenuItem_Click);
            // 
            // webInterfaceToolStripMenuItem
            // 
            this.webInterfaceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openInBrowserToolStripMenuItem,
            this.toolStripMenuItem7,
            this.restartServerToolStripMenuItem,
            this.stopServerToolStripMenuItem,
            this.toolStripMenuItem5,
            this.resetCacheToolStripMenuItem,
            this.refreshSessionOverviewToolStripMenuItem});
            this.webInterfaceToolStripMenuItem.Enabled = false;
            this.webInterfaceToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.webInterfaceToolStripMenuItem.Name = "webInterfaceToolStripMenuItem";
            this.webInterfaceToolStripMenuItem.Size = new System.Drawing.Size(43, 20);
            this.webInterfaceToolStripMenuItem.Text = "Web";
            // 
            // openInBrowserToolStripMenuItem
            // 
            this.openInBrowserToolStripMenuItem.Name = "openInBrowserToolStripMenuItem";
            this.openInBrowserToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.openInBrowserToolStripMenuItem.Text = "Open in browser";
            this.openInBrowserToolStripMenuItem.Click += new System.EventHandler(this.openInBrowserToolStripMenuItem_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Size = new System.Drawing.Size(201, 6);
            // 
            // restartServerToolStripMenuItem
            // 
            this.restartServerToolStripMenuItem.Name = "restartServerToolStripMenuItem";
            this.restartServerToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.restartServerToolStripMenuItem.Text = "Restart server";
            this.restartServerToolStripMenuItem.Click += new System.EventHandler(this.restartServerToolStripMenuItem_Click);
            // 
            // stopServerToolStripMenuItem
            // 
            this.stopServerToolStripMenuItem.Name = "stopServerToolStripMenuItem";
            this.stopServerToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.stopServerToolStripMenuItem.Text = "Stop server";
            this.stopServerToolStripMenuItem.Click += new System.EventHandler(this.stopServerToolStripMenuItem_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(201, 6);
            // 
            // resetCacheToolStripMenuItem
            // 
            this.resetCacheToolStripMenuItem.Name = "resetCacheToolStripMenuItem";
            this.resetCacheToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.resetCacheToolStripMenuItem.Text = "Reset cache";
            this.resetCacheToolStripMenuItem.Click += new System.EventHandler(this.resetCacheToolStripMenuItem_Click);
            // 
            // refreshSessionOverviewToolStripMenuItem
            // 
            this.refreshSessionOverviewToolStripMenuItem.Name = "refreshSessionOverviewToolStripMenuItem";
            this.refreshSessionOverviewToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.refreshSessionOverviewToolStripMenuItem.Text = "Refresh session overview";
            this.refreshSessionOverviewToolStripMenuItem.Click += new System.EventHandler(this.refreshSessionOverviewToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.audioToolStripMenuItem,
            this.markersTimelineToolStripMenuItem});
            this.viewToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "View";
            // 
            // audioToolStripMenuItem
            // 
            this.audioToolStripMenuItem.Checked = true;
            this.audioToolStripMenuItem.CheckOnClick = true;
            this.audioToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.audioToolStripMenuItem.Name = "audioToolStripMenuItem";
            this.audioToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.audioToolStripMenuItem.Text = "Audio";
            this.audioToolStripMenuItem.CheckedChanged += new System.EventHandler(this.audioToolStripMenuItem_CheckedChanged);
            // 
            // markersTimelineToolStripMenuItem
            // 
            this.markersTimelineToolStripMenuItem.Checked = true;
            this.markersTimelineToolStripMenuItem.CheckOnClick = true;
            this.markersTimelineToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.markersTimelineToolStripMenuItem.Name = "markersTimelineToolStripMenuItem";
            this.markersTimelineToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.markersTimelineToolStripMenuItem.Text = "Markers";
            this.markersTimelineToolStripMenuItem.CheckedChanged += new System.EventHandler(this.markersTimelineToolStripMenuItem_CheckedChanged);
            // 
            // setupToolStripMenuItem
            // 
            this.setupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.interfaceToolStripMenuItem,
            this.toolStripMenuItem3,
            this.audioSetupToolStripMenuItem,
            this.recordingToolStripMenuItem,
            this.toolStripMenuItem6,
            this.pluginsToolStripMenuItem,
            this.sessionDefinitionToolStripMenuItem,
            this.toolStripSeparator1,
            this.browseLicenseToolStripMenuItem});
            this.setupToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.setupToolStripMenuItem.Name = "setupToolStripMenuItem";
            this.setupToolStripMenuItem.Size = new System.Drawing.Size(49, 20);
            this.setupToolStripMenuItem.Tag = "";
            this.setupToolStripMenuItem.Text = "Setup";
            // 
            // interfaceToolStripMenuItem
            // 
            this.interfaceToolStripMenuItem.Name = "interfaceToolStripMenuItem";
            this.interfaceToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
            this.interfaceToolStripMenuItem.Text = "Interface ...";
            this.interfaceToolStripMenuItem.Click += new System.EventHandler(this.interfaceToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(176, 6);
            // 
            // audioSetupToolStripMenuItem
            // 
            this.audioSetupToolStripMenuItem.Name = "audioSetupToolStripMenuItem";
            this.audioSetupToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
            this.audioSetupToolStripMenuItem.Text = "Audio ...";
            this.audioSetupToolStripMenuItem.Click += new System.EventHandler(this.audioSetupToolStripMenuItem_Click);
            // 
            // recordingToolStripMenuItem
            // 
            this.recordingToolStripMenuItem.Name = "recordingToolStripMenuItem";
            this.recordingToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
            this.recordingToolStripMenuItem.Text = "Recording ...";
            this.recordingToolStripMenuItem.Click += new System.EventHandler(this.recordingToolStripMenuItem_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(176, 6);
            // 
            // pluginsToolStripMenuItem
            // 
            this.pluginsToolStripMenuItem.Name = "pluginsToolStripMenuItem";
            this.pluginsToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
            this.pluginsToolStripMenuItem.Text = "Plugins ...";
            this.pluginsToolStripMenuItem.Click += new System.EventHandler(this.pluginsToolStripMenuItem_Click);
            // 
            // sessionDefinitionToolStripMenuItem
            // 
            this.sessionDefinitionToolStripMenuItem.Name = "sessionDefinitionToolStripMenuItem";
            this.sessionDefinitionToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
            this.sessionDefinitionToolStripMenuItem.Text = "Session definition ...";
            this.sessionDefinitionToolStripMenuItem.Click += new System.EventHandler(this.sessionDefinitionToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(176, 6);
            this.toolStripSeparator1.Visible = false;
            // 
            // browseLicenseToolStripMenuItem
            // 
            this.browseLicenseToolStripMenuItem.Name = "browseLicenseToolStripMenuItem";
            this.browseLicenseToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
            this.browseLicenseToolStripMenuItem.Text = "Browse license ...";
            this.browseLicenseToolStripMenuItem.Visible = false;
            this.browseLicenseToolStripMenuItem.Click += new System.EventHandler(this.browseLicenseToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.licenseToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // licenseToolStripMenuItem
            // 
            this.licenseToolStripMenuItem.Name = "licenseToolStripMenuItem";
            this.licenseToolStripMenuItem.Size = new System.Drawing.Size(125, 22);
            this.licenseToolStripMenuItem.Text = "License ...";
            this.licenseToolStripMenuItem.Click += new System.EventHandler(this.licenseToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(125, 22);
            this.aboutToolStripMenuItem.Tag = "";
            this.aboutToolStripMenuItem.Text = "About ...";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // Recording
            // 
            this.Recording.BackColor = System.Drawing.Color.Black;
            this.Recording.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Recording.BackgroundImage")));
            this.Recording.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Recording.Controls.Add(this.lblExportSR);
            this.Recording.Controls.Add(this.label5);
            this.Recording.Controls.Add(this.label1);
            this.Recording.Controls.Add(this.cboOutputChannel);
            this.Recording.Controls.Add(this.wheMonitor);
            this.Recording.Controls.Add(this.btnRecordingStop);
            this.Recording.Controls.Add(this.btnRecordingPause);
            this.Recording.Controls.Add(this.lblTimestampOffset);
            this.Recording.Controls.Add(this.btnRecordingStart);
            this.Recording.Controls.Add(this.btnRecordingSplit);
            this.Recording.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.Recording.Location = new System.Drawing.Point(0, 391);
            this.Recording.Name = "Recording";
            this.Recording.Size = new System.Drawing.Size(867, 65);
            this.Recording.TabIndex = 13;
            this.Recording.Tag = "ColorForms";
            // 
            // lblExportSR
            // 
            this.lblExportSR.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblExportSR.BackColor = System.Drawing.Color.Transparent;
            this.lblExportSR.ForeColor = System.Drawing.Color.White;
            this.lblExportSR.Location = new System.Drawing.Point(789, 7);
            this.lblExportSR.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblExportSR.Name = "lblExportSR";
            this.lblExportSR.Size = new System.Drawing.Size(64, 20);
            this.lblExportSR.TabIndex = 30;
            this.lblExportSR.Tag = "";
            this.lblExportSR.Text = "Export SR";
            this.lblExportSR.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblExportSR.Visible = false;
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.ForeColor = System.Drawing.Color.White;
            this.label5.Location = new System.Drawing.Point(171, 7);
            this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(122, 20);
            this.label5.TabIndex = 29;
            this.label5.Tag = "";
            this.label5.Text = "Monitor volume";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(20, 7);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(111, 20);
            this.label1.TabIndex = 28;
            this.label1.Tag = "";
            this.label1.Text = "Monitor channel";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cboOutputChannel
            // 
            this.cboOutputChannel.BackColor = System.Drawing.Color.Black;
            this.cboOutputChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboOutputChannel.ForeColor = System.Drawing.Color.White;
            this.cboOutputChannel.FormattingEnabled = true;
            this.cboOutputChannel.Location = new System.Drawing.Point(20, 37);
            this.cboOutputChannel.Name = "cboOutputChannel";
            this.cboOutputChannel.Size = new System.Drawing.Size(111, 21);
            this.cboOutputChannel.TabIndex = 27;
            this.cboOutputChannel.Tag = "ColorControls";
            this.cboOutputChannel.SelectedIndexChanged += new System.EventHandler(this.cboOutputChannel_SelectedIndexChanged);
            // 
            // wheMonitor
            // 
            this.wheMonitor.BackColor = System.Drawing.Color.Transparent;
            this.wheMonitor.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.wheMonitor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.wheMonitor.ForeColor = System.Drawing.Color.White;
            this.wheMonitor.Image = ((System.Drawing.Image)(resources.GetObject("wheMonitor.Image")));
            this.wheMonitor.Location = new System.Drawing.Point(181, 39);
            this.wheMonitor.Maximum = 100;
            this.wheMonitor.MaximumAngle = 135;
            this.wheMonitor.Minimum = 0;
            this.wheMonitor.MinimumAngle = -135;
            this.wheMonitor.Name = "wheMonitor";
            this.wheMonitor.Range = 3;
            this.wheMonitor.ShowValue = true;
            this.wheMonitor.Size = new System.Drawing.Size(120, 16);
            this.wheMonitor.TabIndex = 26;
            this.wheMonitor.Value = 0;
            this.wheMonitor.ValueBackColor = System.Drawing.Color.Transparent;
            this.wheMonitor.ValueForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.wheMonitor.Visualisation = trex.src.VISUALISATION.BAR;
            // 
            // btnRecordingStop
            // 
            this.btnRecordingStop.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnRecordingStop.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(100)))), ((int)(((byte)(255)))));
            this.btnRecordingStop.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRecordingStop.BackgroundImage")));
            this.btnRecordingStop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnRecordingStop.CheckBox = false;
            this.btnRecordingStop.ImageList = null;
            this.btnRecordingStop.Location = new System.Drawing.Point(454, 15);
            this.btnRecordingStop.Name = "btnRecordingStop";
            this.btnRecordingStop.Size = new System.Drawing.Size(40, 40);
            this.btnRecordingStop.State = tuclib.src.GLOW_STATE.IDLE;
            this.btnRecordingStop.TabIndex = 19;
            this.tipMain.SetToolTip(this.btnRecordingStop, "Stop recording");
            this.btnRecordingStop.TransparancyChecked = 100;
            this.btnRecordingStop.TransparancyEntered = 50;
            this.btnRecordingStop.TransparancyIdle = 0;
            this.btnRecordingStop.Click += new System.EventHandler(this.btnRecordingStop_Click);
            // 
            // btnRecordingPause
            // 
            this.btnRecordingPause.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnRecordingPause.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.btnRecordingPause.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRecordingPause.BackgroundImage")));
            this.btnRecordingPause.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnRecordingPause.CheckBox = false;
            this.btnRecordingPause.ImageList = null;
            this.btnRecordingPause.Location = new System.Drawing.Point(398, 15);
            this.btnRecordingPause.Name = "btnRecordingPause";
            this.btnRecordingPause.Size = new System.Drawing.Size(40, 40);
            this.btnRecordingPause.State = tuclib.src.GLOW_STATE.IDLE;
            this.btnRecordingPause.TabIndex = 18;
            this.tipMain.SetToolTip(this.btnRecordingPause, "Pause recording");
            this.btnRecordingPause.TransparancyChecked = 100;
            this.btnRecordingPause.TransparancyEntered = 50;
            this.btnRecordingPause.TransparancyIdle = 0;
            this.btnRecordingPause.Click += new System.EventHandler(this.btnRecordingPause_Click);
            // 
            // btnRecordingStart
            // 
            this.btnRecordingStart.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnRecordingStart.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.btnRecordingStart.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRecordingStart.BackgroundImage")));
            this.btnRecordingStart.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnRecordingStart.CheckBox = false;
            this.btnRecordingStart.ImageList = null;
            this.btnRecordingStart.Location = new System.Drawing.Point(342, 15);
            this.btnRecordingStart.Name = "btnRecordingStart";
            this.btnRecordingStart.Size = new System.Drawing.Size(40, 40);
            this.btnRecordingStart.State = tuclib.src.GLOW_STATE.IDLE;
            this.btnRecordingStart.TabIndex = 17;
            this.tipMain.SetToolTip(this.btnRecordingStart, "Start recording");
            this.btnRecordingStart.TransparancyChecked = 100;
            this.btnRecordingStart.TransparancyEntered = 50;
            this.btnRecordingStart.TransparancyIdle = 0;
            this.btnRecordingStart.Click += new System.EventHandler(this.btnRecordingStart_Click);
            // 
            // btnRecordingSplit
            // 
            this.btnRecordingSplit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRecordingSplit.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.btnRecordingSplit.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRecordingSplit.BackgroundImage")));
            this.btnRecordingSplit.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnRecordingSplit.CheckBox = false;
            this.btnRecordingSplit.ImageList = null;
            this.btnRecordingSplit.Location = new System.Drawing.Point(791, 30);
            this.btnRecordingSplit.Name = "btnRecordingSplit";
            this.btnRecordingSplit.Size = new System.Drawing.Size(58, 30);
            this.btnRecordingSplit.State = tuclib.src.GLOW_STATE.IDLE;
            this.btnRecordingSplit.TabIndex = 20;
            this.btnRecordingSplit.TransparancyChecked = 100;
            this.btnRecordingSplit.TransparancyEntered = 50;
            this.btnRecordingSplit.TransparancyIdle = 0;
            this.btnRecordingSplit.Click += new System.EventHandler(this.btnRecordingSplit_Click);
            // 
            // spcMain
            // 
            this.spcMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spcMain.Location = new System.Drawing.Point(0, 24);
            this.spcMain.Name = "spcMain";
            this.spcMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // spcMain.Panel1
            // 
            this.spcMain.Panel1.Controls.Add(this.spcAudioSession);
            // 
            // spcMain.Panel2
            // 
            this.spcMain.Panel2.Controls.Add(this.pnlMarkers);
            this.spcMain.Panel2MinSize = 100;
            this.spcMain.Size = new System.Drawing.Size(867, 367);
            this.spcMain.SplitterDistance = 213;
            this.spcMain.SplitterWidth = 10;
            this.spcMain.TabIndex = 14;
            this.spcMain.Visible = false;
            // 
            // spcAudioSession
            // 
            this.spcAudioSession.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spcAudioSession.Location = new System.Drawing.Point(0, 0);
            this.spcAudioSession.Name = "spcAudioSession";
            // 
            // spcAudioSession.Panel1
            // 
            this.spcAudioSession.Panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
            this.spcAudioSession.Panel1.Controls.Add(this.pnlChannelsControl);
            this.spcAudioSession.Panel1.Controls.Add(this.lblHeaderChannels);
            this.spcAudioSession.Panel1.Controls.Add(this.pnlAudio);
            this.spcAudioSession.Panel1.Tag = "ColorPanels";
            // 
            // spcAudioSession.Panel2
            // 
            this.spcAudioSession.Panel2.Controls.Add(this.pnlSession);
            this.spcAudioSession.Size = new System.Drawing.Size(867, 213);
            this.spcAudioSession.SplitterDistance = 289;
            this.spcAudioSession.SplitterWidth = 10;
            this.spcAudioSession.TabIndex = 0;
            // 
            // FrmTReXRec
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(867, 478);
            this.Controls.Add(this.spcMain);
            this.Controls.Add(this.Recording);
            this.Controls.Add(this.mnuMain);
            this.Controls.Add(this.stsStatus);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.mnuMain;
            this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.Name = "FrmTReXRec";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Tag = "ColorForms";
            this.Text = "Dalvator T-ReX Recorder";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmTReXRec_FormClosing);
            this.Shown += new System.EventHandler(this.FrmTReXRec_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmTReXRec_KeyDown);
            this.pnlMarkers.ResumeLayout(false);
            this.pnlAudio.ResumeLayout(false);
            this.pnlChannelsControl.ResumeLayout(false);
            this.pnlSession.ResumeLayout(false);
            this.pnlSessionInfo.ResumeLayout(false);
            this.stsStatus.ResumeLayout(false);
            this.stsStatus.PerformLayout();
            this.mnuMain.ResumeLayout(false);
            this.mnuMain.PerformLayout();
            this.Recording.ResumeLayout(false);
            this.spcMain.Panel1.ResumeLayout(false);
            this.spcMain.Panel2.ResumeLayout(false);
            this.spcMain.ResumeLayout(false);
            this.spcAudioSession.Panel1.ResumeLayout(false);
            this.spcAudioSession.Panel2.ResumeLayout(false);
            this.spcAudioSession.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Panel pnlMarkers;
        private tuclib.src.GlowControl btnOrientationMain;
        private System.Windows.Forms.Panel pnlTimeLine;
        private tuclib.src.GlowControl btnTimeLineZoomAll;
        private tuclib.src.GlowControl btnTimeLineZoomOut;
        private tuclib.src.GlowControl btnTimeLineZoomIn;
        private System.Windows.Forms.Label lblTimestamp;
        private System.Windows.Forms.Label lblTimestampT;
        private System.Windows.Forms.Label lblTimeNow;
        private System.Windows.Forms.Label lblTimeNowT;
        private System.Windows.Forms.Label lblHeaderMarkers;
        private System.Windows.Forms.Label lblTimestampOffset;
        private System.Windows.Forms.Panel pnlAudio;
        private System.Windows.Forms.Panel pnlChannels;
        private System.Windows.Forms.Panel pnlChannelsControl;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private trex.src.AudioControl wheVoxSplit;
        private trex.src.AudioControl wheVoxPause;
        private trex.src.AudioControl wheVoxLevel;
        private System.Windows.Forms.Label lblHeaderChannels;
        private System.Windows.Forms.Panel pnlSession;
        private tuclib.src.GlowControl btnSessionExport;
        private tuclib.src.GlowControl btnSessionTemplate;
        private System.Windows.Forms.Panel pnlSessionInfo;
        private System.Windows.Forms.TreeView trvSessionInfo;
        private tuclib.src.GlowControl btnOrientationSession;
        private System.Windows.Forms.Button btnDummy;
        private System.Windows.Forms.Label lblHeaderSession;
        private System.Windows.Forms.StatusStrip stsStatus;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusTime;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusDate;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusConnections;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusHD;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusExport;
        private System.Windows.Forms.ToolStripProgressBar toolStripStatusExportProgress;
        private System.Windows.Forms.MenuStrip mnuMain;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newSessionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openSessionToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem exportSessionToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem sessionOverviewToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem markerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem substractTimestampSecondsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem markerFilteringToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timelineAppearanceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem blockMarkersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem webInterfaceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openInBrowserToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem restartServerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopServerToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem resetCacheToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem refreshSessionOverviewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem audioToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem markersTimelineToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem interfaceToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem audioSetupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem recordingToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem pluginsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sessionDefinitionToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem browseLicenseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem licenseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.Panel Recording;
        private System.Windows.Forms.Label lblExportSR;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cboOutputChannel;
        private trex.src.AudioControl wheMonitor;
        private tuclib.src.GlowControl btnRecordingStop;
        private tuclib.src.GlowControl btnRecordingPause;
        private tuclib.src.GlowControl btnRecordingStart;
        private tuclib.src.GlowControl btnRecordingSplit;
        private System.Windows.Forms.SplitContainer spcMain;
        private System.Windows.Forms.SplitContainer spcAudioSession;
        private System.Windows.Forms.ToolTip tipMain;
    }
}
