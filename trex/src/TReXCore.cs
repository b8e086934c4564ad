/*
 * Acts as the recorder's central object: the TReX class holds the FlexGUI settings store, the
 * marker timeline, the license object and the info window, and offers dialogs, time formatting and
 * session file lists. The constructor shows the info window, forwards license events and builds
 * the timeline; Initialize must follow, writing the audio device list to file and then building
 * FlexGUI from trex_config.xml. UpdateGUI then copies colors and images into fields that
 * SetGUIColors, the timeline brushes and the grid cell styles read. Most methods catch exceptions
 * and pass them to ExceptionError, which logs and shows a dialog only while NotifyErrors is true.
 */
namespace TReX
{
    using FlexGUI;
    using FlexPlugIn;
    using NLog;
    using NLog.Targets;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Management;
    using System.Windows.Forms;
    using System.Xml.XPath;
    using tuclib.src;

    /// <summary>
    /// Other classes use most of its state directly through the public fields below; the properties
    /// wrap only a few of them. The instance passes itself to the timeline control's Initialize, so
    /// the timeline can call back into it.
    /// </summary>
    public class TReX : ITimeLine
    {
        /// <summary>
        /// Host interface handed in by the constructor; GetTimeOffset reads the current recording
        /// offset through it, so every offset-based time method depends on it being set.
        /// </summary>
        private ITReX m_iTReX;
        private IFlexPlugIn m_iFlexPlugin;
        /// <summary>
        /// Created in the constructor and exposed through LicenseApplication; AddMarker checks its
        /// MetaData flag and drops markers while that flag is false.
        /// </summary>
        private TReXLicense m_licenseApplication;
        /// <summary>
        /// Style templates taken from the host form. SetGUIColors copies the background image of
        /// the button and the menu strip onto every button or menu it visits when no image file is
        /// configured.
        /// </summary>
        private Button m_btnStyle;
        private MenuStrip m_mnuStyle;
        private Label m_labelStyle;
        /// <summary>
        /// Cleared in the constructor. While it is true, AddMarker discards every incoming marker,
        /// so markers that arrive during shutdown never reach the timeline.
        /// </summary>
        public bool m_b_closing;
        /// <summary>
        /// Built in the constructor. Initialize uses it to write the audio device list to
        /// CONFIGFILE_IODEVICELIST, InitializeVariables reads that file back, and AddSlider gives
        /// it to every slider it creates.
        /// </summary>
        public FlexPlugInAudioMatrix m_audioMatrix;
        /// <summary>
        /// Read back from the device list file in InitializeVariables. When it is null, the input
        /// and output line settings are registered with no list of choices.
        /// </summary>
        public IODeviceList m_deviceList;
        /// <summary>
        /// Null until InitializeFlexGUI has built it. Almost every setting read or written in this
        /// class goes through it, so Prompt4Password, UpdateGUI and the color and date methods all
        /// need a successful Initialize first.
        /// </summary>
        public global::FlexGUI.FlexGUI m_flexGUI;
        public Control m_ctlFlexGUIParent;
        /// <summary>
        /// Created in InitializeFlexGUI and registered with FlexGUI under the trex element name.
        /// ExportSession raises its export events through it, and AddSlider passes it to every
        /// slider.
        /// </summary>
        public FlexPlugInTReX m_flexPlugInTReX;
        public int m_frequency;
        public int m_bitrate;
        public int m_quality;
        public int m_inputs;
        public int m_maxChannels;
        public int m_channels;
        /// <summary>
        /// Taken from the current directory at construction. The CONFIGFILE_ names are relative
        /// paths, so they are also resolved against the current directory when the files are
        /// opened.
        /// </summary>
        public string m_workingDir;
        /// <summary>
        /// Copied from the HTTP settings at the end of UpdateGUI. This class only stores them.
        /// </summary>
        public bool m_b_httpServer;
        public int m_httpServerPort;
        /// <summary>
        /// Hold default Color values until SetGUIColors(control, ...) stores the configured colors.
        /// UpdateGUI makes that call before it fills the grid cell styles from these fields.
        /// </summary>
        public Color m_backcolorForms;
        public Color m_backcolorPanels;
        public Color m_backcolorControls;
        public Color m_forecolor;
        /// <summary>
        /// Loaded in UpdateGUI. Each is null when its setting is empty or names a file that does
        /// not exist, and SetGUIColors then falls back to the style templates or leaves the image
        /// unchanged.
        /// </summary>
        public Image m_imageControls;
        public Image m_imageMenu;
        public Image m_imageLabels;
        /// <summary>
        /// Each style object is created once in the constructor. UpdateGUI changes only their
        /// colors, so every reference handed out keeps pointing to the same instance.
        /// </summary>
        public DataGridViewCellStyle m_cellStyleRecordingStart;
        public DataGridViewCellStyle m_cellStyleRecordingPauseManual;
        public DataGridViewCellStyle m_cellStyleRecordingPauseVox;
        public DataGridViewCellStyle m_cellStyleRecordingIdle;
        public DataGridViewCellStyle m_cellStylePlayStart;
        public DataGridViewCellStyle m_cellStylePlayPause;
        public DataGridViewCellStyle m_cellStylePlayIdle;
        public DataGridViewCellStyle m_headerCellStyle;
        /// <summary>
        /// Shown modally on a background worker started by the constructor. Message calls its
        /// Dissapear method before every dialog.
        /// </summary>
        public FrmInfo m_frmInfo;
        public bool m_b_popup;
        /// <summary>
        /// Backing field of NotifyErrors. The constructor sets it to true, so errors raised during
        /// construction are shown.
        /// </summary>
        public bool m_b_notifyErrors;
        public Control m_ctlTimeLine;
        /// <summary>
        /// Stays null when the constructor gets no timeline parent. The appearance, marker color
        /// and marker methods call it without checking, so they need a timeline to exist.
        /// </summary>
        public TimeLine m_timeLine;
        /// <summary>
        /// Number of seconds taken off manually added markers. InitializeFlexGUI reads it from the
        /// setting, and SetSubstractTimestampSeconds can change it later.
        /// </summary>
        public int m_markerSubstractTime;
        public MarkerFilterList m_markerFilterList;
        public ArrayList m_channelSliderList;
        /// <summary>
        /// This class never assigns it. AddUserMarker only reads its CountryList, and a null value
        /// makes the marker form open without a country list.
        /// </summary>
        public CentralSettings m_centralSettings;
        /// <summary>
        /// WMI logical disk object for the drive of the data directory, bound in InitializeFlexGUI.
        /// No property of it is read in this class.
        /// </summary>
        public ManagementObject m_disk;
        /// <summary>
        /// Static, so subscribers need no TReX instance. OnSoftwareLicenseInUse on any instance
        /// reaches every subscriber.
        /// </summary>
        public static event EventHandler SoftwareLicenseInUseEvent;

        /// <summary>
        /// Keyed by a marker's DefaultName. AddMarker looks up "mic:on" and "mic:off" markers here
        /// and replaces their Name with the registered one.
        /// </summary>
        public Dictionary<string, MarkerRegistration> m_markerRegistrations = new Dictionary<string, MarkerRegistration>();
        public static readonly object marker_locker = new object();
        /// <summary>
        /// Rebuilt by each UpdateMarkerColors call. Their brushes fill the timeline's brush table,
        /// one per MARKER_TYPE key.
        /// </summary>
        public Pen m_penDefault;
        public Pen m_penTReX;
        public Pen m_penUser;
        public Pen m_penWeb;
        public Pen m_penTCCP;
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Plain file names without a directory, so they resolve against the current directory.
        /// CONFIGFILE_IODEVICELIST is written during Initialize and read back in
        /// InitializeVariables.
        /// </summary>
        public const string CONFIGFILE_CONFIG = "trex_config.xml";
        public const string CONFIGFILE_SESSION_DEFINITION = "trex_session_definition.xml";
        public const string CONFIGFILE_SESSION = "trex_session.xml";
        public const string CONFIGFILE_MARKER_FILTER_RECORDER = "trex_marker_filter_recorder.xml";
        public const string CONFIGFILE_MARKER_FILTER_TRANSCRIPTION = "trex_marker_filter_transcription.xml";
        public const string CONFIGFILE_CENTRALSETTINGS = "trex_centralsettings.xml";
        public const string CONFIGFILE_IODEVICELIST = "trex_iodevicelist.xml";
        /// <summary>
        /// Category strings passed to FlexValueConfig when settings are registered. Settings
        /// registered with a null category carry none of these.
        /// </summary>
        public const string CONFIG_CATEGORY_INTERFACE = "interface";
        public const string CONFIG_CATEGORY_LOGGING = "logging";
        public const string CONFIG_CATEGORY_MARKERS = "markers";
        public const string CONFIG_CATEGORY_BLOCK_MARKERS = "block-markers";
        public const string CONFIG_CATEGORY_RECORDING_GENERAL = "recording-general";
        public const string CONFIG_CATEGORY_RECORDING_AUDIO = "recording-audio";
        public const string CONFIG_CATEGORY_RECORDING_AUDIO_ADVANCED = "recording-audio-advanced";
        public const string CONFIG_CATEGORY_RECORDING_PLUGIN = "recording-plugin";
        public const string CONFIG_CATEGORY_RECORDING_SHORTCUTKEYS = "recording-shortcutkeys";
        public const string CONFIG_CATEGORY_PLAYBACK_AUDIO = "playback-audio";
        public const string CONFIG_CATEGORY_PLAYBACK_SHORTCUTKEYS = "playback-shortcutkeys";
        public const string CONFIG_CATEGORY_PLAYBACK_PEDAL = "playback-pedal";
        public const string CONFIG_CATEGORY_LICENSE = "license";
        public const string CONFIG_CATEGORY_OPTIONS = "options";
        /// <summary>
        /// Element names used in InitializeFlexGUI: the config file nests trex, then flexgui, then
        /// optional tracing and global sections and a second trex element holding the GUI section.
        /// </summary>
        public const string XPATH_TREX = "trex";
        public const string XPATH_FLEXGUI = "flexgui";
        public const string XPATH_TRACING = "tracing";
        public const string XPATH_GLOBAL = "global";
        public const string XPATH_SESSIONLIST = "sessionlist";
        public const string XPATH_SESSION = "session";
        public const string XPATH_NAME = "name";
        public const string XPATH_TIME = "time";
        public const string XPATH_TIME_OFFSET = "timeoffset";
        public const string XPATH_TYPE = "type";
        public const string XPATH_ID = "id";
        public const string XPATH_DESCRIPTION = "description";
        public const string XPATH_INFO = "info";
        public const string XPATH_AUDIOMATRIX = "audiomatrix";
        public const string XPATH_FILENAME = "filename";
        public const string XPATH_RECORDINGHOURS = "recordinghours";
        public const string XPATH_RECORDINGMINUTES = "recordingminutes";
        public const string XPATH_RECORDINGSECONDS = "recordingseconds";
        /// <summary>
        /// Event names. This class raises only the two session export events, both from
        /// ExportSession.
        /// </summary>
        public const string EVENT_RECORDINGSTART = "recordingstart";
        public const string EVENT_RECORDINGPAUSE = "recordingpause";
        public const string EVENT_RECORDINGRESTART = "recordingrestart";
        public const string EVENT_RECORDINGSTOP = "recordingstop";
        public const string EVENT_RECORDINGIDLE = "recordingidle";
        public const string EVENT_SESSIONEXPORTFILECOPY = "sessionexportfilecopy";
        public const string EVENT_SESSIONEXPORTFTP = "sessionexportftp";
        public const string EVENT_SESSIONCHANGED = "sessionchanged";
        public const string EVENT_PLAYFILESTART = "playfilestart";
        public const string EVENT_PLAYFILESTOP = "playfilestop";
        /// <summary>
        /// FlexGUI variable names. Each is registered with a default in InitializeVariables before
        /// the config file is read, and every lookup in this class uses these constants.
        /// </summary>
        public const string VARIABLE_SESSION_PASSWORD = "sessionPassword";
        public const string VARIABLE_BACKCOLOR_FORMS = "backcolorForms";
        public const string VARIABLE_BACKCOLOR_PANELS = "backcolorPanels";
        public const string VARIABLE_BACKCOLOR_CONTROLS = "backcolorControls";
        public const string VARIABLE_FORECOLOR = "foreColor";
        public const string VARIABLE_MARKERWEBCOLOR = "markerWebColor";
        public const string VARIABLE_MARKERTREXCOLOR = "markerTReXColor";
        public const string VARIABLE_MARKERUSERCOLOR = "markerUserColor";
        public const string VARIABLE_MARKERTCCPCOLOR = "markerTCCPColor";
        public const string VARIABLE_MARKERDEFAULTCOLOR = "markerDefaultColor";
        public const string VARIABLE_IMAGE_CONTROLS = "imageControls";
        public const string VARIABLE_IMAGE_MENU = "imageMenu";
        public const string VARIABLE_IMAGE_LABELS = "imageLabels";
        public const string VARIABLE_MARKER_SHOW_TIME = "markerShowTime";
        public const string VARIABLE_MARKER_SHOW_TIMEOFFSET = "markerShowTimeOffset";
        public const string VARIABLE_MARKER_SHOW_INFO = "markerShowInfo";
        public const string VARIABLE_MARKER_SHOW_TYPE = "markerShowType";
        public const string VARIABLE_MARKER_FONTSIZE = "markerFontSize";
        public const string VARIABLE_TIMELINE_VIEWMODE = "timelineViewMode";
        public const string VARIABLE_BLOCK_MARKER_WEB_PAUSE = "blockMarkerWebPause";
        public const string VARIABLE_BLOCK_MARKER_WEB_STOP = "blockMarkerWebStop";
        public const string VARIABLE_BLOCK_MARKER_USER_PAUSE = "blockMarkerUserPause";
        public const string VARIABLE_BLOCK_MARKER_USER_STOP = "blockMarkerUserStop";
        public const string VARIABLE_BLOCK_MARKER_TCCP_PAUSE = "blockMarkerTCCPPause";
        public const string VARIABLE_BLOCK_MARKER_TCCP_STOP = "blockMarkerTCCPStop";
        public const string VARIABLE_BLOCK_MARKER_DEFAULT_PAUSE = "blockMarkerDefaultPause";
        public const string VARIABLE_BLOCK_MARKER_DEFAULT_STOP = "blockMarkerDefaultStop";
        public const string VARIABLE_SPLITTER_ORIENTATION_MAIN = "splitterOrientationMain";
        public const string VARIABLE_SPLITTER_ORIENTATION_AUDIO_SESSION = "splitterOrientationAudioSession";
        public const string VARIABLE_SPLITTER_DISTANCE_MAIN = "splitterDistanceMain";
        public const string VARIABLE_SPLITTER_DISTANCE_AUDIO_SESSION = "splitterDistanceAudioSession";
        public const string VARIABLE_SAMPLEFREQUENCY = "sampleFrequency";
        public const string VARIABLE_BLOCKBUFFERCOUNT = "blockBufferCount";
        public const string VARIABLE_BLOCKBUFFERSIZE = "blockBufferSize";
        public const string VARIABLE_DELETE_SESSION_AFTER_EXPORT = "deleteSessionAfterExport";
        public const string VARIABLE_INPUT_COUNT = "inputCount";
        /// <summary>
        /// Prefix names: InitializeVariables appends the line number, producing input1 to input10
        /// and inputVolume1 to inputVolume10.
        /// </summary>
        public const string VARIABLE_INPUT = "input";
        public const string VARIABLE_INPUT_VOLUME = "inputVolume";
        public const string VARIABLE_INPUT_PRIORITY = "inputPriority";
        public const string VARIABLE_INPUT_BUFFERSIZE = "inputBuffersize";
        public const string VARIABLE_STEREO_OUT_LINE = "stereoOutLine";
        public const string VARIABLE_STEREO_OUT_VOLUME = "stereoOutVolume";
        public const string VARIABLE_STEREO_OUT_PRIORITY = "stereoOutPriority";
        public const string VARIABLE_STEREO_OUT_BUFFERSIZE = "stereoOutBuffersize";
        public const string VARIABLE_STEREO_OUT_CHANNEL = "stereoOutChannel";
        public const string VARIABLE_WSOLA_ALPHA = "wsolaAlpha";
        public const string VARIABLE_WSOLA_ENABLED = "wsolaEnabled";
        /// <summary>
        /// Prefix for the per-channel recording level: volume1 up to volume100, bounded by
        /// MAX_CHANNELS.
        /// </summary>
        public const string VARIABLE_VOLUME = "volume";
        public const string VARIABLE_FILE_FORMAT = "fileFormat";
        public const string VARIABLE_MP3_PRIORITY = "mp3Priority";
        public const string VARIABLE_BITRATE = "bitrate";
        public const string VARIABLE_QUALITY = "quality";
        public const string VARIABLE_RECORDER_SHOWRECORDINGSTATUS = "showRecordingStatus";
        public const string VARIABLE_VOX_LEVEL_THRESHOLD = "voxLevelThreshold";
        public const string VARIABLE_VOX_PAUSE_TIME_THRESHOLD = "voxPauseTimeThreshold";
        public const string VARIABLE_VOX_PAUSE = "b_voxPause";
        public const string VARIABLE_VOX_SPLIT_TIME_THRESHOLD = "voxSplitTimeThreshold";
        public const string VARIABLE_VOX_SPLIT = "b_voxSplit";
        public const string VARIABLE_VOX_PERCHANNEL = "b_voxPerChannel";
        public const string VARIABLE_CHANNEL_FILE = "channelFile";
        public const string VARIABLE_CHANNEL_FILE_TEMPLATE = "channelFileTemplate";
        public const string VARIABLE_DATA_DIRECTORY_TEMPLATE = "dataDirectoryTemplate";
        public const string VARIABLE_MAXIMUM_RECORDING_TIME = "maximumRecordingTime";
        public const string VARIABLE_MARKER_FILE_TEMPLATE = "markerFileTemplate";
        public const string VARIABLE_MARKER_FILE = "markerFile";
        public const string VARIABLE_MARKER_SUBSTRACT_TIME = "markerSubstractTime";
        public const string VARIABLE_EXPORT_TYPE = "exportType";
        public const string VARIABLE_EXPORT_DIRECTORY = "exportDirectory";
        public const string VARIABLE_EXPORT_ROOT_FOLDER = "exportRootFolder";
        public const string VARIABLE_EXPORT_DIRECTORY_TEMPLATE = "exportDirectoryTemplate";
        public const string VARIABLE_ALLOW_EXPORTDESTINATION_SELECTION = "allowExportDestinationSelection";
        public const string VARIABLE_EXPORT_FTP_IP = "ftpIP";
        public const string VARIABLE_EXPORT_FTP_PORT = "ftpPort";
        public const string VARIABLE_EXPORT_DESTINATION_USER = "exportDestinationUser";
        public const string VARIABLE_EXPORT_DESTINATION_PASSWORD = "exportDestinationPassword";
        public const string VARIABLE_EXPORT_SOURCE = "exportSource";
        public const string VARIABLE_EXPORT_ZIP_FILE = "exportZIPFile";
        public const string VARIABLE_EXPORT_ZIP_FILE_TEMPLATE = "exportZIPFileTemplate";
        public const string VARIABLE_WEBBROWSER = "webBrowser";
        public const string VARIABLE_WINDOW_STATE = "windowState";
        public const string VARIABLE_VIEW_AUDIO = "viewAudio";
        public const string VARIABLE_VIEW_MARKER_TREEVIEW = "viewMarkerTreeview";
        public const string VARIABLE_VIEW_MARKER_TIMELINE = "viewMarkerTimeline";
        public const string VARIABLE_HTTP_SERVER_RUN = "httpServerRun";
        public const string VARIABLE_HTTP_SERVER_PORT = "httpServerPort";
        public const string VARIABLE_SESSION_PER_RECORDING = "sessionPerRecording";
        public const string VARIABLE_LOGGING_IO = "loggingIO";
        public const string VARIABLE_LOGGING_APF = "loggingAPF";
        public const string VARIABLE_LOGGING_LEWIS = "loggingLewis";
        public const string VARIABLE_RECORDER_DISABLERECORDINGVOLUME = "disableRecordingVolume";
        public const string VARIABLE_RECORDER_DISABLERECORDINGVOLUMEWHENRECORDING = "disableRecordingVolumeWhenRecording";
        public const string VARIABLE_SHOW_CONFIRMATIONBOX_ON_PAUSE_RECORDING = "showConfirmationboxOnPauseRecording";
        public const string VARIABLE_SHOW_CONFIRMATIONBOX_ON_STOP_RECORDING = "showConfirmationboxOnStopRecording";
        public const string VARIABLE_SHOW_CONFIRMATIONBOX_ON_SPLIT_RECORDING = "showConfirmationboxOnSplitRecording";
        public const string VARIABLE_VOX_HIDE = "b_voxHide";
        public const string VARIABLE_SHOW_SESSIONWIZARD = "showSessionWizard";
        public const string VARIABLE_SHOW_SESSIONWIZARD_ON_STARTUP = "showSessionWizardOnStartup";
        public const string VARIABLE_ROOM_NAME = "roomname";
        public const string VARIABLE_LOCATION_CENTRALSETTINGSFILE = "locationCentralsettingsfile";
        public const string VARIABLE_OVERWRITE_CENTRALSETTINGSFILE = "overwriteCentralsettingsfile";
        public const string VARIABLE_ALERTMESSAGE_CENTRALSETTINGS = "alertmessageCentralsettings";
        public const string VARIABLE_SHOW_MIC_ON = "showMicOn";
        public const string VARIABLE_SHOW_MIC_OFF = "showMicOff";
        public const string VARIABLE_OVERLAP_WHEN_SPLITTING = "overlapWhenSplitting";
        public const string VARIABLE_PLAYBACK_REWIND_ON_RESUME = "playbackRewindOnResume";
        public const string VARIABLE_PLAYBACKFREQUENCY = "playbackFrequency";
        public const string VARIABLE_PLAYBACK_MAXCHANNELS = "playbackMaximumChannels";
        public const string VARIABLE_PLAYBACK_KEY_CTRL_NEEDED = "playbackKeyCtrlNeeded";
        public const string VARIABLE_PLAYBACK_KEY_SHIFT_NEEDED = "playbackKeyShiftNeeded";
        public const string VARIABLE_PLAYBACK_KEY_VOLUME_DOWN = "playbackKeyVolumeDown";
        public const string VARIABLE_PLAYBACK_KEY_VOLUME_UP = "playbackKeyVolumeUp";
        public const string VARIABLE_PLAYBACK_KEY_PLAY_PAUSE = "playbackKeyPlayPause";
        public const string VARIABLE_PLAYBACK_KEY_STOP = "playbackKeyStop";
        public const string VARIABLE_PLAYBACK_KEY_SLOWER = "playbackKeySlower";
        public const string VARIABLE_PLAYBACK_KEY_FASTER = "playbackKeyFaster";
        public const string VARIABLE_PLAYBACK_KEY_REWIND = "playbackKeyRewind";
        public const string VARIABLE_PLAYBACK_KEY_BCK = "playbackKeyBck";
        public const string VARIABLE_PLAYBACK_KEY_FFWD = "playbackKeyFfwd";
        /// <summary>
        /// Prefix for the pedal actions, numbered playbackPedalControl1 to playbackPedalControl10.
        /// </summary>
        public const string VARIABLE_PLAYBACK_PEDAL_CONTROL = "playbackPedalControl";
        public const string VARIABLE_PLAYBACK_PEDAL_VENDOR_ID = "playbackPedalVendorID";
        public const string VARIABLE_PLAYBACK_PEDAL_PRODUCT_ID = "playbackPedalProductID";
        public const string VARIABLE_PLAYBACK_STEREO_OUT_VOLUME = "playbackStereoOutVolume";
        public const string VARIABLE_INTERFACE_PASSWORD = "interfacePassword";
        public const string VARIABLE_TECHNICAL_PASSWORD = "technicalPassword";
        public const string VARIABLE_EXPORT_PASSWORD = "exportPassword";
        public const string VARIABLE_SHOW_SPLIT_BUTTONS = "showSplitButtons";
        public const string VARIABLE_SHOW_EXPORT_BUTTON = "showExportButton";
        public const string VARIABLE_PLAYBACK_OUTPUT_LINE = "playbackOutputLine";
        public const string VARIABLE_LICENSE_FILELOCATION = "licenseFilelocation";
        public const string VARIABLE_USE_CENTRALSETTINGS = "useCentralSettings";
        public const string VARIABLE_USERNAME_CENTRAL_SETTINGS = "usernameCentralSettings";
        public const string VARIABLE_PASSWORD_CENTRAL_SETTINGS = "passwordCentralSettings";
        /// <summary>
        /// Keys of the timeline brush table filled by UpdateMarkerColors. AddUserMarker creates
        /// markers of MARKER_TYPE_USER.
        /// </summary>
        public const string MARKER_TYPE_DEFAULT = "Unknown";
        public const string MARKER_TYPE_WEB = "WebMarker";
        public const string MARKER_TYPE_TREX = "TReX";
        public const string MARKER_TYPE_TCCP = "TCCP";
        public const string MARKER_TYPE_USER = "User";
        /// <summary>
        /// Loop bounds in InitializeVariables: one input-line setting pair per device up to ten,
        /// and one level setting per channel up to one hundred.
        /// </summary>
        public const int MAX_INPUT_DEVICES = 10;
        public const int MAX_CHANNELS = 100;

        /// <summary>
        /// Constructor of the TReX class.
        /// </summary>
        /// <param name="iTReX">A reference to the ITReX interface.</param>
        /// <param name="iFlexPlugin">A reference to the IFlexPlugin interface.</param>
        /// <param name="ctlFlexGUIParent">The parent control that contains the FlexGUI.</param>
        /// <param name="btnStyle">An instance of the button that is stored in the form.</param>
        /// <param name="mnuStyle">An instance of the menustrip that is stored in the form.</param>
        /// <param name="labelStyle">An instance of the label that is stored in the form.</param>
        /// <param name="ctlTimeLine">The parent control that contains the time line.</param>
        public TReX(string productName, Form frmBring2Front, ITReX iTReX, IFlexPlugIn iFlexPlugin, Control ctlFlexGUIParent, Button btnStyle, MenuStrip mnuStyle, Label labelStyle, Control ctlTimeLine)
        {
            // Stores the references, starts the info window, creates the license object,
            // optionally builds the timeline, and allocates the marker filter list, the audio
            // matrix and the cell style objects. No setting is read here, because FlexGUI does not
            // exist until Initialize runs. Any exception is reported through ExceptionError and
            // leaves the object partly built.
            logger.Trace("Instantiating TReX");
            try
            {
                m_iTReX = iTReX;
                m_iFlexPlugin = iFlexPlugin;
                m_ctlFlexGUIParent = ctlFlexGUIParent;
                // Set before anything that can fail, so construction errors show a dialog.
                NotifyErrors = true;
                m_b_closing = false;
                m_btnStyle = btnStyle;
                m_mnuStyle = mnuStyle;
                m_labelStyle = labelStyle;
                m_ctlTimeLine = ctlTimeLine;

                // The info window's ShowDialog blocks, so running it on a worker lets the
                // constructor go on while the window is on screen.
                BackgroundWorker bgwInfo = new BackgroundWorker();
                m_frmInfo = new FrmInfo(frmBring2Front, productName);

                bgwInfo.DoWork += new DoWorkEventHandler( this.bgwInfo_DoWork );
                bgwInfo.RunWorkerAsync();
                
                // create a license model instance 
                TReXLicense.SoftwareLicenseInUseEvent += new System.EventHandler(m_licenseApplication_SoftwareLicenseInUseEvent);
                // The static license event was subscribed on the line above, before this license
                // object exists, so an in-use event raised while it is constructed is already
                // forwarded to OnSoftwareLicenseInUse.
                m_licenseApplication = new TReXLicense(this, m_iFlexPlugin, m_frmInfo);
                

                m_timeLine = null;

                // A timeline is only built when the host gives a parent control. Without one,
                // m_timeLine stays null.
                if (ctlTimeLine != null)
                {
                    m_timeLine = new TimeLine();
                    m_timeLine.Initialize( this );

                    m_timeLine.Dock = DockStyle.Fill;
                    m_timeLine.FontSizeMarker = 12;
                    // The color fields still hold default values at this point; UpdateGUI later
                    // sets the timeline colors from the configuration.
                    m_timeLine.BackColor = m_backcolorControls;
                    m_timeLine.ColorBack = m_backcolorControls;
                    m_timeLine.ColorOffset = Color.LimeGreen;
                    m_timeLine.ColorTicks = Color.White;
                    m_timeLine.ColorZoomBar = Color.Yellow;
                    m_timeLine.ColorZoomText = Color.Black;
                    m_timeLine.ColorSelection = Color.DarkGreen;
                    m_timeLine.ColorMarkerName = Color.White;
                    m_timeLine.TrackBarHeight = 20;
                    ctlTimeLine.Controls.Add(m_timeLine);
                }

                m_markerFilterList = new MarkerFilterList(this);

                // Captured once here; later changes of the current directory do not update it.
                m_workingDir = Directory.GetCurrentDirectory();
                logger.Trace("TReX directory: " + m_workingDir);

                // initialize flexgui
                m_audioMatrix = new FlexPlugInAudioMatrix(m_iFlexPlugin, null);
                // Starts empty here. Callers of AddSlider may pass it as the list that collects
                // the created sliders.
                m_channelSliderList = new ArrayList();

                // Only allocated here. UpdateGUI fills in their colors once the configured colors
                // are known.
                m_cellStyleRecordingIdle = new DataGridViewCellStyle();
                m_cellStyleRecordingStart = new DataGridViewCellStyle();
                m_cellStyleRecordingPauseManual = new DataGridViewCellStyle();
                m_cellStyleRecordingPauseVox = new DataGridViewCellStyle();
                m_cellStylePlayIdle = new DataGridViewCellStyle();
                m_cellStylePlayStart = new DataGridViewCellStyle();
                m_cellStylePlayPause = new DataGridViewCellStyle();
                m_headerCellStyle = new DataGridViewCellStyle();
            }
            catch (Exception exc)
            {
                // Exceptions are reported, not rethrown, so the caller gets an object with
                // whichever fields were set before the failure.
                ExceptionError(exc);
            }
        }

        /*
         * Event called whenever one has to be notified that TReX.NET is in use by another client
         */
        private void m_licenseApplication_SoftwareLicenseInUseEvent(object sender, System.EventArgs e)
        {
            // Handler for the static license event. It re-raises the event as this class's own
            // static SoftwareLicenseInUseEvent.
            this.OnSoftwareLicenseInUse();
        }

        public void OnSoftwareLicenseInUse()
        {
            // Without subscribers the event field is null, and invoking it would throw; the check
            // skips the call in that case.
            if (SoftwareLicenseInUseEvent != null)
            {
                SoftwareLicenseInUseEvent( this, EventArgs.Empty );
            }
       }

        /// <summary>
        /// The ITReX instance.
        /// </summary>
        public ITReX ITReX
        {
            get
            {
                return m_iTReX;
            }
        }

        /// <summary>
        /// The backcolor of the forms.
        /// </summary>
        public Color BackcolorForms
        {
            get
            {
                return m_backcolorForms;
            }
        }

        /// <summary>
        /// The backcolor of the panels.
        /// </summary>
        public Color BackcolorPanels
        {
            get
            {
                return m_backcolorPanels;
            }
        }

        /// <summary>
        /// The backcolor of the controls.
        /// </summary>
        public Color BackcolorControls
        {
            get
            {
                return m_backcolorControls;
            }
        }

        /// <summary>
        /// The foreground color.
        /// </summary>
        public Color Forecolor
        {
            get
            {
                return m_forecolor;
            }
        }

        /// <summary>
        /// If true, error messages toggle a message box. Else nothing.
        /// </summary>
        public bool NotifyErrors
        {
            // When false, ExceptionError and ApplicationError only log and return OK without a
            // dialog. ApplicationErrorYesNo ignores this flag.
            get
            {
                return m_b_notifyErrors;
            }
            set
            {
                m_b_notifyErrors = value;
            }
        }

        /// <summary>
        /// Read-only property providing access to the TReXLicense application instance
        /// </summary>
        public TReXLicense LicenseApplication
        {
            get
            {
                return m_licenseApplication;
            }
        }

        /// <summary>
        /// Disposes used resources.
        /// </summary>
        public void Dispose()
        {
            // Releases only the FlexGUI instance and nulls the field, so a second call does
            // nothing. The timeline, pens and images are not touched here.
            if (m_flexGUI != null)
            {
                m_flexGUI.Dispose();
                m_flexGUI = null;
            }
        }

        /// <summary>
        /// Called when the class has to initialize itself.
        /// </summary>
        /// <param name="ctlFlexGUIParent">A reference to the winforms Control class.</param>
        /// <returns>True if succesful, otherwise false.</returns>
        public bool Initialize(Control ctlFlexGUIParent)
        {
            // Order matters: the device list file is written first because InitializeFlexGUI,
            // through InitializeVariables, reads it back to build the audio line choices. A failed
            // write is only reported, and startup continues with whatever the file holds.
            try
            {
                if (!m_audioMatrix.IODevicesSerializeToFile(CONFIGFILE_IODEVICELIST))
                {
                    ApplicationError("Error while serializing IO devices to file. Can't update the list of available audio devices.", "Error during initialization.");
                }

                // A false result means no usable settings store, and the caller gets false.
                if (!InitializeFlexGUI(CONFIGFILE_CONFIG, ctlFlexGUIParent))
                {
                    ApplicationError("Error while initializing FlexGUI.", "Error during initialization.");
                    // Without FlexGUI there are no settings to go on with.
                    return false;
                }
                return true;
            }
            catch (Exception exc)
            {
                ExceptionError(exc);
            }
            // Reached only after an exception, which has already been reported.
            return false;
        }


        /// <summary>
        /// Creates a message to the user.
        /// </summary>
        /// <param name="caption">The caption of the window.</param>
        /// <param name="message">The message to the user.</param>
        /// <param name="info">Additional information.</param>
        /// <param name="messageType">The message type.</param>
        /// <param name="buttonType">The button type.</param>
        /// <param name="preset">A presetted input value.</param>
        /// <param name="input">When messagetype is INPUT or PASSWORD, this value will contain the input.</param>
        /// <param name="width">Message box width.</param>
        /// <param name="height">Message box height.</param>
        /// <param name="uppercaseInput">Enforces input to be uppercase (alphanumeric only) when true.</param>
        /// <param name="allowedChars">A list of allowed characters. If null, all characters are allowed.</param>
        /// <returns></returns>
        public DialogResult Message(string caption, string message, string info, MESSAGE_TYPE messageType, BUTTON_TYPE buttonType, string preset, out string input, int width, int height, bool uppercaseInput, List<char> allowedChars)
        {
            // Input stays null when the dialog throws. The catch then returns Cancel, so a failure
            // is never taken for a confirmation.
            input = null;
            try
            {
                // The info window is told to Dissapear before every dialog.
                this.m_frmInfo.Dissapear();
                logger.Info("Displaying message; caption:" + caption + "; message: " + message + "; info: " + info +
                    "; messagetype: " + messageType.ToString() + "; buttontype: " + buttonType.ToString());
                // Width and height pass straight to FrmMessage; the error helpers pass 0 for both.
                FrmMessage frmMessage = new FrmMessage(message, info, caption, width, height);
                // Colors the dialog with the color fields stored by the last SetGUIColors(control,
                // ...) call.
                SetGUIColors(frmMessage);
                frmMessage.SetInterface(messageType, buttonType, preset, uppercaseInput, allowedChars);
                frmMessage.TopMost = true;
                // Modal: the method returns only after the user closes the form, and then reads
                // the input and the result from it.
                frmMessage.ShowDialog();
                input = frmMessage.Input;
                return frmMessage.DialogResult;
            }
            catch
            {
            }
            return DialogResult.Cancel;
        }

        /// <summary>
        /// Creates a message to the user.
        /// </summary>
        /// <param name="caption">The caption of the window.</param>
        /// <param name="message">The message to the user.</param>
        /// <param name="messageType">The message type.</param>
        /// <param name="buttonType">The button type.</param>
        /// <param name="preset">A presetted input value.</param>
        /// <param name="width">Message box width.</param>
        /// <param name="height">Message box height.</param>
        /// <param name="uppercaseInput">Enforces input to be uppercase (alphanumeric only) when true.</param>
        /// <returns></returns>
        public DialogResult Message(string caption, string message, string info, MESSAGE_TYPE messageType, BUTTON_TYPE buttonType, string preset, int width, int height, bool uppercaseInput)
        {
            // Drops the typed input and allows all characters.
            string input;
            return Message(caption, message, info, messageType, buttonType, preset, out input, width, height, uppercaseInput, null);
        }

        public DialogResult Notify(string notification, string info, int width, int height)
        {
            // Informational dialog with a single close button and no input.
            return Message("Message", notification, info, MESSAGE_TYPE.MESSAGE, BUTTON_TYPE.CLOSE, null, width, height, false);
        }

        /// <summary>
        /// Use this method to report exceptions to the user (a message box pops up).
        /// </summary>
        /// <param name="exc">The exception.</param>
        /// <returns></returns>
        public DialogResult ExceptionError(System.Exception exc)
        {
            // Always logs the exception with its stack. The dialog shows exc.ToString() as the
            // extra information, so stack traces reach the user.
            logger.ErrorException("TReX exception occured: " + exc.Message, exc);
            if (!NotifyErrors)
            {
                return DialogResult.OK;
            }
            return Message("Exception error", "An unexpected exception error occured during this operation.", exc.ToString(), MESSAGE_TYPE.ERROR, BUTTON_TYPE.CLOSE, null, 0, 0, false);
        }

        /// <summary>
        /// Use this method to report errors to the user (a message box pops up).
        /// </summary>
        /// <param name="error">Short description.</param>
        /// <param name="info">Additional information.</param>
        /// <returns></returns>
        public DialogResult ApplicationError(string error, string info)
        {
            // Same pattern as ExceptionError: always logged, and shown only while NotifyErrors is
            // true.
            logger.Error("TReX application error occured: " + error + " - " + info);
            if (!NotifyErrors)
            {
                return DialogResult.OK;
            }
            return Message("Application error", error, info, MESSAGE_TYPE.ERROR, BUTTON_TYPE.CLOSE, null, 0, 0, false);
        }

        public DialogResult ApplicationErrorYesNo(string error, string info)
        {
            // Always shows the dialog whatever NotifyErrors holds, so the caller gets the user's
            // Yes or No, or Cancel if the dialog fails.
            logger.Error("TReX application error occured: " + error + " - " + info);
            return Message("Application error", error, info, MESSAGE_TYPE.ERROR, BUTTON_TYPE.YES_NO, null, 0, 0, false);
        }

        /// <summary>
        /// Message box with yes/no answer selection.
        /// </summary>
        /// <param name="question"></param>
        /// <param name="info"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public DialogResult AskYesNo(string question, string info, int width, int height)
        {
            return Message("Question", question, info, MESSAGE_TYPE.MESSAGE, BUTTON_TYPE.YES_NO, null, width, height, false);
        }

        /// <summary>
        /// Message box with yes/no/cancel answer selection.
        /// </summary>
        /// <param name="question"></param>
        /// <param name="info"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public DialogResult AskYesNoCancel(string question, string info, int width, int height)
        {
            return Message("Question", question, info, MESSAGE_TYPE.MESSAGE, BUTTON_TYPE.YES_NO_CANCEL, null, width, height, false);
        }

        /// <summary>
        /// Returns the result of an OK, Cancel question.
        /// </summary>
        /// <param name="question"></param>
        /// <param name="info"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public DialogResult AskOKCancel(string question, string info, int width, int height)
        {
            return Message("Question", question, info, MESSAGE_TYPE.MESSAGE, BUTTON_TYPE.OK_CANCEL, null, width, height, false);
        }

        public DialogResult Ask4Input(string title, string prompt, string info, bool b_isPassword, string preset, out string input, int width, int height, bool uppercaseInput, List<char> allowedChars)
        {
            // b_isPassword picks the PASSWORD message type instead of INPUT; both use OK and
            // Cancel buttons and return the typed text through input.
            return Message(title, prompt, info, b_isPassword == true ? MESSAGE_TYPE.PASSWORD : MESSAGE_TYPE.INPUT, BUTTON_TYPE.OK_CANCEL, preset, out input, width, height, uppercaseInput, allowedChars);
        }

        public bool Prompt4Password(string passwordName, int width, int height)
        {
            // Returns true without prompting when the named setting is null or empty, so an unset
            // password leaves the feature open. With a password set, true requires OK and an
            // exact, case-sensitive match.
            logger.Trace("Password needed");
            string flexGUIPassword = m_flexGUI.GetVariableStringValue(passwordName);

            if (flexGUIPassword != null && flexGUIPassword != "")
            {
                logger.Trace("User was asked to provide the pasword");
                string input;
                // Cancel, or a failed dialog, returns false without an error message.
                if (DialogResult.OK != Ask4Input("Give input", "Please enter the password !", "This functionality is protected by a password. Please enter the correct password.", true, null, out input, width, height, false, null))
                {
                    return false;
                }
                if (input != flexGUIPassword)
                {
                    logger.Info("User failed to enter correct password");
                    // The wrong-password message respects NotifyErrors, but the result is false
                    // either way.
                    ApplicationError("Wrong password entered", "With this password, you have no permission to the selected functionality !");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Thread worker procedure to the info window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgwInfo_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread started by the constructor. ShowDialog blocks this thread
            // until the info window closes; errors go to ExceptionError.
            try
            {
                if ( !m_frmInfo.TopMost )
                {
                    m_frmInfo.TopMost = true;
                }
                m_frmInfo.ShowDialog();
            }
            catch (System.Exception exc)
            {
                ExceptionError(exc);
            }
        }        

        /// <summary>
        /// Initializes FlexGUI by reading the configuration file and setting the variables in the GUI.
        /// </summary>
        /// <param name="parent">The parent winforms Control.</param>
        /// <returns></returns>
        private bool InitializeFlexGUI(string configFile, Control parent)
        {
            try
            {
                // Builds FlexGUI from the nested trex and flexgui elements of the config file,
                // registers the default variables, applies the global and GUI sections, then
                // registers the plugin, binds the data drive's WMI object and redirects the log
                // file. Returns false when the file or the trex element is missing or on any
                // exception.
                logger.Trace("Initializing flexGUI with config file " + configFile);
                m_flexGUI = null;
                m_flexPlugInTReX = null;

                // Open the configuration file.
                if (!File.Exists(configFile))
                {
                    // A missing file is both logged and shown to the user, and then stops
                    // initialization.
                    logger.Warn("FlexGUI configfile " + configFile + " isn't found! Can't continue!");
                    ApplicationError("Error during initialization", "The configuration file '" + configFile + "' isn't found. Can't continue without !");
                    return false;
                }
                XPathDocument xDoc = new XPathDocument(configFile);
                XPathNavigator Nav = xDoc.CreateNavigator();

                // Find the trex xml.
                XPathNodeIterator NodeIter = Nav.Select(XPATH_TREX);

                if (NodeIter.MoveNext())
                {
                    XPathNodeIterator flexGUIIter = NodeIter.Current.Select(XPATH_FLEXGUI);

                    if (flexGUIIter.MoveNext())
                    {
                        // The tracing section is optional; when it is absent, FlexGUI is built
                        // without tracing settings.
                        XPathNodeIterator tracingIter = flexGUIIter.Current.Select(XPATH_TRACING);

                        if (tracingIter.MoveNext())
                        {
                            m_flexGUI = new global::FlexGUI.FlexGUI(flexGUIIter, tracingIter);
                        }
                        else
                        {
                            m_flexGUI = new global::FlexGUI.FlexGUI(flexGUIIter, null);
                        }

                        if (m_flexGUI == null)
                        {
                            ApplicationError("Error during initialization", "Fatal error while creating a flexGUI instance. Impossible to continue the initialization of the recorder ... !");
                            return false;
                        }
                        // Variables are registered with their defaults before the global and GUI
                        // sections are read.
                        InitializeVariables();

                        // read the config file in the flexGUI
                        XPathNodeIterator globalIter = flexGUIIter.Current.Select(XPATH_GLOBAL);
                        if (globalIter.MoveNext())
                        {
                            // Values from the global section override the defaults registered by
                            // InitializeVariables.
                            m_flexGUI.ReadGlobalSection(globalIter);
                        }
                        XPathNodeIterator trexIter = flexGUIIter.Current.Select(XPATH_TREX);
                        if (trexIter.MoveNext())
                        {
                            // The GUI section is built into m_ctlFlexGUIParent, the control given
                            // to the constructor.
                            m_flexGUI.ReadGuiSection(trexIter, m_ctlFlexGUIParent);
                        }

                        // Read once the config sections are applied, so it holds the configured value.
                        m_markerSubstractTime = m_flexGUI.GetVariableIntValue(VARIABLE_MARKER_SUBSTRACT_TIME);

                        // register the plugin for the flexgui events within the TReX class.
                        m_flexPlugInTReX = new FlexPlugInTReX(m_iFlexPlugin, null, this, m_flexGUI);
                        // The plugin can only be created once FlexGUI exists, because it takes
                        // m_flexGUI as an argument.
                        m_flexGUI.PlugInRegister(m_flexPlugInTReX, XPATH_TREX, null, true);

                        // Get volume information
                        string dataDirectory = m_flexGUI.GetVariableStringValue(VARIABLE_DATA_DIRECTORY_TEMPLATE);
                        // Reduces the configured data directory to the WMI device id of its drive:
                        // a directory on drive D gives root D:\, the slashes are stripped to D:,
                        // and the path becomes win32_logicaldisk.deviceid="D:".
                        dataDirectory = Directory.GetDirectoryRoot(dataDirectory);
                        dataDirectory = dataDirectory.Replace(@"\", "");
                        dataDirectory = dataDirectory.Replace(@"/", "");
                        dataDirectory = @"win32_logicaldisk.deviceid=""" + dataDirectory + @"""";
                        m_disk = new ManagementObject(dataDirectory);

                        // Runs last, so the log file follows the configured data directory and not
                        // the default one.
                        InitializeLogger();

                    }
                }
                else
                {
                    ApplicationError("Error during initialization", "Invalid configuration file 'trex_config.xml'. Impossible to continue the initialization of the recorder ... !");
                    return false;
                }
            }
            catch (Exception exc)
            {
                ExceptionError(exc);
                return false;
            }
            // A trex node without a flexgui child leaves FlexGUI uncreated.
            return m_flexGUI != null;
        }

        /// <summary>
        /// Initializes the logger file
        /// </summary>
        private void InitializeLogger()
        {
            // Points the NLog file target named custom at a daily file under the data directory:
            // the data directory, then Log, then trex_log_ with year, month and day joined by
            // hyphens, where month and day have no leading zero.
            string dataDirectory = m_flexGUI.GetVariableStringValue(VARIABLE_DATA_DIRECTORY_TEMPLATE);

            string logFileName = dataDirectory 
                + @"\\Log\\trex_log_"
                + DateTime.Now.Year + "-" 
                + DateTime.Now.Month + "-" 
                + DateTime.Now.Day 
                + ".txt";
            // When the configuration has no target of that name, or it is not a FileTarget, the
            // log file name stays as configured.
            FileTarget tLogFileTarget = NLog.LogManager.Configuration.FindTargetByName("custom") as FileTarget;
            if (tLogFileTarget != null)
            {
                tLogFileTarget.FileName = logFileName;
            }
            logger.Trace("T-ReX version " + Application.ProductVersion);
        }

        /// <summary>
        /// Initializes the flexGUI variables.
        /// </summary>
        /// <returns></returns>
        private bool InitializeVariables()
        {
            try
            {
                // Get device list
                string[] priorityChoices = 
				{
					"-2",
					"-1",
					"0"
					,"1"
					,"2"
				};
                // Reads the file written at the start of Initialize; its line lists become the
                // choices of the input and output line settings below.
                m_deviceList = m_audioMatrix.IODevicesDeSerializeFromFile(CONFIGFILE_IODEVICELIST);

                // General

                string workingDirectory = System.IO.Directory.GetCurrentDirectory().Replace("\\", "\\\\");
                logger.Trace("Add FlexGUI variables");

                // Interface
                m_flexGUI.AddVariable(VARIABLE_INTERFACE_PASSWORD, "", new FlexValueConfig("", "Password for interface configuration", "TReX will prompt for this password when the user tries to access the interface configuration.", CONFIG_CATEGORY_INTERFACE, "textbox", null));
                // Colors are stored as eight-digit hexadecimal ARGB strings. UpdateGUI and
                // UpdateMarkerColors parse them with Int32.Parse and NumberStyles.HexNumber, and
                // Color.FromArgb takes the first two digits as alpha.
                m_flexGUI.AddVariable(VARIABLE_BACKCOLOR_FORMS, "FF000000", new FlexValueConfig("FF000000", "Back color of the forms", "The backcolor of the forms.", CONFIG_CATEGORY_INTERFACE, "dlgcolor", null));
                m_flexGUI.AddVariable(VARIABLE_BACKCOLOR_PANELS, "FF202020", new FlexValueConfig("FF202020", "Back color of the panels", "The backcolor of the panels.", CONFIG_CATEGORY_INTERFACE, "dlgcolor", null));
                m_flexGUI.AddVariable(VARIABLE_BACKCOLOR_CONTROLS, "FF000000", new FlexValueConfig("FF000000", "Back color of the controls", "The backcolor of the controls.", CONFIG_CATEGORY_INTERFACE, "dlgcolor", null));
                m_flexGUI.AddVariable(VARIABLE_FORECOLOR, "FFC0C0C0", new FlexValueConfig("FFC0C0C0", "Text color", "The color of text.", CONFIG_CATEGORY_INTERFACE, "dlgcolor", null));
                m_flexGUI.AddVariable(VARIABLE_MARKERWEBCOLOR, "FF0000FF", new FlexValueConfig("FF0000FF", "Web marker color", "The color of web markers.", CONFIG_CATEGORY_INTERFACE, "dlgcolor", null));
                m_flexGUI.AddVariable(VARIABLE_MARKERTREXCOLOR, "FFFF0000", new FlexValueConfig("FFFF0000", "T-ReX marker color", "The color of TReX markers.", CONFIG_CATEGORY_INTERFACE, "dlgcolor", null));
                m_flexGUI.AddVariable(VARIABLE_MARKERUSERCOLOR, "FF008000", new FlexValueConfig("FF008000", "User marker color", "The color of user markers.", CONFIG_CATEGORY_INTERFACE, "dlgcolor", null));
                m_flexGUI.AddVariable(VARIABLE_MARKERTCCPCOLOR, "FFFFFF00", new FlexValueConfig("FFFFFF00", "TCCP marker color", "The color of TCCP markers.", CONFIG_CATEGORY_INTERFACE, "dlgcolor", null));
                m_flexGUI.AddVariable(VARIABLE_MARKERDEFAULTCOLOR, "FFC0C0C0", new FlexValueConfig("FFC0C0C0", "Default marker color", "The color of markers of unknown type.", CONFIG_CATEGORY_INTERFACE, "dlgcolor", null));
                m_flexGUI.AddVariable(VARIABLE_IMAGE_CONTROLS, null, new FlexValueConfig(null, "Button image", "The image on the buttons.", CONFIG_CATEGORY_INTERFACE, "dlgfileopen", null));
                m_flexGUI.AddVariable(VARIABLE_IMAGE_MENU, null, new FlexValueConfig(null, "Menu image", "The image on the menus.", CONFIG_CATEGORY_INTERFACE, "dlgfileopen", null));
                m_flexGUI.AddVariable(VARIABLE_IMAGE_LABELS, null, new FlexValueConfig(null, "Label image", "The image above the labels.", CONFIG_CATEGORY_INTERFACE, "dlgfileopen", null));
                // Registered without category or editor, unlike the checkbox and combobox
                // settings. SwapSplitter accepts vertical or a percentage string of the kind these
                // defaults hold.
                m_flexGUI.AddVariable(VARIABLE_SPLITTER_ORIENTATION_MAIN, "horizontal", new FlexValueConfig("horizontal", "Main splitter orientation", "Vertical or horizontal", null, null, null));
                m_flexGUI.AddVariable(VARIABLE_SPLITTER_ORIENTATION_AUDIO_SESSION, "vertical", new FlexValueConfig("vertical", "Audio/session splitter orientation", "Vertical or horizontal", null, null, null));
                m_flexGUI.AddVariable(VARIABLE_SPLITTER_DISTANCE_MAIN, "50", new FlexValueConfig("50", "Main splitter distance", "Main splitter distance. In percent.", null, null, null));
                m_flexGUI.AddVariable(VARIABLE_SPLITTER_DISTANCE_AUDIO_SESSION, "50", new FlexValueConfig("50", "Audio/session splitter distance", "Audio/session splitter distance. In percent.", null, null, null));

                m_flexGUI.AddVariable(VARIABLE_MARKER_SHOW_TIME, "true", new FlexValueConfig("true", "Show marker time", "If enabled, the marker's time is shown.", CONFIG_CATEGORY_MARKERS, "checkbox", null));
				m_flexGUI.AddVariable(VARIABLE_MARKER_SHOW_TIMEOFFSET, "false", new FlexValueConfig("false", "Show marker time offset", "If enabled, the marker's time offset is shown.", CONFIG_CATEGORY_MARKERS, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_MARKER_SHOW_INFO, "false", new FlexValueConfig("false", "Show marker info", "If enabled, the marker's info is shown.", CONFIG_CATEGORY_MARKERS, "checkbox", null));
				m_flexGUI.AddVariable(VARIABLE_MARKER_SHOW_TYPE, "true", new FlexValueConfig("true", "Show marker type", "If enabled, the marker's type is shown.", CONFIG_CATEGORY_MARKERS, "checkbox", null));
				string[] fontsizes = 
				{
					"8",
                    "9",
                    "10",
                    "12",
					"14",
					"16",
					"18"
					,"20"
					,"24"
					,"28"
					,"32"
				};
				// Offered sizes run from 8 to 32; UpdateTimelineAppearance reads the chosen value
				// as an integer font size.
				m_flexGUI.AddVariable(VARIABLE_MARKER_FONTSIZE, "12", new FlexValueConfig("10", "Marker font size", "The font size of the markers in the timeline.", CONFIG_CATEGORY_MARKERS, "combobox", new ConfigData(fontsizes)));
                string[] viewmodes = 
				{
					"HORIZONTAL",
					"VERTICAL_LAST_ON_TOP",
					"VERTICAL_LAST_ON_BOTTOM",
				};
                // The choices are spelled as names of tuclib's VIEW_MODE enum, because
                // UpdateTimelineAppearance turns the string into that enum through ParseEnum and
                // falls back to HORIZONTAL for anything else.
                m_flexGUI.AddVariable(VARIABLE_TIMELINE_VIEWMODE, "VERTICAL_LAST_ON_TOP", new FlexValueConfig("VERTICAL_LAST_ON_TOP", "Timeline view mode", "Select how markers should be displayed in the timeline.", CONFIG_CATEGORY_MARKERS, "combobox", new ConfigData(viewmodes)));

                // Eight flags, a pause and a stop setting for each marker type, all off by
                // default.
                m_flexGUI.AddVariable(VARIABLE_BLOCK_MARKER_WEB_PAUSE, "false", new FlexValueConfig("false", "Block Web markers when paused", "Block incoming Web markers when the recording is paused.", CONFIG_CATEGORY_BLOCK_MARKERS, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_BLOCK_MARKER_WEB_STOP, "false", new FlexValueConfig("false", "Block Web markers when stopped", "Block incoming Web markers when the recording is stopped.", CONFIG_CATEGORY_BLOCK_MARKERS, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_BLOCK_MARKER_USER_PAUSE, "false", new FlexValueConfig("false", "Block User markers when paused", "Block incoming User markers when the recording is paused.", CONFIG_CATEGORY_BLOCK_MARKERS, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_BLOCK_MARKER_USER_STOP, "false", new FlexValueConfig("false", "Block User markers when stopped", "Block incoming User markers when the recording is stopped.", CONFIG_CATEGORY_BLOCK_MARKERS, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_BLOCK_MARKER_TCCP_PAUSE, "false", new FlexValueConfig("false", "Block TCCP markers when paused", "Block incoming TCCP markers when the recording is paused.", CONFIG_CATEGORY_BLOCK_MARKERS, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_BLOCK_MARKER_TCCP_STOP, "false", new FlexValueConfig("false", "Block TCCP markers when stopped", "Block incoming TCCP markers when the recording is stopped.", CONFIG_CATEGORY_BLOCK_MARKERS, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_BLOCK_MARKER_DEFAULT_PAUSE, "false", new FlexValueConfig("false", "Block Default markers when paused", "Block incoming Default markers when the recording is paused.", CONFIG_CATEGORY_BLOCK_MARKERS, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_BLOCK_MARKER_DEFAULT_STOP, "false", new FlexValueConfig("false", "Block Default markers when stopped", "Block incoming Default markers when the recording is stopped.", CONFIG_CATEGORY_BLOCK_MARKERS, "checkbox", null));

                // Recording
				
                m_flexGUI.AddVariable(VARIABLE_TECHNICAL_PASSWORD, "", new FlexValueConfig("", "Password for technical configuration", "TReX will prompt for this password when the user tries to access the technical configuration (audio, recording, plugins and session definition).", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));
                m_flexGUI.AddVariable(VARIABLE_EXPORT_PASSWORD, "", new FlexValueConfig("", "Password for manual export", "TReX will prompt for this password when the user tries to manually export a session.", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));
                m_flexGUI.AddVariable(VARIABLE_RECORDER_SHOWRECORDINGSTATUS, "false", new FlexValueConfig("false", "Show recording status panel", "If enabled, the recording status is shown in a separated topmost (stays on top) panel.", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));

                m_flexGUI.AddVariable(VARIABLE_RECORDER_DISABLERECORDINGVOLUME, "false", new FlexValueConfig("false", "Disable recording volume controls", "If enabled, the recording volume control will become disabled", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));                
                m_flexGUI.AddVariable(VARIABLE_RECORDER_DISABLERECORDINGVOLUMEWHENRECORDING, "false", new FlexValueConfig("false", "Disable recording volume controls when recording", "If enabled, the recording volume controls will become disabled when you record.", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));  
                m_flexGUI.AddVariable(VARIABLE_SHOW_CONFIRMATIONBOX_ON_PAUSE_RECORDING, "false", new FlexValueConfig("false", "Ask confirmation on pause recording", "If enabled, the user will be asked for confirmation when pausing the recording", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_SHOW_CONFIRMATIONBOX_ON_STOP_RECORDING, "false", new FlexValueConfig("false", "Ask confirmation on stop recording", "If enabled, the user will be asked for confirmation when stopping the recording", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_SHOW_CONFIRMATIONBOX_ON_SPLIT_RECORDING, "false", new FlexValueConfig("false", "Ask confirmation on split recording", "If enabled, the user will be asked for confirmation when splitting the recording", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));
				
				// Directories and files
                string dataDirectory = workingDirectory + @"\\data";
                // The working directory had each backslash doubled above, and the verbatim suffix
                // adds two more backslashes before data, so every separator in this default
                // appears doubled.
                m_flexGUI.AddVariable(VARIABLE_DATA_DIRECTORY_TEMPLATE, dataDirectory, new FlexValueConfig(dataDirectory, "Data directory template", "The name of the data directory can be formatted with this template.", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));
                
                // Marker, channel and ZIP names are stored as templates with %[...] placeholders
                // relative to the data directory; this class does not expand them.
                string markerFileDefault = @"\\%[date]\\%[date]_%[starttimehours]h%[starttimeminutes]m%[starttimeseconds]s.txs";
				m_flexGUI.AddVariable(VARIABLE_MARKER_FILE_TEMPLATE, markerFileDefault, new FlexValueConfig(markerFileDefault, "Marker filename template", "The name of the marker file can be formatted with this template. Relative to the data directory !", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));

                string channelFileDefault = @"\\%[date]\\%[date]_%[starttimehours]h%[starttimeminutes]m%[starttimeseconds]s_%[channel]";
                m_flexGUI.AddVariable(VARIABLE_CHANNEL_FILE_TEMPLATE, channelFileDefault, new FlexValueConfig(channelFileDefault, "Channel filename template", "The name of the channel data files can be formatted with this template. Don't specify an extention, as it is appended to the file automatically! The directory of the file needs to be relative to the data directory !", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));

                string zipFileDefault = @"\\%[date]\\%[date]_%[starttimehours]h%[starttimeminutes]m%[starttimeseconds]s.zip";
                m_flexGUI.AddVariable(VARIABLE_EXPORT_ZIP_FILE_TEMPLATE, zipFileDefault, new FlexValueConfig(zipFileDefault, "ZIP filename template (only for exporting)", "The name of the recording ZIP file can be formatted with this template. Relative to the data directory. Only created when exporting ZIP files.", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));

                m_flexGUI.AddVariable(VARIABLE_SHOW_SESSIONWIZARD, "false", new FlexValueConfig("false", "Show session wizard", "When enabled, a wizard will be shown when you create a new session", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_SHOW_SESSIONWIZARD_ON_STARTUP, "false", new FlexValueConfig("false", "Show session wizard on startup", "When enabled, a wizard will be shown when the TReX Recorder application is started", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_SESSION_PER_RECORDING, "true", new FlexValueConfig("true", "Create a new session for each recording", "When enabled, a new session will be created for each and every recording. When disabled, new recordings will be added to the current session.", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));
				
                // Data settings
                string[] markerSubstractTime = 
				{
					"0",
					"1",
					"2"
					,"3"
					,"4"
					,"5"
					,"7"
					,"10",
                    "15",
                    "20",
                    "30",
                    "60"
				};
                // Whole seconds from 0 to 60. InitializeFlexGUI reads the configured value into
                // m_markerSubstractTime.
                m_flexGUI.AddVariable(VARIABLE_MARKER_SUBSTRACT_TIME, "0", new FlexValueConfig("0", "Marker substract time (seconds)", "When a marker is added manually, this number of seconds will be substracted from it's timestamp. Use this setting to put the marker back into time.", CONFIG_CATEGORY_RECORDING_GENERAL, "combobox", new ConfigData(markerSubstractTime)));

                string[] maxRecordingTimes = 
			    {
				    "0",
				    "1",
				    "5"
				    ,"10"
				    ,"20"
				    ,"30"
				    ,"60"
				    ,"120"
				    ,"180"
				    ,"240"
				    ,"300"
				    ,"420"
				    ,"600"
				    ,"1440"
			    };
                // Minutes; 0 means recordings are never stopped automatically.
                m_flexGUI.AddVariable(VARIABLE_MAXIMUM_RECORDING_TIME, "0", new FlexValueConfig("0", "Maximum recording time (minutes)", "When set to a value different from 0, all recordings will be stopped automatically when the recording time equals this amount of minutes. Set to 0 if recording musn't be stopped automatically. In minutes", CONFIG_CATEGORY_RECORDING_GENERAL, "combobox", new ConfigData(maxRecordingTimes)));

				// VOX
                m_flexGUI.AddVariable(VARIABLE_VOX_LEVEL_THRESHOLD, "0", new FlexValueConfig("0", "VOX level threshold (%)", "TReX notifies whenever the signal level on channel 1 is less than this threshold for the period of 'voxPauseTimeThreshold'. Set this value to 0 to disable the VOX.", null, null, null));
                // Registered without category or editor, like the level threshold above, so these
                // VOX thresholds only come from the config file.
                m_flexGUI.AddVariable(VARIABLE_VOX_PAUSE_TIME_THRESHOLD, "1", new FlexValueConfig("1", "VOX pause time threshold (seconds)", "VOX pause time threshold (seconds).", null, null, null));
                m_flexGUI.AddVariable(VARIABLE_VOX_SPLIT_TIME_THRESHOLD, "10", new FlexValueConfig("1", "VOX split time threshold (minutes)", "VOX split time threshold (minutes).", null, null, null));
				m_flexGUI.AddVariable(VARIABLE_VOX_PAUSE, "false", new FlexValueConfig("false", "Let VOX pause recordings", "When enabled, the VOX on channel 1 will pause recording when it detects no signal and will restart recording when it detects signal.", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_VOX_SPLIT, "false", new FlexValueConfig("false", "Let VOX split recordings", "When enabled, the VOX on channel 1 will split recording when it detects no signal.", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_VOX_HIDE, "false", new FlexValueConfig("false", "Hide VOX panel when not enabled", "When VOX is not allowed to pause and/or split recordings, the VOX panel will be hidden.", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_VOX_PERCHANNEL, "false", new FlexValueConfig("false", "VOX pause per channel", "When enabled, each channel's VOX will pause/restart recording on that channel.", null, null, null));

                // Export
                string[] exportChoice = 
			    {
				    "File copy",
				    "FTP upload"
			    };
                // The exact strings File copy and FTP upload are the only offered choices.
                m_flexGUI.AddVariable(VARIABLE_EXPORT_TYPE, "File copy", new FlexValueConfig("File copy", "Preferred export method", "Method that will be used to export data files.", CONFIG_CATEGORY_RECORDING_GENERAL, "combobox", new ConfigData(exportChoice)));
                m_flexGUI.AddVariable(VARIABLE_EXPORT_ROOT_FOLDER, "", new FlexValueConfig("", "Export root folder", "Root folder for exporting the data files", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));
                m_flexGUI.AddVariable(VARIABLE_EXPORT_DIRECTORY_TEMPLATE, "", new FlexValueConfig("", "Export directory template", "Directory template where the data files will be copied to.", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));
                m_flexGUI.AddVariable(VARIABLE_EXPORT_FTP_IP, "127.0.0.1", new FlexValueConfig("127.0.0.1", "Export FTP server IP", "IP address of the FTP where the data files will be uploaded to.", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));
                m_flexGUI.AddVariable(VARIABLE_EXPORT_FTP_PORT, "21", new FlexValueConfig("21", "Export FTP server port", "Port of the FTP where the data files will be uploaded to.", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));
                // The export user and password default to the string trex, taken from the
                // XPATH_TREX constant.
                m_flexGUI.AddVariable(VARIABLE_EXPORT_DESTINATION_USER, XPATH_TREX, new FlexValueConfig(XPATH_TREX, "Export user", "User for connecting to the export location", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));
                m_flexGUI.AddVariable(VARIABLE_EXPORT_DESTINATION_PASSWORD, XPATH_TREX, new FlexValueConfig(XPATH_TREX, "Export password", "Password for connecting to the export location.", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));

                string[] exportSourceChoice = 
			    {
				    "Recording files",
				    "Recording ZIP archive"
			    };
                m_flexGUI.AddVariable(VARIABLE_EXPORT_SOURCE, "Recording files", new FlexValueConfig("Recording files", "Export source", "Specify what source files should be exported. The first option will export all recording files separately. The second option will create a ZIP archive and export it.", CONFIG_CATEGORY_RECORDING_GENERAL, "combobox", new ConfigData(exportSourceChoice)));

                m_flexGUI.AddVariable(VARIABLE_ALLOW_EXPORTDESTINATION_SELECTION, "true", new FlexValueConfig("true", "Allow export destination selection", "When enabled, the user can change the default export destination (directory or FTP server) right before starting the export.", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));

                // HTTP
                m_flexGUI.AddVariable(VARIABLE_HTTP_SERVER_RUN, "false", new FlexValueConfig("false", "Run as HTTP server", "When enabled, one can access TReX by a http client.", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_HTTP_SERVER_PORT, "80", new FlexValueConfig("80", "HTTP server port", "Port of the HTTP server.", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));
				m_flexGUI.AddVariable(VARIABLE_WEBBROWSER, "iexplore.exe", new FlexValueConfig("iexplore.exe", "Web browser", "Web browser to access TReX through it's web interface.", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));

                // Audio Recording
                string[] samplefrequencyChoices = 
			    {
				    "11025",
				    "12000",
				    "16000"
				    ,"22050"
				    ,"24000"
				    ,"32000"
				    ,"44100"
				    ,"48000"
			    };
                string[] fileformatChoices = 
			    {
				    "mp3",
				    "wav",
			    };
                string[] blockBufferCounts = 
			    {
				    "4",
				    "8",
				    "16"
				    ,"32"
				    ,"64"
			    };
                string[] blockBufferSizes = 
			    {
				    "64",
				    "128",
				    "256"
				    ,"512"
				    ,"1024"
				    ,"2048"
			    };
                string[] numberOfInputs = 
			    {
				    "1",
				    "2",
				    "3"
				    ,"4"
				    ,"5"
				    ,"6"
				    ,"7"
				    ,"8"
				    ,"9"
				    ,"10"
			    };
                // Mp3 encoding
                string[] mp3Bitrates = 
			    {
				    "64",
				    "128",
				    "256"
			    };
                string[] mp3Qualities = 
			    {
				    "1000",
				    "3000",
				    "5000"
			    };
                string[] bufferSizes = 
			    {
				    "1024",
				    "2048",
				    "4096"
				    ,"8192"
                    ,"16384"
                    ,"32768"
                    ,"65536"
                    ,"131072"
                    ,"262144"
			    };
                // The choices 1 to 10 match MAX_INPUT_DEVICES and the input1 to input10 settings
                // registered below.
                m_flexGUI.AddVariable(VARIABLE_INPUT_COUNT, "1", new FlexValueConfig(MAX_INPUT_DEVICES.ToString(), "Number of input lines", "The total number of input lines to be used by the recorder.", CONFIG_CATEGORY_RECORDING_AUDIO, "combobox", new ConfigData(numberOfInputs)));
                m_flexGUI.AddVariable(VARIABLE_SAMPLEFREQUENCY, "16000", new FlexValueConfig("16000", "Sample frequency (Hz)", "Sample frequency. Default is 16000.", CONFIG_CATEGORY_RECORDING_AUDIO, "combobox", new ConfigData(samplefrequencyChoices)));
                m_flexGUI.AddVariable(VARIABLE_FILE_FORMAT, "mp3", new FlexValueConfig("mp3", "Audio file format", "The audio file format.", CONFIG_CATEGORY_RECORDING_AUDIO, "combobox", new ConfigData(fileformatChoices)));
                m_flexGUI.AddVariable(VARIABLE_BITRATE, "128", new FlexValueConfig("128", "MP3 encoding bitrate", "MP3 encoding bitrate.", CONFIG_CATEGORY_RECORDING_AUDIO, "combobox", new ConfigData(mp3Bitrates)));
                m_flexGUI.AddVariable(VARIABLE_QUALITY, "5000", new FlexValueConfig("5000", "MP3 encoding quality", "MP3 encoding quality", CONFIG_CATEGORY_RECORDING_AUDIO, "combobox", new ConfigData(mp3Qualities)));
                // FormatLineList(false) gives the output lines and FormatLineList(true) the input
                // lines. With no device list, both become null choice lists.
                ConfigData devicelist = m_deviceList != null ? new ConfigData(m_deviceList.FormatLineList(false)) : null;
                m_flexGUI.AddVariable(VARIABLE_STEREO_OUT_LINE, "", new FlexValueConfig("", "Audio output line", "Audio output line for channel monitoring.", CONFIG_CATEGORY_RECORDING_AUDIO, "combobox", devicelist));
                m_flexGUI.AddVariable(VARIABLE_STEREO_OUT_VOLUME, "10", new FlexValueConfig("10", "Output volume", "Initial stereo output volume.", CONFIG_CATEGORY_RECORDING_AUDIO, null, null));
                m_flexGUI.AddVariable(VARIABLE_STEREO_OUT_CHANNEL, "0", new FlexValueConfig("0", "Output channel", "Initial stereo output channel.", null, null, null));

                // Registers ten input-line and input-sensitivity pairs. Each line setting gets its
                // own choice list built from the device list.
                for (int i = 1; i <= MAX_INPUT_DEVICES; i++)
                {
                    devicelist = m_deviceList != null ? new ConfigData(m_deviceList.FormatLineList(true)) : null;
                    m_flexGUI.AddVariable(VARIABLE_INPUT + i, "", new FlexValueConfig("", "Audio input line " + i, "This audio input line will provide 1 or more input channels.", CONFIG_CATEGORY_RECORDING_AUDIO, "combobox", devicelist));
                    m_flexGUI.AddVariable(VARIABLE_INPUT_VOLUME + i, "30", new FlexValueConfig("30", "Line " + i + " - Input sensitivity", "Initial stereo input sensitivity for line " + i + ".", null, null, null));
                }

                // One range description, from 0 to 100 in steps of 1, is created once and shared
                // by all hundred channel level settings.
                devicelist = new ConfigData();
                devicelist.Add("minimum", "0");
                devicelist.Add("maximum", "100");
                devicelist.Add("step", "1");

                for (int i = 1; i <= MAX_CHANNELS; i++)
                {
                    m_flexGUI.AddVariable(VARIABLE_VOLUME + i, "0", new FlexValueConfig("0", "Channel " + i + " - Recording level ", "Initial Volume level for channel " + i + ".", null, null, devicelist));
                }
                
				// Recording - Logging
                m_flexGUI.AddVariable(VARIABLE_LOGGING_IO, "true", new FlexValueConfig("true", "Audio IO logging", "When enabled, the audio IO configuration will be logged to file.", CONFIG_CATEGORY_LOGGING, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_LOGGING_APF, "true", new FlexValueConfig("true", "Audio processing logging", "When enabled, the audio processing configuration will be logged to file.", CONFIG_CATEGORY_LOGGING, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_LOGGING_LEWIS, "true", new FlexValueConfig("true", "Web interface logging", "When enabled, the web interface will be logging to file.", CONFIG_CATEGORY_LOGGING, "checkbox", null));

                // Advanced Audio Recording
                m_flexGUI.AddVariable(VARIABLE_INPUT_PRIORITY, "1", new FlexValueConfig("1", "Audio input thread priority", "Thread priority for the audio input. The higher this value, the higher the priority of the input line processing. However, the system may become unstable when doing so ! Only change this value in case of realtime problems (i.e. sample losses in recorded file) ! Set to 0 for normal priority.", CONFIG_CATEGORY_RECORDING_AUDIO_ADVANCED, "combobox", new ConfigData(priorityChoices)));
                // Buffer sizes are powers of two from 1024 to 262144; input and output default to
                // 32768.
                m_flexGUI.AddVariable(VARIABLE_INPUT_BUFFERSIZE, "32768", new FlexValueConfig("32768", "Input buffer size", "Input buffer size. The higher the buffer size, the lower the risk of sample loss, the higher the delay in the prelistening.", CONFIG_CATEGORY_RECORDING_AUDIO_ADVANCED, "combobox", new ConfigData(bufferSizes)));
                m_flexGUI.AddVariable(VARIABLE_STEREO_OUT_PRIORITY, "1", new FlexValueConfig("1", "Audio output thread priority", "Thread priority for the audio output device. The higher this value, the higher the priority of the audio output processing. However, the system may become unstable when setting a high value ! Only change this value in case of realtime problems (i.e. sample losses in audio output) ! Set to 0 for normal priority.", CONFIG_CATEGORY_RECORDING_AUDIO_ADVANCED, "combobox", new ConfigData(priorityChoices)));
                m_flexGUI.AddVariable(VARIABLE_STEREO_OUT_BUFFERSIZE, "32768", new FlexValueConfig("32768", "Output buffer size", "Output buffer size. The higher the buffer size, the lower the risk of sample loss, the higher the delay in the prelistening.", CONFIG_CATEGORY_RECORDING_AUDIO_ADVANCED, "combobox", new ConfigData(bufferSizes)));
                m_flexGUI.AddVariable(VARIABLE_BLOCKBUFFERCOUNT, "16", new FlexValueConfig("32", "Block buffers count", "The number of buffers in the circular buffers, used by the audio processing framework. The higher the buffer count, the lower the risk of sample loss, the higher the delay in the prelistening.", CONFIG_CATEGORY_RECORDING_AUDIO_ADVANCED, "combobox", new ConfigData(blockBufferCounts)));
                m_flexGUI.AddVariable(VARIABLE_BLOCKBUFFERSIZE, "256", new FlexValueConfig("512", "Block buffers size", "The size of the buffers in the circular buffers, used by the audio processing framework. The higher the buffer size, the lower the risk of sample loss, the higher the delay in the prelistening.", CONFIG_CATEGORY_RECORDING_AUDIO_ADVANCED, "combobox", new ConfigData(blockBufferSizes)));
                m_flexGUI.AddVariable(VARIABLE_MP3_PRIORITY, "1", new FlexValueConfig("1", "MP3 encoding thread priority", "Thread priority for MP3 encoding. The higher this value, the higher the priority of the MP3 encoding. However, the system may become unstable when setting a high value ! Only change this value in case of realtime problems (i.e. sample losses in audio files) ! Set to 0 for normal priority.", CONFIG_CATEGORY_RECORDING_AUDIO_ADVANCED, "combobox", new ConfigData(priorityChoices)));

                // View
                m_flexGUI.AddVariable(VARIABLE_WINDOW_STATE, "Maximized", new FlexValueConfig("Maximized", "Remembers the application's main window state", "", null, null, null));
                m_flexGUI.AddVariable(VARIABLE_VIEW_AUDIO, "true", new FlexValueConfig("true", "Show audio configuration panel", "", null, null, null));
                m_flexGUI.AddVariable(VARIABLE_VIEW_MARKER_TREEVIEW, "false", new FlexValueConfig("false", "Show markers treeview panel", "", null, null, null));
                m_flexGUI.AddVariable(VARIABLE_VIEW_MARKER_TIMELINE, "true", new FlexValueConfig("true", "Show markers timeline configuration panel", "", null, null, null));

                // Audio Playback
                devicelist = m_deviceList != null ? new ConfigData(m_deviceList.FormatLineList(false)) : null;
                // Playback picks its output line from the same output list as recording, built
                // again here.
                m_flexGUI.AddVariable(VARIABLE_PLAYBACK_OUTPUT_LINE, "", new FlexValueConfig("", "Audio output line", "Audio output line for channel monitoring.", CONFIG_CATEGORY_PLAYBACK_AUDIO, "combobox", devicelist));
                string[] maxChannels = 
			    {
				    "1",
				    "2",
				    "3"
				    ,"4"
				    ,"5"
				    ,"6"
				    ,"7"
				    ,"8"
				    ,"9"
				    ,"10"
			    };
                // Between 1 and 10 channels can play at once; the default is 4.
                m_flexGUI.AddVariable(VARIABLE_PLAYBACK_MAXCHANNELS, "4", new FlexValueConfig("4", "Maximum number of channels", "The maximum number of channels that may be played at the same time.", CONFIG_CATEGORY_PLAYBACK_AUDIO, "combobox", new ConfigData(maxChannels)));
                m_flexGUI.AddVariable(VARIABLE_PLAYBACKFREQUENCY, "48000", new FlexValueConfig("48000", "Playback frequency (Hz)", "Playback frequency. Default is 48000.", null, null, null));
                m_flexGUI.AddVariable(VARIABLE_WSOLA_ALPHA, "100", new FlexValueConfig("100", "Playback speed", "Initial playback speed.", null, null, null));
                m_flexGUI.AddVariable(VARIABLE_WSOLA_ENABLED, "false", new FlexValueConfig("false", "Playback speed enabled", "Initial playback speed.", null, null, null));
				
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_KEY_CTRL_NEEDED, "true", new FlexValueConfig("true", "CTRL key down", "When enabled, the CTRL key needs to be held down when hitting a shortcut key.", CONFIG_CATEGORY_PLAYBACK_SHORTCUTKEYS, "checkbox", null));
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_KEY_SHIFT_NEEDED, "true", new FlexValueConfig("true", "SHIFT key down", "When enabled, the SHIFT key needs to be held down when hitting a shortcut key.", CONFIG_CATEGORY_PLAYBACK_SHORTCUTKEYS, "checkbox", null));
				// The keyboard hook is created only to list the key names; the same key list
				// instance serves every playback shortcut setting. A value may hold several
				// bracketed key names, as the play/pause default does with two.
				FlexPlugInKeyboardHook keyboardHook = new FlexPlugInKeyboardHook(null, null);
                ConfigData keyList = new ConfigData(keyboardHook.GetKeyStringList(true, true));
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_KEY_VOLUME_DOWN, "[SUBTRACT]", new FlexValueConfig("[SUBTRACT]", "Volume down", "Hitting one of the given keys will decrease the output volume.", CONFIG_CATEGORY_PLAYBACK_SHORTCUTKEYS, "combobox", keyList));
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_KEY_VOLUME_UP, "[ADD]", new FlexValueConfig("[ADD]", "Volume up", "Hitting one of the given keys will increse the output volume.", CONFIG_CATEGORY_PLAYBACK_SHORTCUTKEYS, "combobox", keyList));
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_KEY_PLAY_PAUSE, "[RETURN][F5]", new FlexValueConfig("[RETURN][F5]", "Start/Pause", "Hitting one of the given keys will start/pause playback.", CONFIG_CATEGORY_PLAYBACK_SHORTCUTKEYS, "combobox", keyList));
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_KEY_STOP, "[BACK]", new FlexValueConfig("[BACK]", "Stop", "Hitting one of the given keys will stop playback.", CONFIG_CATEGORY_PLAYBACK_SHORTCUTKEYS, "combobox", keyList));
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_KEY_SLOWER, "[DOWN]", new FlexValueConfig("[DOWN]", "Slower", "Hitting one of the given keys will decrease playback speed.", CONFIG_CATEGORY_PLAYBACK_SHORTCUTKEYS, "combobox", keyList));
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_KEY_FASTER, "[UP]", new FlexValueConfig("[UP]", "Faster", "Hitting one of the given keys will increase playback speed.", CONFIG_CATEGORY_PLAYBACK_SHORTCUTKEYS, "combobox", keyList));
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_KEY_REWIND, "[HOME]", new FlexValueConfig("[HOME]", "Rewind", "Hitting one of the given keys will rewind playback to the beginning of the audio.", CONFIG_CATEGORY_PLAYBACK_SHORTCUTKEYS, "combobox", keyList));
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_KEY_BCK, "[LEFT][F6]", new FlexValueConfig("[LEFT][F6]", "Backwards", "Holding down one of the given keys will rewind playback.", CONFIG_CATEGORY_PLAYBACK_SHORTCUTKEYS, "combobox", keyList));
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_KEY_FFWD, "[RIGHT][F7]", new FlexValueConfig("[RIGHT][F7]", "Fast Forward", "Holding down one of the given keys will fast forward playback.", CONFIG_CATEGORY_PLAYBACK_SHORTCUTKEYS, "combobox", keyList));

				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_STEREO_OUT_VOLUME, "100", new FlexValueConfig("100", "Output volume", "Initial stereo output volume.", null, null, null));
				// Every pedal setting offers these PLAYER_ACTION names as strings.
				string[] playerActions = 
				{
					PLAYER_ACTION.NONE.ToString(),
					PLAYER_ACTION.BACK.ToString(),
					PLAYER_ACTION.FAST_FORWARD.ToString(),
					PLAYER_ACTION.FASTER.ToString(),
					PLAYER_ACTION.PLAY_PAUSE.ToString(),
					PLAYER_ACTION.REWIND.ToString(),
					PLAYER_ACTION.SLOWER.ToString(),
					PLAYER_ACTION.STOP.ToString(),
					PLAYER_ACTION.VOLUME_DOWN.ToString(),
					PLAYER_ACTION.VOLUME_UP.ToString()
				};
				// Pedals 1 to 3 start with FAST_FORWARD, PLAY_PAUSE and BACK; the loop below gives
				// the remaining pedals NONE.
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_PEDAL_CONTROL + 1, PLAYER_ACTION.FAST_FORWARD.ToString(), new FlexValueConfig(PLAYER_ACTION.NONE.ToString(), "Action for pedal control 1", "Select the action which has to be invoked when pedal control 1 on the footpedal is activated", CONFIG_CATEGORY_PLAYBACK_PEDAL, "combobox", new ConfigData(playerActions)));
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_PEDAL_CONTROL + 2, PLAYER_ACTION.PLAY_PAUSE.ToString(), new FlexValueConfig(PLAYER_ACTION.NONE.ToString(), "Action for pedal control 2", "Select the action which has to be invoked when pedal control 2 on the footpedal is activated", CONFIG_CATEGORY_PLAYBACK_PEDAL, "combobox", new ConfigData(playerActions)));
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_PEDAL_CONTROL + 3, PLAYER_ACTION.BACK.ToString(), new FlexValueConfig(PLAYER_ACTION.NONE.ToString(), "Action for pedal control 3", "Select the action which has to be invoked when pedal control 3 on the footpedal is activated", CONFIG_CATEGORY_PLAYBACK_PEDAL, "combobox", new ConfigData(playerActions)));
                // Pedal variables are created up to 10. This loop adds pedal controls 4..10.
                for (int i = 3; i < 10; i++)
                {
                    m_flexGUI.AddVariable(VARIABLE_PLAYBACK_PEDAL_CONTROL + (i + 1).ToString(), PLAYER_ACTION.NONE.ToString(), new FlexValueConfig(PLAYER_ACTION.NONE.ToString(), "Action for pedal control " + (i + 1).ToString(), "Select the action which has to be invoked when pedal control " + (i + 1).ToString() + " on the footpedal is activated", CONFIG_CATEGORY_PLAYBACK_PEDAL, "combobox", new ConfigData(playerActions)));
                }
				// The vendor and product IDs are stored as hexadecimal text.
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_PEDAL_VENDOR_ID, "05F3", new FlexValueConfig("05F3", "USB pedal vendor ID", "The vendor ID of the USB pedal (HEX notation).", CONFIG_CATEGORY_PLAYBACK_PEDAL, "textbox", null));
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_PEDAL_PRODUCT_ID, "00FF", new FlexValueConfig("00FF", "USB pedal product ID", "The product ID of the USB pedal (HEX notation).", CONFIG_CATEGORY_PLAYBACK_PEDAL, "textbox", null));
				m_flexGUI.AddVariable(VARIABLE_PLAYBACK_REWIND_ON_RESUME, "0", new FlexValueConfig("0", "Seconds to rewind on resume", "Specify the number of seconds that should be rewinded when a recording is resumed.", CONFIG_CATEGORY_PLAYBACK_PEDAL, "textbox", null));

                // Registered as a combobox with no choices of its own.
                m_flexGUI.AddVariable(VARIABLE_ROOM_NAME, "", new FlexValueConfig("", "Room Name", "Choose a room name to indicate the current room.", CONFIG_CATEGORY_RECORDING_GENERAL, "combobox", null));

                // Central settings
                m_flexGUI.AddVariable(VARIABLE_USE_CENTRALSETTINGS, "false", new FlexValueConfig("false", "Use central settings when present", "If selected, TReX will use the present central settings instead of the corresponding recording options", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));
                // Location, user name and password of the central settings are stored as plain
                // FlexGUI text settings.
                m_flexGUI.AddVariable(VARIABLE_LOCATION_CENTRALSETTINGSFILE, "", new FlexValueConfig("", "Directory central setting files", "Specify the directory where the central setting files are stored", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));
                m_flexGUI.AddVariable(VARIABLE_USERNAME_CENTRAL_SETTINGS, "", new FlexValueConfig("", "Username central settings access", "Specify the username to access the central setting files", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));
                m_flexGUI.AddVariable(VARIABLE_PASSWORD_CENTRAL_SETTINGS, "", new FlexValueConfig("", "Password central settings access", "Specify the password to access the central setting files", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));
                m_flexGUI.AddVariable(VARIABLE_OVERWRITE_CENTRALSETTINGSFILE, "false", new FlexValueConfig("false", "Overwrite central setting files on shutdown", "Determine whether or not the central setting files should be overwritten when TReX is closed.", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_ALERTMESSAGE_CENTRALSETTINGS, "", new FlexValueConfig("", "Alert message central setting files", "Specify the alert message that will be shown when the central setting files are not present at the specified location", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));

                // Show mic on/off messages
                m_flexGUI.AddVariable(VARIABLE_SHOW_MIC_ON, "true", new FlexValueConfig("true", "Show mic on event", "Determine whether or not the mic on event should be shown", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_SHOW_MIC_OFF, "true", new FlexValueConfig("true", "Show mic off event", "Determine whether or not the mic off event should be shown", CONFIG_CATEGORY_RECORDING_GENERAL, "checkbox", null));

                // Overlap when splitting.
                m_flexGUI.AddVariable(VARIABLE_OVERLAP_WHEN_SPLITTING, "0", new FlexValueConfig("0", "Overlap when splitting", "Specify the overlap when splitting (in seconds)", CONFIG_CATEGORY_RECORDING_GENERAL, "textbox", null));

                // buttons in GUI for splitting and for export
                m_flexGUI.AddVariable(VARIABLE_SHOW_SPLIT_BUTTONS, "true", new FlexValueConfig("true", "Show split buttons", "Specify whether or not the split buttons should be shown", CONFIG_CATEGORY_OPTIONS, "checkbox", null));
                m_flexGUI.AddVariable(VARIABLE_SHOW_EXPORT_BUTTON, "true", new FlexValueConfig("true", "Show export button", "Specify whether or not the export button should be shown", CONFIG_CATEGORY_OPTIONS, "checkbox", null));

                // Licensing variables
                m_flexGUI.AddVariable(VARIABLE_LICENSE_FILELOCATION, "", new FlexValueConfig("", "", "", CONFIG_CATEGORY_LICENSE, "textbox", null));

            }
            catch (Exception exc)
            {
                // Settings registered before the exception remain in FlexGUI. InitializeFlexGUI
                // does not check this result.
                this.ExceptionError(exc);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses enum.
        /// </summary>
        /// <param name="enumType">The enum type.</param>
        /// <param name="value">The string value.</param>
        /// <param name="b_ignoreCase">Determines if case should be ignored.</param>
        /// <param name="defaultValue">Default value to return in case of any error.</param>
        /// <returns>The parsed enum.</returns>
        public object ParseEnum(System.Type enumType, string value, bool b_ignoreCase, object defaultValue)
        {
            // Enum.IsDefined matches the string against the member names exactly, so only an exact
            // name reaches Enum.Parse; any other text, including a numeric string, returns
            // defaultValue.
            if (System.Enum.IsDefined(enumType, value))
            {
                return System.Enum.Parse(enumType, value, b_ignoreCase);
            }
            return defaultValue;
        }

        /// <summary>
        /// Updates the timeline appearance
        /// </summary>
        public void UpdateTimelineAppearance()
        {
            try
            {
                // Copies the display settings to the timeline. It needs both FlexGUI and a
                // timeline, and a failure is reported, leaving the properties already set in
                // place.
                logger.Trace("Updating the timeline appearance");
                m_timeLine.ShowMarkerTime = m_flexGUI.GetVariableBoolValue(VARIABLE_MARKER_SHOW_TIME);
                m_timeLine.ShowMarkerTimeOffset = m_flexGUI.GetVariableBoolValue(VARIABLE_MARKER_SHOW_TIMEOFFSET);
				m_timeLine.ShowMarkerInfo = m_flexGUI.GetVariableBoolValue(VARIABLE_MARKER_SHOW_INFO);
				m_timeLine.ShowMarkerType = m_flexGUI.GetVariableBoolValue(VARIABLE_MARKER_SHOW_TYPE);
				m_timeLine.FontSizeMarker = m_flexGUI.GetVariableIntValue(VARIABLE_MARKER_FONTSIZE);
				// An unknown view mode string falls back to HORIZONTAL.
				m_timeLine.ViewMode = (tuclib.src.VIEW_MODE)this.ParseEnum(typeof(tuclib.src.VIEW_MODE), m_flexGUI.GetVariableStringValue(VARIABLE_TIMELINE_VIEWMODE), true, tuclib.src.VIEW_MODE.HORIZONTAL);
            }
            catch (Exception exc)
            {
                ExceptionError(exc);
            }
        }

        /// <summary>
        /// Updates the markers colors.
        /// </summary>
        public void UpdateMarkerColors()
        {
            try
            {
                // Clears the timeline's brush table and refills it with one brush per marker type,
                // parsed from the hexadecimal color settings. A string that fails to parse throws;
                // the brushes added before it stay in the table and the error goes to
                // ExceptionError.
                logger.Trace("Updating the color of the markers");
                m_timeLine.ClearBrushTable();

                if (m_flexGUI != null)
                {
                    // The pens of the previous update are released; the timeline keeps brushes of its own.
                    foreach (Pen pen in new Pen[] { m_penDefault, m_penTReX, m_penUser, m_penWeb, m_penTCCP }) if (pen != null) pen.Dispose();
                    m_penDefault = new Pen(System.Drawing.Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_MARKERDEFAULTCOLOR), NumberStyles.HexNumber)));
                    m_penTReX = new Pen(System.Drawing.Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_MARKERTREXCOLOR), NumberStyles.HexNumber)));
                    m_penUser = new Pen(System.Drawing.Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_MARKERUSERCOLOR), NumberStyles.HexNumber)));
                    m_penWeb = new Pen(System.Drawing.Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_MARKERWEBCOLOR), NumberStyles.HexNumber)));
                    m_penTCCP = new Pen(System.Drawing.Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_MARKERTCCPCOLOR), NumberStyles.HexNumber)));

                    // The keys are the MARKER_TYPE constants, so a marker's Type must equal one of
                    // them to get its own color.
                    m_timeLine.AddBrush(MARKER_TYPE_DEFAULT, m_penDefault.Brush);
                    m_timeLine.AddBrush(MARKER_TYPE_TREX, m_penTReX.Brush);
                    m_timeLine.AddBrush(MARKER_TYPE_USER, m_penUser.Brush);
                    m_timeLine.AddBrush(MARKER_TYPE_WEB, m_penWeb.Brush);
                    m_timeLine.AddBrush(MARKER_TYPE_TCCP, m_penTCCP.Brush);

                }
            }
            catch (System.Exception exc)
            {
                ExceptionError(exc);
            }
        }

        /// <summary>
        /// Retreives the foreground color.
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Color GetForegroundColor()
        {
            // Parses the setting on every call instead of using m_forecolor and catches nothing,
            // so a parse error reaches the caller.
            logger.Trace("Retreiving the foreground color");
            return System.Drawing.Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_FORECOLOR), NumberStyles.HexNumber));
        }

        /// <summary>
        /// Updates the GUI colors and images.
        /// </summary>
        /// <param name="control">The form to be updated.</param>
        public void UpdateGUI(Control control)
        {
            // Loads the three images, colors the control tree, rebuilds the marker brushes,
            // restyles the timeline, sets the cell style colors and reads the HTTP settings. It
            // needs a finished Initialize. An exception skips every later step and is reported.
            logger.Trace("Updating the flexGUI");
            try
            {
                string backgroundImage;

                // Buttons
                logger.Trace("Updating backgroundimage of the controls");
                // A null setting or a path to a missing file clears the image, so SetGUIColors
                // falls back to the style templates.
                backgroundImage = m_flexGUI.GetVariableStringValue(VARIABLE_IMAGE_CONTROLS);
                if (backgroundImage != null && File.Exists(backgroundImage))
                {
                    m_imageControls = Image.FromFile(backgroundImage);
                }
                else
                {
                    m_imageControls = null;
                }

                // Menu
                logger.Trace("Updating backgroundimage of te menu");
                backgroundImage = m_flexGUI.GetVariableStringValue(VARIABLE_IMAGE_MENU);
                if (backgroundImage != null && File.Exists(backgroundImage))
                {
                    m_imageMenu = Image.FromFile(backgroundImage);
                }
                else
                {
                    m_imageMenu = null;
                }

                // Label
                logger.Trace("Updating backgroundimage of the labels");
                backgroundImage = m_flexGUI.GetVariableStringValue(VARIABLE_IMAGE_LABELS);
                if (backgroundImage != null && File.Exists(backgroundImage))
                {
                    m_imageLabels = Image.FromFile(backgroundImage);
                }
                else
                {
                    m_imageLabels = null;
                }
                // The four colors are stored in the fields first and then applied to the control
                // tree, and the steps below read those fields.
                SetGUIColors(control,
                    Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_BACKCOLOR_FORMS), NumberStyles.HexNumber)),
                    Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_BACKCOLOR_PANELS), NumberStyles.HexNumber)),
                    Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_BACKCOLOR_CONTROLS), NumberStyles.HexNumber)),
                    Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_FORECOLOR), NumberStyles.HexNumber))
                    );

                // Runs even without a timeline; the resulting exception then stops UpdateGUI
                // before the cell styles are set.
                UpdateMarkerColors();

                // timeline colors
                if (m_timeLine != null)
                {
                    logger.Trace("Configuring the timeline colors");
                    // Panels color for the control background, controls color for its drawing area
                    // and the zoom text, text color for ticks and zoom bar.
                    m_timeLine.BackColor = Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_BACKCOLOR_PANELS), NumberStyles.HexNumber));
                    m_timeLine.ColorBack = Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_BACKCOLOR_CONTROLS), NumberStyles.HexNumber));
                    m_timeLine.ColorTicks = Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_FORECOLOR), NumberStyles.HexNumber));
                    m_timeLine.ColorZoomBar = Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_FORECOLOR), NumberStyles.HexNumber));
                    m_timeLine.ColorZoomText = Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_BACKCOLOR_CONTROLS), NumberStyles.HexNumber));
                    m_timeLine.ColorMarkerName = Color.FromArgb(Int32.Parse(m_flexGUI.GetVariableStringValue(VARIABLE_MARKERDEFAULTCOLOR), NumberStyles.HexNumber));
                    m_timeLine.ColorSelection = Color.DarkGreen;
                    m_timeLine.ColorSplit = Color.Red;
                    m_timeLine.ColorOffset = Color.LimeGreen;

                    UpdateTimelineAppearance();
                }

                // Must follow SetGUIColors, because the idle styles and every foreground take the
                // fields it just stored; the active states use fixed colors.
                m_cellStyleRecordingIdle.BackColor = m_backcolorControls;
                m_cellStyleRecordingIdle.ForeColor = m_forecolor;
                m_cellStyleRecordingStart.BackColor = System.Drawing.Color.Red;
                m_cellStyleRecordingStart.ForeColor = m_forecolor;
                m_cellStyleRecordingPauseManual.BackColor = System.Drawing.Color.Orange;
                m_cellStyleRecordingPauseManual.ForeColor = m_forecolor;
                m_cellStyleRecordingPauseVox.BackColor = System.Drawing.Color.Blue;
                m_cellStyleRecordingPauseVox.ForeColor = m_forecolor;
                m_cellStylePlayIdle.BackColor = m_backcolorControls;
                m_cellStylePlayIdle.ForeColor = m_forecolor;
                m_cellStylePlayStart.BackColor = System.Drawing.Color.Green;
                m_cellStylePlayStart.ForeColor = m_forecolor;
                m_cellStylePlayPause.BackColor = System.Drawing.Color.Orange;
                m_cellStylePlayPause.ForeColor = m_forecolor;
                m_headerCellStyle.BackColor = m_backcolorPanels;
                m_headerCellStyle.ForeColor = m_forecolor;
                
                // Only stored in the fields here.
                m_b_httpServer = m_flexGUI.GetVariableBoolValue(VARIABLE_HTTP_SERVER_RUN);
                m_httpServerPort = m_flexGUI.GetVariableIntValue(VARIABLE_HTTP_SERVER_PORT);
            }
            catch (Exception exc)
            {
                ExceptionError(exc);
            }
        }

        /// <summary>
        /// Adds a slider
        /// </summary>
        /// <param name="iSlider"></param>
        /// <param name="sliderList"></param>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <param name="variableName"></param>
        /// <param name="text"></param>
        /// <param name="textAlignment"></param>
        /// <param name="minimum"></param>
        /// <param name="maximum"></param>
        /// <param name="val"></param>
        /// <param name="level"></param>
        /// <param name="parent"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="bgImage"></param>
        /// <param name="widthText"></param>
        /// <param name="b_checkBoxLeft"></param>
        /// <param name="b_checkBoxRight"></param>
        /// <returns></returns>
        public tuclib.src.Slider AddSlider(tuclib.src.ISlider iSlider, System.Collections.ArrayList sliderList, tuclib.src.SLIDER_TYPE type, System.String id, System.String variableName, System.String text, System.Drawing.ContentAlignment textAlignment, System.Int32 minimum, System.Int32 maximum, System.Int32 val, System.Int32[] level, System.Windows.Forms.Control parent, System.Int32 x, System.Int32 y, System.Int32 width, System.Drawing.Image bgImage, System.Int32 widthText, System.Boolean b_checkBoxLeft, System.Boolean b_checkBoxRight)
        {
            // Creates a slider on parent and keeps its value within the given range. INPUT sliders
            // show no level, and the slider is added to sliderList when one is given. Returns null
            // if creation throws.
            tuclib.src.Slider slider = null;

            try
            {
                slider = new tuclib.src.Slider(iSlider, m_audioMatrix, m_flexPlugInTReX, type, id, variableName, parent, x, y, width, text, textAlignment, level, minimum, maximum, null, widthText);

                // Clamps the start value: with minimum 0 and maximum 100, 150 becomes 100 and -5
                // becomes 0.
                slider.Value = (val < minimum ? minimum : (val > maximum ? maximum : val));

                if (type == tuclib.src.SLIDER_TYPE.INPUT)
                {
                    slider.ShowLevel = false;
                }
                if (sliderList != null)
                {
                    sliderList.Add(slider);
                }
            }
            catch (Exception exc)
            {
                this.ExceptionError(exc);
            }
            return slider;
        }

        /// <summary>
        /// Shows a window to let the user specify the number of seconds to be substracted from each incoming marker.
        /// </summary>
        public void SetSubstractTimestampSeconds()
        {
            try
            {
                string input;
                int seconds;
                // Only OK with a number changes the value; Cancel or a non-number keeps it.
                if (DialogResult.OK == Ask4Input("Give input", "Enter the number of seconds to substract", "When a marker is added manually, this number of seconds will be substracted from it's timestamp. Use this setting to put the marker back into time.", false, m_markerSubstractTime.ToString(), out input, 400, 300, false, null)
                    && Int32.TryParse(input, out seconds))
                {
                    // Only the field changes; the markerSubstractTime setting in FlexGUI keeps its
                    // value.
                    m_markerSubstractTime = seconds;
                }
            }
            catch (Exception exc)
            {
                this.ExceptionError(exc);
            }
        }

        /// <summary>
        /// Adds the given marker.
        /// </summary>
        /// <param name="marker"></param>
        public void AddMarker(Marker marker)
        {
            // Drops the marker while the license's MetaData is false or the application is
            // closing. Otherwise it renames mic markers from m_markerRegistrations and adds the
            // marker to the timeline.
            logger.Trace("Adding marker: (" + marker.ID + ") " + marker.Name + " - " + marker.Info + " - " + marker.Type);

            try
            {
                // Normally, we would't need this code because no markers should be added
                // to a stopped TReX instance. An exception could be the case where a license is set
                // in use, while the TReX instance is recording. In that case, the request from the web interface
                // to add a marker will be parsed. However, because the license has decreased enough, TReX will
                // now shut down. This could interfere with this step.
                // Another exception is the case that TReX is closing (user initiated) and all recordings must 
                // be stopped ...
                if (!LicenseApplication.MetaData || m_b_closing)
                {
                    return; 
                }

                if (marker != null)
                {
                    
                    // check if this marker needs a replacement text 
                    if ( marker.Type.Equals("mic:on") ||
                         marker.Type.Equals("mic:off") )
                    {
                        // The lookup uses DefaultName, so a registration keeps renaming even after
                        // Name has been replaced.
                        if (m_markerRegistrations.ContainsKey(marker.DefaultName ))
                        {
                            MarkerRegistration markerRegistration = m_markerRegistrations[marker.DefaultName];
                            // A key present with a null registration leaves the name unchanged.
                            if (markerRegistration != null)
                            {
                                marker.Name = markerRegistration.Name;
                            }
                        }
                    }
                }
                m_timeLine.MarkerAdd(marker);
                
            }
            catch (Exception exc)
            {
                this.ExceptionError(exc);
            }
        }
        /// <summary>
        /// Adds the given marker.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="info"></param>
        /// <param name="time"></param>
        /// <param name="timeOffset"></param>
        public void AddMarker(string type, string id, string name, string info, DateTime time, TimeSpan timeOffset)
        {
            try
            {
                // The last Marker argument is always true here, as in AddUserMarker.
                this.AddMarker(new Marker(this, type, id, name, info, time, timeOffset, true));
            }
            catch (Exception exc)
            {
                this.ExceptionError(exc);
            }
        }

        /// <summary>
        /// Adds a user marker and shows a form to enter a name and a description.
        /// </summary>
        /// <param name="time"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public Marker AddUserMarker(DateTime time, TimeSpan offset)
        {
            try
            {
                // Name, info and id start null; the marker form fills them before the marker is
                // added.
                Marker marker = new Marker(this, MARKER_TYPE_USER, null, null, null, time, offset, true);
                FrmMarker frmMarker;
                // The country list is offered only when central settings and their CountryList
                // exist; otherwise the shorter form constructor is used.
                if ((m_centralSettings != null)
                    && (m_centralSettings.CountryList != null))
                {
                    frmMarker = new FrmMarker(this, marker, false, true, false, m_centralSettings.CountryList.DataList, this.m_timeLine.ShowMarkerInfo);
                }
                else
                {
                    frmMarker = new FrmMarker(this, marker, false, true, false);
                }
                // Returns the marker after OK even if AddMarker dropped it because of the license
                // state or closing. Cancel and errors return null.
                if (DialogResult.OK == frmMarker.ShowDialog())
                {
                    this.AddMarker(marker);
                    return marker;
                }
            }
            catch (Exception exc)
            {
                this.ExceptionError(exc);
            }
            return null;
        }

        /// <summary>
        /// Sets the GUI colors of the given control (and it's children).
        /// </summary>
        /// <param name="control"></param>
        public void SetGUIColors(Control control)
        {
            // Applies the stored colors and images to the control and then recurses through all
            // child controls. An exception stops the walk below the failing control and is
            // reported.
            try
            {
                // Tags are prefix-matched for ColorForms and ColorPanels, so ColorFormsHeader and
                // ColorPanelsHeader get the form and panel colors. ColorControls must match
                // exactly.
                if (control.Tag != null && control.Tag is System.String)
                {
                    if (((System.String)control.Tag).StartsWith("ColorForms"))
                    {
                        control.BackColor = m_backcolorForms;
                        control.ForeColor = m_forecolor;
                        if (control is System.Windows.Forms.DataGridView)
                        {
                            ((System.Windows.Forms.DataGridView)control).BackgroundColor = m_backcolorForms;
                        }
                    }
                    else if (((System.String)control.Tag).StartsWith("ColorPanels"))
                    {
                        control.BackColor = m_backcolorPanels;
                        control.ForeColor = m_forecolor;
                        if (control is System.Windows.Forms.DataGridView)
                        {
                            ((System.Windows.Forms.DataGridView)control).BackgroundColor = m_backcolorPanels;
                        }
                    }
                    else if ("ColorControls" == (System.String)control.Tag)
                    {
                        control.BackColor = m_backcolorControls;
                        control.ForeColor = m_forecolor;
                        if (control is System.Windows.Forms.DataGridView)
                        {
                            ((System.Windows.Forms.DataGridView)control).BackgroundColor = m_backcolorControls;
                        }
                    }
                }
                // buttons
                if (control is System.Windows.Forms.Button)
                {
                    // Every button gets an image: the configured one, or else the template
                    // button's.
                    if (m_imageControls != null)
                    {
                        ((System.Windows.Forms.Button)control).BackgroundImage = m_imageControls;
                    }
                    else
                    {
                        ((System.Windows.Forms.Button)control).BackgroundImage = m_btnStyle.BackgroundImage;
                    }
                }
                // menu
                if (control is System.Windows.Forms.MenuStrip)
                {
                    // Menus follow the same rule with the menu image and the template menu.
                    if (m_imageMenu != null)
                    {
                        ((System.Windows.Forms.MenuStrip)control).BackgroundImage = m_imageMenu;
                    }
                    else
                    {
                        ((System.Windows.Forms.MenuStrip)control).BackgroundImage = m_mnuStyle.BackgroundImage;
                    }
                }
                // Panel (recording)
                if (control is System.Windows.Forms.Panel)
                {
                    // Only the panel named Recording gets the menu image, and only when one is
                    // configured; otherwise its image is left alone.
                    if (control.Name == "Recording")
                    {
                        if (m_imageMenu != null)
                        {
                            ((System.Windows.Forms.Panel)control).BackgroundImage = m_imageMenu;
                        }
                    }
                }
                // label
                if (control is System.Windows.Forms.Label)
                {
                    if (control.Tag != null)
                    {
                        // Only header-tagged labels take the label image.
                        if (((string)control.Tag == "ColorPanelsHeader") || ((string)control.Tag == "ColorFormsHeader"))
                        {
                            if (m_imageLabels != null)
                            {
                                ((System.Windows.Forms.Label)control).Image = m_imageLabels;
                            }
                        }
                    }
                }
                // Slider
                if (control is Slider)
                {
                    // Only DYNAMICS sliders have their VU background set to the controls color.
                    if (((Slider)control).Type == SLIDER_TYPE.DYNAMICS)
                    {
                        ((Slider)control).VUBackColor = m_backcolorControls;
                    }                
                }

                // descend through the sub-tree
                foreach (Control c in control.Controls)
                {
                    SetGUIColors(c);
                }
            }
            catch (System.Exception exc)
            {
                ExceptionError(exc);
            }
        }

        /// <summary>
        /// Sets the GUI colors.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="backcolorForms"></param>
        /// <param name="backcolorPanels"></param>
        /// <param name="backcolorControls"></param>
        /// <param name="forecolor"></param>
        public void SetGUIColors(Control control, Color backcolorForms, Color backcolorPanels, Color backcolorControls, Color forecolor)
        {
            try
            {
                // Stores the colors first because the recursive overload and later calls, such as
                // Message and UpdateGUI, read these fields.
                m_backcolorForms = backcolorForms;
                m_backcolorPanels = backcolorPanels;
                m_backcolorControls = backcolorControls;
                m_forecolor = forecolor;
                SetGUIColors(control);
            }
            catch (System.Exception exc)
            {
                ExceptionError(exc);
            }
        }

        /// <summary>
        /// Formats time.
        /// </summary>
        /// <param name="hours">hours</param>
        /// <param name="minutes">minutes</param>
        /// <param name="seconds">seconds</param>
        /// <returns>The timestring as hh:mm:ss</returns>
        public string FormatTime(int hours, int minutes, int seconds)
        {
            try
            {
                // Hours are not padded, minutes and seconds have two digits: 1, 2, 3 gives
                // 1:02:03.
                return hours.ToString() + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
            }
            catch (System.Exception exc)
            {
                this.ExceptionError(exc);
            }
            return null;
        }

        /// <summary>
        /// Deformats time.
        /// </summary>
        /// <param name="time"></param>
        /// <param name="hours"></param>
        /// <param name="minutes"></param>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public bool DeformatTime(string time, out int hours, out int minutes, out int seconds)
        {
            // The pattern is unanchored and greedy, so the last two colons split the string:
            // "1:2:3:4" gives h "1:2", m "3" and s "4". Text with fewer than two colons does not
            // match and returns false with zeros.
            string regPattern = "(?<h>.*):(?<m>.*):(?<s>.*)";

            // predefine outputs
            logger.Trace("Deformatting time: " + time);
            hours = 0;
            minutes = 0;
            seconds = 0;

            try
            {
                System.Text.RegularExpressions.Match regMatch = System.Text.RegularExpressions.Regex.Match(time, regPattern);

                if (regMatch != null && regMatch.Success)
                {
                    // TryParse leaves 0 for a part that is not a number, and the method still
                    // returns true, so "1:2:3:4" yields 0 hours, 3 minutes and 4 seconds.
                    Int32.TryParse(regMatch.Groups["h"].Value, out hours);
                    Int32.TryParse(regMatch.Groups["m"].Value, out minutes);
                    Int32.TryParse(regMatch.Groups["s"].Value, out seconds);
                    return true;
                }
            }
            catch (System.Exception exc)
            {
                this.ExceptionError(exc);
            }
            return false;
        }

        /// <summary>
        /// Deformats the given time in hours, minutes and seconds. Puts the result in flexgui variables.
        /// </summary>
        /// <param name="time"></param>
        /// <param name="variableBase"></param>
        /// <returns></returns>
        public bool DeformatTimeIntoVariables(string time, string variableBase)
        {
            // Stores the raw time under variableBase and, when it parses, the parts under
            // variableBase plus hours, minutes and seconds. With base starttime, "12:34:56" sets
            // starttimehours to 12, starttimeminutes to 34 and starttimeseconds to 56.
            logger.Trace("Deformatting time into variables: " + time);
            int hours = 0;
            int minutes = 0;
            int seconds = 0;

            try
            {
                if (time != null)
                {
                    m_flexGUI.SetVariable(variableBase, time, false, true);

                    if (DeformatTime(time, out hours, out minutes, out seconds))
                    {
                        m_flexGUI.SetVariable(variableBase + "hours", hours.ToString(), false, false);
                        m_flexGUI.SetVariable(variableBase + "minutes", minutes.ToString(), false, false);
                        m_flexGUI.SetVariable(variableBase + "seconds", seconds.ToString(), false, false);
                    }
                    // Returns true for any non-null time, even when it does not split into parts.
                    // Only a null time or an exception returns false.
                    return true;
                }
            }
            catch (System.Exception exc)
            {
                this.ExceptionError(exc);
            }
            return false;
        }

        /// <summary>
        /// Deformats the given date (yyyy-mm-dd).
        /// </summary>
        /// <param name="date"></param>
        /// <param name="years"></param>
        /// <param name="months"></param>
        /// <param name="days"></param>
        /// <returns></returns>
        private bool DeformatDate(string date, out int years, out int months, out int days)
        {
            // Same greedy three-part split on hyphens. The parts are not checked for range, so
            // "10-20-30" gives 10, 20 and 30.
            string regPattern = "(?<y>.*)-(?<m>.*)-(?<d>.*)";

            // predefine outputs
            logger.Trace("Deformatting date: " + date);
            years = 0;
            months = 0;
            days = 0;

            try
            {
                System.Text.RegularExpressions.Match regMatch = System.Text.RegularExpressions.Regex.Match(date, regPattern);

                if (regMatch != null && regMatch.Success)
                {
                    // Unlike DeformatTime, Int32.Parse throws on a non-number; the exception is
                    // reported and false is returned, and outputs parsed before the failure keep
                    // their values.
                    years = Int32.Parse(regMatch.Groups["y"].Value);
                    months = Int32.Parse(regMatch.Groups["m"].Value);
                    days = Int32.Parse(regMatch.Groups["d"].Value);
                    return true;
                }
            }
            catch (System.Exception exc)
            {
                this.ExceptionError(exc);
            }
            return false;
        }

        /// <summary>
        /// Deformats the given date into variables: yyyys, mm, dd.
        /// </summary>
        /// <param name="date"></param>
        /// <param name="variableBase"></param>
        /// <returns></returns>
        public bool DeformatDateIntoVariables(string date, string variableBase)
        {
            logger.Trace("Deformatting date into variables: " + date);
            int years = 0;
            int months = 0;
            int days = 0;
            try
            {
                if (date != null)
                {
                    // All four settings are written with the same flags, unlike the time variant.
                    m_flexGUI.SetVariable(variableBase, date, false, true);

                    if (DeformatDate(date, out years, out months, out days))
                    {
                        m_flexGUI.SetVariable(variableBase + "year", years.ToString(), false, true);
                        m_flexGUI.SetVariable(variableBase + "month", months.ToString(), false, true);
                        m_flexGUI.SetVariable(variableBase + "day", days.ToString(), false, true);
                    }
                    return true;
                }
            }
            catch (System.Exception exc)
            {
                this.ExceptionError(exc);
            }
            return false;
        }

        /// <summary>
        /// Returns the timestamp of NOW.
        /// </summary>
        /// <returns></returns>
        public DateTime GetTime()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Returns the timestamp of NOW minus the given number of seconds.
        /// </summary>
        /// <param name="substractSeconds"></param>
        /// <returns></returns>
        public DateTime GetTime(int substractSeconds)
        {
            // Subtracts whole seconds from the current local time; a negative count moves the time
            // forward.
            return GetTime() - (new TimeSpan(0, 0, substractSeconds));
        }

        /// <summary>
        /// Returns the time of NOW as a string.
        /// </summary>
        /// <returns></returns>
        public string GetTimeString()
        {
            // Local time of day as h:mm:ss.
            DateTime time = GetTime();
            return FormatTime(time.Hour, time.Minute, time.Second);
        }

        /// <summary>
        /// Returns the time of NOW, minus the given number of seconds.
        /// </summary>
        /// <param name="substractSeconds"></param>
        /// <returns></returns>
        public string GetTimeString(int substractSeconds)
        {
            try
            {
                DateTime time = GetTime(substractSeconds);
                return FormatTime(time.Hour, time.Minute, time.Second);
            }
            catch (Exception exc)
            {
                ExceptionError(exc);
            }
            // On an exception the string 0:00:00 is returned.
            return FormatTime(0, 0, 0);
        }

        /// <summary>
        /// Returns the current time offset minus the given number of seconds.
        /// </summary>
        /// <returns></returns>
        public TimeSpan GetTimeOffset(int substractSeconds)
        {
            try
            {
                // The offset comes from the host interface. A result below zero is clamped: offset
                // 5 s minus 10 gives 0:00:00, while 90 s minus 30 gives 60 s.
                TimeSpan timeSpan = m_iTReX.GetTimeOffset() - (new TimeSpan(0, 0, substractSeconds));
                if (timeSpan.TotalSeconds < 0.0d)
                {
                    return new TimeSpan(0, 0, 0);
                }
                return timeSpan;
            }
            catch (Exception exc)
            {
                ExceptionError(exc);
            }
            // TimeSpan.MinValue marks a failure, as distinct from the clamped zero.
            return TimeSpan.MinValue;
        }

        /// <summary>
        /// Returns the current time offset as a string.
        /// </summary>
        /// <returns></returns>
        public string GetTimeOffsetString()
        {
            // Uses the Hours component, so whole days are left out of the string.
            TimeSpan timeSpan = m_iTReX.GetTimeOffset();
            return FormatTime(timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }

        /// <summary>
        /// Returns the current time offset, minus the given number of seconds, as a string.
        /// </summary>
        /// <param name="substractSeconds"></param>
        /// <returns></returns>
        public string GetTimeOffsetString(int substractSeconds)
        {
            // The string of a failed lookup is built from the components of TimeSpan.MinValue.
            TimeSpan timeSpan = GetTimeOffset(substractSeconds);
            return FormatTime(timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }

        /// <summary>
        /// Returns the timespan based on the given amount of milliseconds.
        /// </summary>
        /// <param name="milliSeconds"></param>
        /// <returns></returns>
        public string GetTimeSpanString(int milliSeconds)
        {
            try
            {
                // Milliseconds become h:mm:ss from the components: 3,725,000 ms gives 1:02:05,
                // while 90,000,000 ms (25 hours) gives 1:00:00 because the day is left out.
                TimeSpan timeSpan = new TimeSpan(0, 0, 0, 0, milliSeconds);
                return FormatTime(timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }
            catch (System.Exception exc)
            {
                ExceptionError(exc);
            }
            return FormatTime(0, 0, 0);
        }

        /// <summary>
        /// Determines file size.
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public string FileSize(long size)
        {
            // Divides by 1000 while the value is strictly above 1000, counting steps for the unit:
            // 1,500,000 gives 1.50 MB, 1000 stays 1000.00 B. The decimal separator follows the
            // current culture.
            double sizeDouble = size;
            int decCount = 0;
            while (sizeDouble > 1000)
            {
                sizeDouble = sizeDouble / 1000;
                decCount++;
            }

            string sizeDec;
            switch (decCount)
            {
                case 1:
                    sizeDec = "KB";
                    break;
                case 2:
                    sizeDec = "MB";
                    break;
                case 3:
                    sizeDec = "GB";
                    break;
                case 4:
                    sizeDec = "TB";
                    break;
                // Five or more steps fall into the default case, which shows the raw byte count
                // with the unit B.
                case 0:
                default:
                    sizeDec = "B"; // bytes
                    sizeDouble = size;
                    break;
            }
            logger.Trace("Retreiving file size of " + size + " bytes => " + sizeDouble.ToString("0.00") + " " + sizeDec);
            return sizeDouble.ToString("0.00") + " " + sizeDec;
        }


        /// <summary>
        /// Determines the total size of the export files of the session.
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public long DetermineTotalExportFileSize(Session session)
        {
            // Adds up the lengths of the media files of every track of every recording. Null
            // entries, null names and missing files are skipped, and the sum stays a long.
            long fileSize = 0;
            foreach (Recording recording in session.RecordingList)
            {
                foreach (Track track in recording.TrackList)
                {
                    foreach (Media media in track.MediaList)
                    {
                        if (media != null && media.FileName != null && File.Exists(media.FileName))
                        {
                            FileInfo fileInfo = new FileInfo(media.FileName);
                            fileSize += fileInfo.Length;
                        }
                    }
                }
            }
            return fileSize;
        }

        /// <summary>
        /// Determines the total size of the given list of files.
        /// </summary>
        /// <param name="fileList"></param>
        /// <returns></returns>
        public int DetermineTotalExportFileSize(ArrayList fileList)
        {
            // Sums the existing files of the list into an int, casting each length from long.
            // Missing files count as zero.
            int fileSize = 0;
            foreach (System.String filename in fileList)
            {
                if (File.Exists(filename))
                {
                    FileInfo fileInfo = new FileInfo(filename);
                    fileSize += (int)fileInfo.Length;
                }
            }
            return fileSize;
        }

        /// <summary>
        /// Determines the total size of all data files.
        /// </summary>
        /// <param name="channelFileNames"></param>
        /// <param name="markerFileName"></param>
        /// <returns></returns>
        public int DetermineTotalExportFileSize(ArrayList channelFileNames, System.String markerFileName)
        {
            // Channel files plus the marker file, summed into an int the same way; a missing
            // marker file adds nothing.
            int fileSize = 0;
            foreach (System.String filename in channelFileNames)
            {
                if (File.Exists(filename))
                {
                    FileInfo fileInfo = new FileInfo(filename);
                    fileSize += (int)fileInfo.Length;
                }
            }
            if (File.Exists(markerFileName))
            {
                FileInfo fileInfo = new FileInfo(markerFileName);
                fileSize += (int)fileInfo.Length;
            }
            return fileSize;
        }


        /// <summary>
        /// Creates a list with all channel file names based on the given session.
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public ArrayList GetChannelFileNamesFromSession(Session session)
        {
            // Returns the existing media files in session, recording, track order. A null session
            // or recording list gives an empty list.
            ArrayList resultList = new ArrayList();
            if (session == null)
            {
                return resultList;
            }
            if (session.RecordingList == null)
            {
                return resultList;
            }
            foreach (Recording recording in session.RecordingList)
            {
                foreach (Track track in recording.TrackList)
                {
                    foreach (Media media in track.MediaList)
                    {
                        if (media != null && media.FileName != null && File.Exists(media.FileName))
                        {
                            resultList.Add(media.FileName);
                        }
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Creates a dictionary with archive filenames as the key and all channel filenames for each archive in a list.
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public Dictionary<string, List<string>> GetArchiveFileNamesFromSession(Session session)
        {
            // Builds one entry per recording with an ArchiveFile: its existing media files plus
            // the session file. Recordings without an archive name are left out, and two
            // recordings with the same archive name make Dictionary.Add throw.
            Dictionary<string, List<string>> resultList = new Dictionary<string, List<string>>();
            if (session == null)
            {
                return resultList;
            }
            if (session.RecordingList == null)
            {
                return resultList;
            }
            foreach (Recording recording in session.RecordingList)
            {
                List<string> filenames = new List<string>();
                foreach (Track track in recording.TrackList)
                {
                    foreach (Media media in track.MediaList)
                    {
                        if (media != null && media.FileName != null && File.Exists(media.FileName))
                        {
                            filenames.Add(media.FileName);
                        }
                    }
                }
                // The same session file goes into the list of every recording, if it exists on
                // disk.
                if ( (session.SessionFile != null) && (File.Exists(session.SessionFile)))
                {
                    filenames.Add(session.SessionFile);
                }
                if (recording.ArchiveFile != null)
                {
                    resultList.Add(recording.ArchiveFile, filenames);
                }
            }
            return resultList;
        }

        /// <summary>
        /// Creates a list with all filenames (data and marker files) based on the given session.
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public ArrayList GetFileNamesFromSession(Session session)
        {
            // Like GetChannelFileNamesFromSession, plus the session file at the end. The session
            // file is added without checking that it exists.
            ArrayList resultList = new ArrayList();
            if (session == null)
            {
                return resultList;
            }
            if (session.RecordingList == null)
            {
                return resultList;
            }
            foreach (Recording recording in session.RecordingList)
            {
                foreach (Track track in recording.TrackList)
                {
                    foreach (Media media in track.MediaList)
                    {
                        if (media != null && media.FileName != null && File.Exists(media.FileName))
                        {
                            resultList.Add(media.FileName);
                        }
                    }
                }
            }
            if (session.SessionFile != null)
            {
                resultList.Add(session.SessionFile);
            }
            return resultList;
        }

        /// <summary>
        /// Gets the markerfile name from the given session.
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public string GetMarkerFileNameFromSession(Session session)
        {
            // Returns the session file path, or an empty string for a null session or session
            // file.
            string result = "";
            if (session == null)
            {
                return result;
            }
            if (session.SessionFile != null)
            {
                result = session.SessionFile;
            }
            return result;
        }

        /// <summary>
        /// Exports the given session.
        /// </summary>
        /// <param name="session"></param>
        public void ExportSession(Session session)
        {
            logger.Info("Exporting session ...");
            try
            {
                // The export form is shown modally; its Error, Export, Progress and FtpUpload
                // properties are read after it closes.
                FrmExport frmExport = new FrmExport(this, session);
                frmExport.ShowDialog();
                // An error takes precedence. Only a successful export notifies, with the event of
                // its export type.
                if (frmExport.Error != null)
                {
                    ApplicationError("Error during data files export", frmExport.Error);
                }
                else if (frmExport.Export)
                {
                    logger.Info("Session exported.");
                    string exportInfo = "Finished data export !";
                    Notify("Finished data export", frmExport.Progress, 800, 600);
                    // The user sees the export progress text; the event carries a fixed message,
                    // and FtpUpload selects the FTP or the file copy event name.
                    m_flexPlugInTReX.NotifyEvent(frmExport.FtpUpload ? EVENT_SESSIONEXPORTFTP : EVENT_SESSIONEXPORTFILECOPY, exportInfo, null);
                }
            }
            catch (System.Exception exc)
            {
                // Error occured ! Maybe because the form is no instance anymore in case TReX is exiting ...
                // It doesn't matter...return anyway
                ExceptionError(exc);
            }
        }

        /// <summary>
        /// Swaps a splitter.
        /// </summary>
        /// <param name="spc"></param>
        /// <param name="orientation"></param>
        /// <param name="distance"></param>
        public void SwapSplitter(SplitContainer spc, string orientation, string distance)
        {
            try
            {
                int percent;
                // A failed parse leaves 0 in percent, which the clamp below raises to 10.
                Int32.TryParse(distance, out percent);
                // The requested percentage is clamped to 10..90. A missing or unparsable distance
                // gives 0, which is raised to 10.
                percent = percent < 10 ? 10 : percent > 90 ? 90 : percent;

                // vertical sets Vertical. A null orientation toggles: a horizontal splitter
                // becomes vertical and a vertical one horizontal. Any other string sets
                // Horizontal.
                if ("vertical" == orientation || (orientation==null && spc.Orientation == System.Windows.Forms.Orientation.Horizontal))
                {
                    spc.Orientation = System.Windows.Forms.Orientation.Vertical;
                    // Distance is a share of the dimension being split: width 800 at 25 percent
                    // gives 200.
                    spc.SplitterDistance = (spc.Width * percent) / 100;
                }
                else
                {
                    spc.Orientation = System.Windows.Forms.Orientation.Horizontal;
                    spc.SplitterDistance = (spc.Height * percent) / 100;
                }
            }
            catch
            {}
        }

        /// <summary>
        /// handles the call to notify an user with an error message dialog
        /// </summary>
        /// <param name="exc"></param>
        public void Error(System.Exception exc)
        {
            // Forwards to ExceptionError, so the NotifyErrors rule applies.
            ExceptionError(exc);
        }

        /// <summary>
        /// handles the call to notify an user with an error message dialog
        /// </summary>
        /// <param name="err"></param>
        /// <param name="info"></param>
        public void Error(System.String err, System.String info)
        {
            // Forwards to ApplicationError, with the same logging and NotifyErrors rule.
            ApplicationError(err, info);
        }
    }
}
