/*
 * Ends an overlapping recording and copies the finished session's files to an SMB share or an FTP
 * server on a background thread. When the overlap timer fires, OverlapTimerContext unpauses the
 * audio-matrix output of each named channel track of the old recording, stamps its stop time and
 * duration, saves the old session and hands the context's file lists to SilentExportSession.
 * SilentExport holds the export settings; Start runs the subclass's ThreadExport on a new thread.
 * The SMB and FTP subclasses can zip files with 7za.exe, total the sizes, try the copy up to 1 +
 * maxretries times, report progress through UpdateExportStatus and release the export lock when
 * they finish.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

using NLog;

using tuclib;
using tuclib.src;


using FlexInterop;
using FlexGUI;
using FlexPlugIn;


using ftp;
using ftpclient;
using tccp;

#endregion

namespace TReX
{
    #region FrmTReXRec

    /// <summary>
    /// Summary description for FrmTReXRec Class.
    /// </summary>
    public partial class FrmTReXRec : System.Windows.Forms.Form, IFlexPlugIn, ITReX, ITimeLine, ISlider, ITCCP, ITCCP_TCP
    {

        #region Properties

        private static int SLIDER_WIDTH_NAME = 120;

        /// <summary>
        /// NLog logger for the form class; the nested OverlapTimerContext logs through it as well,
        /// since a nested class can reach the outer class's private static members.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        /// <summary>
        /// Holds the state one overlap needs: the owning form, the session id to export and the
        /// overlap length. The track and media fields act as loop variables for the timer handler.
        /// </summary>
        private sealed class OverlapContext
        {
            /// <summary>
            /// Overwritten for every channel in OnOverlapTimerElapsed, so after a tick they hold
            /// whatever the last channel with media left in them.
            /// </summary>
            public Track track;
            public Media media;
            /// <summary>
            /// Session id that SilentExportSession receives; the export threads pass it to
            /// UpdateExportStatus on every progress report.
            /// </summary>
            public Guid id;
            public FrmTReXRec form;
            /// <summary>
            /// Overlap length in whole seconds. The handler uses it both for the recording time in
            /// milliseconds and for the duration added to the old recording.
            /// </summary>
            public int overlapSeconds;
        }

        /// <summary>
        /// Binds an OverlapContext to its two Windows Forms timers and to the old session's file
        /// lists, so that OnOverlapTimerElapsed has everything it needs to finish the old recording
        /// when the overlap period ends.
        /// </summary>
        private sealed class OverlapTimerContext
        {
            public OverlapContext overlap;
            /// <summary>
            /// Channel files, marker file and archive map of the old session. They are passed
            /// unchanged to SilentExportSession once the overlap ends.
            /// </summary>
            public ArrayList oldFileNamesToBeExported;
            public string oldMarkerFileNameToBeExported;
            public Dictionary<string, List<string>> oldArchiveNamesToBeExported;
            /// <summary>
            /// Both timers are stopped at the start of the handler, so a single elapsed event
            /// completes the overlap and no second tick repeats it.
            /// </summary>
            public System.Windows.Forms.Timer overlapCounterTimer;
            /// <summary>
            /// Scratch output ids. The handler resets them on every call before it walks the
            /// channels.
            /// </summary>
            public int outputID;
            public int alternateOutputID;
            public System.Windows.Forms.Timer overlapTimer;

            /// <summary>
            /// Runs on the UI thread when the overlap timer ticks. Its order is fixed: stop the
            /// timers, unpause the outputs, stamp the stop time and duration, save the session,
            /// remove the SessionFileMarkers file, clear the overlap flags and only then start the
            /// export, so that the saved session matches what is exported.
            /// </summary>
            public void OnOverlapTimerElapsed(object o, EventArgs e)
            {
                // Stopping both timers first stops the overlap timer from firing this handler
                // again and stops the counter timer from updating during the shutdown.
                overlapTimer.Stop();
                overlapCounterTimer.Stop();

                // Recording time is kept in milliseconds: an overlap of 5 seconds sets 5000.
                overlap.form.m_recordingTime = overlap.overlapSeconds * 1000;

                // Channel i maps to output 100 + i in the normal range and 6000 + i in the
                // alternate range, so channel 3 uses 103 or 6003.
                outputID = 101;
                alternateOutputID = 6001;

                // Channels are numbered from 1 and TrackList is indexed from 0, so TrackList must
                // hold at least m_channels tracks, or the cast indexing throws.
                for (int i = 1; i <= overlap.form.m_trex.m_channels; i++)
                {
                    overlap.track = (Track)overlap.form.m_oldRecording.TrackList[i - 1];
                    // A track is handled only when its name is non-null and non-empty and it has
                    // at least one media item. Other tracks send no commands.
                    if (overlap.track.Name != null && "" != overlap.track.Name && overlap.track.MediaList.Count > 0)
                    {
                        overlap.media = (Media)overlap.track.MediaList[0];
                        // Only the first media item of the track decides which output range is
                        // addressed. Any range other than NORMAL goes to the alternate output
                        // numbers.
                        if (overlap.media.OutputIdRange == Media.OutputRange.NORMAL)
                        {
                            // Each output gets two configuration commands in the same bracketed
                            // syntax: the pause parameter is set to false, then newfilename is set
                            // to a quoted single space.
                            overlap.form.m_trex.m_audioMatrix.IODeSerializeConfiguration("[outputparamset idoutput=" + outputID + " name=pause value=false/]");
                            overlap.form.m_trex.m_audioMatrix.IODeSerializeConfiguration("[outputparamset idoutput=" + outputID + " name=newfilename value=\" \"/]");
                        }
                        else
                        {
                            overlap.form.m_trex.m_audioMatrix.IODeSerializeConfiguration("[outputparamset idoutput=" + alternateOutputID + " name=pause value=false/]");
                            overlap.form.m_trex.m_audioMatrix.IODeSerializeConfiguration("[outputparamset idoutput=" + alternateOutputID + " name=newfilename value=\" \"/]");
                        }
                    }
                    // The ids advance for every channel, skipped tracks included, so each channel
                    // keeps its fixed output number whatever the tracks before it contain.
                    outputID++;
                    alternateOutputID++;
                }

                // Set stop time and duration for inmemory object, so that it gets properly
                // serialized and exported
                overlap.form.m_oldRecording.StopDateTime = DateTime.Now;
                // Stop time comes from the TReX clock string, while StopDateTime just above uses
                // the local system clock.
                overlap.form.m_oldRecording.Stop.Time = overlap.form.m_trex.GetTimeString();
                // Builds the stop date as a zero-padded year-month-day string joined by hyphens,
                // with four year digits and two each for month and day.
                overlap.form.m_oldRecording.Stop.Date = System.DateTime.Today.Year.ToString("0000") + "-" + System.DateTime.Today.Month.ToString("00") + "-" + System.DateTime.Today.Day.ToString("00");
                // Adds the overlap period to the duration already recorded. With 10 seconds of
                // overlap, a duration of 2 minutes becomes 2 minutes 10 seconds.
                overlap.form.m_oldRecording.Duration += new TimeSpan(0, 0, overlap.overlapSeconds);

                // Save session
                logger.Trace("Save the current session");

                // The SessionFileMarkers file is removed only when Save returns true. If the save
                // fails the file stays, but the export below still runs.
                if (overlap.form.m_oldSession.Save())
                {
                    try
                    {
                        // A failed delete is logged and swallowed, so it cannot keep the overlap
                        // flags from being cleared or the export from starting.
                        if (File.Exists(overlap.form.m_oldSession.SessionFileMarkers))
                        {
                            File.Delete(overlap.form.m_oldSession.SessionFileMarkers);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.ErrorException(ex.Message, ex);
                    }

                }

                // The overlap state is cleared before SilentExportSession is called, so the form
                // already counts as not overlapping while the old session's export starts.
                overlap.form.m_currentOverlapInMiliseconds = 0;
                overlap.form.IsOverlapping = false;

                // Export files
                overlap.form.SilentExportSession(overlap.id, oldFileNamesToBeExported, oldMarkerFileNameToBeExported, oldArchiveNamesToBeExported);
            }
        }
    }
    #endregion

    #region SilentExportStatus
    /// <summary>
    /// Summary description for SilentExportStatus Class.
    /// </summary>
    public class SilentExportStatus
    {
        
        #region Constructors
        /// <summary>
        /// Argument order matches the positions that UpdateExportStatus is called with in the
        /// export threads: error flag, exporting flag, total size, completed size, start time.
        /// </summary>
        public SilentExportStatus(bool error, bool exporting, int totalFileSize, int completedFileSize, DateTime startTime)
        {
            m_b_error = error;
            m_b_exporting = exporting;
            m_totalFileSize = totalFileSize;
            m_completedFileSize = completedFileSize;
            m_startTime = startTime;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Error during export indicator
        /// </summary>
        public bool Error
        {
            get { return m_b_error; }
            set { m_b_error = value; }
        }

        /// <summary>
        ///  Progress indicator
        /// </summary>
        public bool Exporting
        {
            get { return m_b_exporting; }
            set { m_b_exporting = value; }
        }

        /// <summary>
        /// Total file size of all files to be exported
        /// </summary>
        public int TotalFileSize
        {
            get { return m_totalFileSize; }
            set { m_totalFileSize = value; }
        }

        /// <summary>
        /// Used file size of all ready exported archives
        /// </summary>
        public int CompletedFileSize
        {
            // The export threads raise this by each copied file's FileInfo.Length, so it counts
            // bytes and resets to 0 at the start of every attempt.
            get { return m_completedFileSize; }
            set { m_completedFileSize = value; }
        }

        /// <summary>
        /// Start time
        /// </summary>
        public DateTime StartTime
        {
            get { return m_startTime; }
            set { m_startTime = value; }
        }
        #endregion

        #region Private fields
        /// <summary>
        /// A finished export is reported as exporting false, with the error flag telling success
        /// from failure. Both size fields are reported as 0 at that point.
        /// </summary>
        private bool m_b_error;                 // Error indicator 
        private bool m_b_exporting;             // Still exporting indicator 
        private int m_totalFileSize;            // Total file size 
        private int m_completedFileSize;        // Completed file size 
        private DateTime m_startTime;           // Start time 
        #endregion
    }
    #endregion

    #region SilentExport
    /// <summary>
    /// Summary description for SilentExport Class.
    /// </summary>
    public class SilentExport
    {
        /// <summary>
        /// Session id attached to every status update this export sends to the form.
        /// </summary>
        protected Guid m_id;
        protected TReX m_trex;
        protected FrmTReXRec m_frmTReXRec;
        protected ArrayList m_channelFileNames;
        protected string m_markerFileName;
        /// <summary>
        /// Maps each archive file name to the list of files that go into it. It is used only when
        /// m_archive is true.
        /// </summary>
        protected Dictionary<string, List<string>> m_archives;
        /// <summary>
        /// Root of the network share. Only the SMB constructor sets it; it stays null for FTP
        /// exports.
        /// </summary>
        protected string m_smbpath;
        protected string m_directory;
        protected string m_ip;
        protected string m_port;
        /// <summary>
        /// FTP command words for making and changing a directory. UploadFilesToFtpServer sends each
        /// one followed by a space and a path part.
        /// </summary>
        protected string m_makedirectorycommand;
        protected string m_changedirectorycommand;
        protected string m_user;
        protected string m_password;
        /// <summary>
        /// Retries beyond the first try: the export makes 1 + m_maxretries attempts.
        /// </summary>
        protected int m_maxretries;
        /// <summary>
        /// When true, the threads zip the files from m_archives and export only those archives;
        /// otherwise they export the channel files and the marker file.
        /// </summary>
        protected bool m_archive;
        /// <summary>
        /// Reference to the running export thread. The threads set it to null under lock(this)
        /// after a finished export or a failed archive step.
        /// </summary>
        protected Thread m_threadExport;
        /// <summary>
        /// Set by Start just before the thread launches, so every status update of one export
        /// carries the same start time.
        /// </summary>
        protected DateTime m_startTime;

        /// <summary>
        /// Constructor for FTP exports: sets the server address, the port as text and the directory
        /// commands, and leaves m_smbpath null.
        /// </summary>
        public SilentExport(Guid id, TReX trex, FrmTReXRec frmTReXRec, ArrayList channelFileNames, string markerFileName, Dictionary<string, List<string>> archives, string directory, string ip, string port, string makedirectorycommand, string changedirectorycommand, string user, string password, int maxretries, bool archive)
        {
            m_id = id;
            m_trex = trex;
            m_frmTReXRec = frmTReXRec;
            m_channelFileNames = channelFileNames;
            m_markerFileName = markerFileName;
            m_archives = archives;
            m_directory = directory;
            m_ip = ip;
            m_port = port;
            m_makedirectorycommand = makedirectorycommand;
            m_changedirectorycommand = changedirectorycommand;
            m_user = user;
            m_password = password;
            m_maxretries = maxretries;
            m_archive = archive;
        }

        /// <summary>
        /// Constructor for SMB exports: sets the share path and leaves the FTP address, port and
        /// command fields null.
        /// </summary>
        public SilentExport(Guid id, TReX trex, FrmTReXRec frmTReXRec, ArrayList channelFileNames, string markerFileName, Dictionary<string, List<string>> archives, string smbpath, string directory, string user, string password, int maxretries, bool archive)
        {
            m_id = id;
            m_trex = trex;
            m_frmTReXRec = frmTReXRec;
            m_channelFileNames = channelFileNames;
            m_markerFileName = markerFileName;
            m_archives = archives;
            m_smbpath = smbpath;
            m_directory = directory;
            m_user = user;
            m_password = password;
            m_maxretries = maxretries;
            m_archive = archive;
        }

        /// <summary>
        /// Thread body that Start runs. Here it is empty, so a plain SilentExport starts a thread
        /// that ends at once without any status update; the subclasses supply the work.
        /// </summary>
        public virtual void ThreadExport(Object param)
        {
        }

        /// <summary>
        /// Runs the export asynchronously and returns at once. Exceptions from creating or starting
        /// the thread are caught here and go no further.
        /// </summary>
        public void Start()
        {
            try
            {
                m_startTime = DateTime.Now;
                // Thread.Start is called without an argument, so ThreadExport receives null for
                // param.
                m_threadExport = new Thread(new ParameterizedThreadStart(ThreadExport));
                m_threadExport.Start();
            }
            catch (Exception)
            {
            }
        }

    }
    #endregion

    #region SilentSMBExport
    /// <summary>
    /// Summary description for SilentSMBExport Class.
    /// </summary>
    public class SilentSMBExport : SilentExport
    {
        /// <summary>
        /// Passes the share path to the SMB form of the base constructor; nothing else is set up
        /// here.
        /// </summary>
        public SilentSMBExport(Guid id, TReX trex, FrmTReXRec frmTReXRec, ArrayList channelFileNames, string markerFileName, Dictionary<string, List<string>> archives, string smbpath, string directory, string user, string password, int maxretries, bool archive) : base(id, trex, frmTReXRec, channelFileNames, markerFileName, archives, smbpath, directory, user, password, maxretries, archive)
        {

        }

        /// <summary>
        /// Runs on the export thread. It creates the optional archives, sizes the export, then
        /// makes up to 1 + m_maxretries copy attempts to the share. It finishes by sending a final
        /// status and releasing the export lock.
        /// </summary>
        public override void ThreadExport(Object param)
        {
            // Collects only the archives that 7za.exe created, in the order of m_archives; they
            // are the files sized and copied in archive mode.
            ArrayList zipFileNames = new ArrayList();
            int usedFileSize = 0;
            int totalFileSize = 0;
            // Update status
            m_frmTReXRec.UpdateExportStatus(m_id, false, true, 0, 0, m_startTime);

            // Create archives
            if (m_archive)
            {
                // Archives are built one after another. The first failure ends the whole export
                // before any copy starts.
                foreach (KeyValuePair<string, List<string>> kvp in m_archives)
                {
                    logger.Trace("Prepare to create ZIP archive " + kvp.Key);

                    // The 7-Zip command line adds files to a zip archive, with every path in
                    // quotes. Key out.zip holding a.wav and b.wav gives: a -tzip "out.zip" "a.wav"
                    // "b.wav".
                    string arguments = "a -tzip";
                    arguments = arguments + " \"" + kvp.Key + "\"";
                    foreach (string filename in kvp.Value)
                    {
                        arguments = arguments + " \"" + filename + "\"";
                    }
                    ProcessStartInfo processInfo = new ProcessStartInfo();
                    processInfo.FileName = "7za.exe";
                    processInfo.Arguments = arguments;
                    processInfo.CreateNoWindow = true;
                    processInfo.UseShellExecute = false;

                    try
                    {
                        logger.Trace("Executing archiver: " + processInfo.FileName + ", arguments: " + processInfo.Arguments);

                        // The thread blocks until the archiver exits. An archive is counted for
                        // export only when the archiver exits with 0; any other exit code ends the
                        // export through the catch below.
                        using (Process proc = Process.Start(processInfo))
                        {
                            proc.WaitForExit();
                            if (proc.ExitCode != 0)
                            {
                                throw new Exception("Archiver exited with code " + proc.ExitCode);
                            }
                        }

                        logger.Info("Successfully created ZIP archive " + kvp.Key);
                        // Recorded only after a zero exit code, so a failed archive never reaches
                        // the size count or the copy.
                        zipFileNames.Add(kvp.Key);
                    }
                    catch (Exception ex)
                    {
                        logger.ErrorException("Failed to create ZIP archive " + kvp.Key + ": " + ex.Message, ex);
                        // Update status
                        m_frmTReXRec.UpdateExportStatus(m_id, true, false, 0, 0, m_startTime);

                        // Free export lock
                        m_frmTReXRec.ReleaseExportLockIfAllowed();

                        // Update status
                        lock (this)
                        {
                            // Clears the thread reference under the instance lock after the error
                            // status and the lock release.
                            m_threadExport = null;
                        }

                        // Exit
                        return;
                    }
                }
            }

            // Errors outside the per-attempt try, such as from sizing, land in the outer catch,
            // which reports an error and releases the lock.
            try
            {
                // Reset file size counters
                usedFileSize = 0;
                totalFileSize = 0;

                // Determine export file size
                
                if (m_archive)
                {
                    // In archive mode the total counts only the created zips, not the channel or
                    // marker files.
                    totalFileSize = m_trex.DetermineTotalExportFileSize(zipFileNames);
                }
                else
                {
                    // In file mode the total covers the channel files and the marker file, which
                    // is exactly the set the copy step sends.
                    totalFileSize = m_trex.DetermineTotalExportFileSize(m_channelFileNames, m_markerFileName);
                }
                // Second status of the run: still exporting, with the known total and nothing
                // copied yet.
                m_frmTReXRec.UpdateExportStatus(m_id, false, true, totalFileSize, usedFileSize, m_startTime);

                // Determine retries
                int maxAttempts = 1 + m_maxretries;

                // Try the export up to maxAttempts times
                bool success = false;
                // With m_maxretries 2 there are up to 3 attempts. A successful attempt stops the
                // loop at the next pass; a negative value runs no attempt and ends in an error
                // status.
                for (int attempt = 1; attempt <= maxAttempts; attempt++)
                {
                    // Break if last export was successfull
                    if (success)
                    {
                        break;
                    }

                    // Reset used size counters
                    usedFileSize = 0;

                    // Update status
                    m_frmTReXRec.UpdateExportStatus(m_id, false, true, totalFileSize, usedFileSize, m_startTime);

                    // Log exceptions
                    logger.Trace("Attempt #" + attempt + " to export to SMB share");
                    try
                    {
                        // Open connection with network folder
                        logger.Trace("Opening connection with network folder " + m_smbpath);
                        // The share is connected anew for each attempt; the catch below
                        // disconnects it, so every retry starts from a fresh connection.
                        PinvokeWindowsNetworking.connectToRemote(m_smbpath, m_user, m_password);
                        logger.Trace("Connection established with network folder " + m_smbpath);

                        // Copy all files in the channelFileNames ArrayList to the SMB share
                        if (m_archive)
                        {
                            // Progress is passed by ref so per-file updates add up across the
                            // calls. Files missing on disk are skipped and not counted.
                            CopyFilesToSMBShare(m_directory, zipFileNames, ref usedFileSize, ref totalFileSize);
                        }
                        else
                        {
                            // Channel files go first and the marker file last, into the same
                            // directory on the share.
                            CopyFilesToSMBShare(m_directory, m_channelFileNames, ref usedFileSize, ref totalFileSize);
                            // Copy marker file to the SMB share
                            CopyFileToSMBShare(m_directory, m_markerFileName, ref usedFileSize, ref totalFileSize);
                        }
                        
                        // Update datetime of last successful export
                        m_frmTReXRec.m_datetimeLastExport = DateTime.Now;

                        // Close connection with network folder
                        logger.Trace("Closing connection with network folder " + m_smbpath);
                        PinvokeWindowsNetworking.disconnectRemote(m_smbpath);

                        // Set export success indicator
                        success = true;

                        logger.Trace("Export attempt #" + attempt + " succeeded");

                        // Waits one second after a successful attempt before the loop checks
                        // success and ends.
                        Thread.Sleep(1000);
                    }
                    catch (Exception ex)
                    {
                        logger.ErrorException("Exception occured during silent SMB export: " + ex.Message, ex);
                        logger.Warn("Export attempt #" + attempt + " failed");
                        // Drops the share connection after any failure inside the attempt so the
                        // next attempt can connect again.
                        PinvokeWindowsNetworking.disconnectRemote(m_smbpath);
                    }
                }

                // The final status always reports sizes of 0; only the error flag tells success
                // from failure.
                if (success)
                {
                    // Update status
                    m_frmTReXRec.UpdateExportStatus(m_id, false, false, 0, 0, m_startTime);
                }
                else
                {
                    // Update status
                    m_frmTReXRec.UpdateExportStatus(m_id, true, false, 0, 0, m_startTime);
                }

                // Release export lock
                m_frmTReXRec.ReleaseExportLockIfAllowed();

                // Update status
                lock (this)
                {
                    // Cleared only on the normal path, after the lock release.
                    m_threadExport = null;
                }
            }
            catch (Exception e)
            {
                // Handles failures outside the retry loop: disconnects the share, reports an
                // error, releases the lock.
                logger.ErrorException("Exception occured during silent SMB export: " + e.Message, e);
                // Disconnect remote
                PinvokeWindowsNetworking.disconnectRemote(m_smbpath);
                // Update status
                m_frmTReXRec.UpdateExportStatus(m_id, true, false, 0, 0, m_startTime);
                // Release export lock
                m_frmTReXRec.ReleaseExportLockIfAllowed();
            }
        }

        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Copies every listed file that exists into m_smbpath\directorytemplate. The target
        /// directory is created when missing and files already there are overwritten. After each
        /// file the byte count grows by its size and the form gets a status update.
        /// </summary>
        private void CopyFilesToSMBShare(string directorytemplate, ArrayList filenames, ref int usedFileSize, ref int totalFileSize)
        {
            foreach (string filename in filenames)
            {
                if (File.Exists(filename))
                {
                    // Copy file to SMB share
                    FileInfo fileInfo = new FileInfo(filename);
                    string destinationdirectory = m_smbpath + "\\" + directorytemplate;
                    // Only the bare file name is kept: with share S, template D and file
                    // C:\rec\ch1.wav the target is S\D\ch1.wav.
                    string destinationfile = m_smbpath + "\\" + directorytemplate + "\\" + fileInfo.Name;

                    logger.Trace("Silently exporting file " + fileInfo.FullName + " to " + destinationfile + " via SMB");

                    // Create remote directory if necessary
                    if (!Directory.Exists(destinationdirectory))
                    {
                        logger.Trace("Creating directory " + destinationdirectory);
                        // CreateDirectory also builds any missing parent folders of a nested
                        // template such as a\b.
                        Directory.CreateDirectory(destinationdirectory);
                    }

                    // Copy file
                    File.Copy(fileInfo.FullName, destinationfile, true);

                    // Update used file size
                    usedFileSize += (int)fileInfo.Length;
                    // The total goes back unchanged; only the completed count moves forward.
                    m_frmTReXRec.UpdateExportStatus(m_id, false, true, totalFileSize, usedFileSize, m_startTime);
                }
            }
        }

        /// <summary>
        /// Wraps one file in a list so it takes the same copy and progress path as the channel
        /// files.
        /// </summary>
        private void CopyFileToSMBShare(string directorytemplate, string filename, ref int usedFileSize, ref int totalFileSize)
        {
            ArrayList filenames = new ArrayList();
            filenames.Add(filename);
            CopyFilesToSMBShare(directorytemplate, filenames, ref usedFileSize, ref totalFileSize);
        }
    }
    
    #endregion

    #region SilentFTPUpload
    
    /// <summary>
    /// Summary description for SilentFTPUpload Class.
    /// </summary>
    public class SilentFTPUpload : SilentExport, IFtpEvent
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Passes address, port and directory commands to the FTP form of the base constructor.
        /// </summary>
        public SilentFTPUpload(Guid id, TReX trex, FrmTReXRec frmTReXRec, ArrayList channelFileNames, string markerFileName, Dictionary<string, List<string>> archives, string directory, string ip, string port, string makedirectorycommand, string changedirectorycommand, string user, string password, int maxretries, bool archive) : base (id, trex, frmTReXRec, channelFileNames, markerFileName, archives, directory, ip, port, makedirectorycommand, changedirectorycommand, user, password, maxretries, archive)
        {

        }

        /// <summary>
        /// FTP counterpart of the SMB thread. It zips optionally, sizes the export, then in each
        /// attempt opens, logs in, uploads and closes. A failed open or login only logs and moves
        /// on to the next attempt, and the connection is closed again after the loop.
        /// </summary>
        public override void ThreadExport(Object param)
        {
            // A single client is reused for all attempts; each attempt opens it again on the same
            // instance.
            FtpClient ftpClient = new FtpClient();
            ArrayList zipFileNames = new ArrayList();
            int usedFileSize = 0;
            int totalFileSize = 0;

            // Update status
            m_frmTReXRec.UpdateExportStatus(m_id, false, true, 0, 0, m_startTime);

            // Create archives
            if (m_archive)
            {
                // Failure handling matches the SMB export: the first archiver error reports an
                // error, releases the lock and returns before any upload.
                foreach (KeyValuePair<string, List<string>> kvp in m_archives)
                {
                    logger.Trace("Prepare to create ZIP archive " + kvp.Key);
                    // Same 7-Zip command line as in the SMB export: add, zip type, then every path
                    // in quotes.
                    string arguments = "a -tzip";
                    arguments = arguments + " \"" + kvp.Key + "\"";
                    foreach (string filename in kvp.Value)
                    {
                        arguments = arguments + " \"" + filename + "\"";
                    }
                    ProcessStartInfo processInfo = new ProcessStartInfo();
                    processInfo.FileName = "7za.exe";
                    processInfo.Arguments = arguments;
                    processInfo.CreateNoWindow = true;
                    processInfo.UseShellExecute = false;

                    try
                    {
                        logger.Trace("Executing archiver: " + processInfo.FileName + ", arguments: " + processInfo.Arguments);
                        // Blocks the export thread until the archiver exits; a nonzero exit code
                        // raises an exception into the catch below.
                        using (Process proc = Process.Start(processInfo))
                        {
                            proc.WaitForExit();
                            if (proc.ExitCode != 0)
                            {
                                throw new Exception("Archiver exited with code " + proc.ExitCode);
                            }
                        }

                        logger.Info("Successfully created ZIP archive " + kvp.Key);
                        zipFileNames.Add(kvp.Key);
                    }
                    catch (Exception e)
                    {
                        logger.ErrorException("Failed to create ZIP archive  " + kvp.Key + ": " + e.Message, e);
                        // Update status
                        m_frmTReXRec.UpdateExportStatus(m_id, true, false, 0, 0, m_startTime);

                        // Free export lock
                        m_frmTReXRec.ReleaseExportLockIfAllowed();

                        // Update status
                        lock (this)
                        {
                            // Cleared under the instance lock before the early return.
                            m_threadExport = null;
                        }

                        // Exit
                        return;
                    }
                }
            }

            // This object is registered as the client's event sink before any connection. Its
            // IFtpEvent handlers below do nothing.
            try
            {
                // Register FTP event
                ftpClient.CatchEvent(this);
                
                // Reset file size counters
                usedFileSize = 0;
                totalFileSize = 0;

                // Determine export file size
                if (m_archive)
                {
                    // Only the zips that were created are sized; the source files are not counted.
                    totalFileSize = m_trex.DetermineTotalExportFileSize(zipFileNames);
                }
                else
                {
                    totalFileSize = m_trex.DetermineTotalExportFileSize(m_channelFileNames, m_markerFileName);
                }
                m_frmTReXRec.UpdateExportStatus(m_id, false, true, totalFileSize, usedFileSize, m_startTime);

                // Determine retries
                int maxAttempts = 1 + m_maxretries;

                // Try the export up to maxAttempts times
                bool success = false;
                // Attempts work as in the SMB export: 1 + m_maxretries tries, ending early after
                // the first success.
                for (int attempt = 1; attempt <= maxAttempts; attempt++)
                {
                    // Break if last export was successfull
                    if (success)
                    {
                        break;
                    }

                    // Reset used size counters
                    usedFileSize = 0;

                    // Update status
                    m_frmTReXRec.UpdateExportStatus(m_id, false, true, totalFileSize, usedFileSize, m_startTime);

                    // Log exceptions
                    logger.Trace("Attempt #" + attempt + " to export to FTP server");
                    try
                    {
                        // Open connection with network folder
                        logger.Trace("Opening connection with FTP server " + m_ip + " on port " + m_port);
                        // The port text is parsed on every attempt; a non-numeric port throws
                        // here, the catch counts that as a failed attempt and the loop retries.
                        FTP_ERR ret = ftpClient.Open(m_ip, Int32.Parse(m_port));
                        // FTP_ERR_ALREADY_OPEN is accepted as well, so a connection left open from
                        // an earlier attempt does not fail this one.
                        if (ret != FTP_ERR.FTP_OK && ret != FTP_ERR.FTP_ERR_ALREADY_OPEN)
                        {
                            logger.Warn("Failed to open connection with FTP server " + m_ip + " on port " + m_port);
                            logger.Warn("Export attempt #" + attempt + " failed");
                        }
                        else
                        {
                            logger.Trace("Connection established with FTP server " + m_ip + " on port " + m_port);

                            // Login
                            logger.Trace("Attempting to login on FTP server " + m_ip + " on port " + m_port + " with username " + m_user);
                            // Any login result other than FTP_OK counts as a failed attempt. The
                            // connection is still closed below.
                            if (ftpClient.Login(m_user, m_password) != FTP_ERR.FTP_OK)
                            {
                                logger.Warn("Failed to login on FTP server " + m_ip + " on port " + m_port + " with username " + m_user);
                                logger.Warn("Export attempt #" + attempt + " failed");
                            }
                            else
                            {
                                logger.Trace("Login succeeded on FTP server " + m_ip + " on port " + m_port + " with username " + m_user);

                                // Copy all files in the channelFileNames ArrayList to the FTP server
                                if (m_archive)
                                {
                                    // In archive mode the directory is created and the zips are
                                    // uploaded in one call.
                                    UploadFilesToFtpServer(ftpClient, m_directory, zipFileNames, ref usedFileSize, ref totalFileSize);
                                }
                                else
                                {
                                    // The channel files and the marker file are two separate
                                    // calls, and each call walks the directory from the root
                                    // again.
                                    UploadFilesToFtpServer(ftpClient, m_directory, m_channelFileNames, ref usedFileSize, ref totalFileSize);
                                    // Copy marker file to the FTP server
                                    UploadFileToFtpServer(ftpClient, m_directory, m_markerFileName, ref usedFileSize, ref totalFileSize);
                                }

                                // Update datetime of last successful export
                                m_frmTReXRec.m_datetimeLastExport = DateTime.Now;

                                // Set export success indicator
                                success = true;

                                logger.Trace("Export attempt #" + attempt + " succeeded");

                                // Waits one second after a successful upload before closing the
                                // connection.
                                Thread.Sleep(1000);
                            }

                            // Close connection with network folder
                            logger.Trace("Closing connection with FTP server " + m_ip + " on port " + m_port);
                            // Runs after both a failed and a successful login, so every opened
                            // connection is closed inside its attempt.
                            ftpClient.Close();
                        }
                    }
                    catch (Exception exc)
                    {
                        logger.ErrorException("Exception occured during silent FTP export: " + exc.Message, exc);
                        logger.Warn("Export attempt #" + attempt + " failed");
                        // Closes the connection only if it is still up, so an exception thrown
                        // before Open succeeded does not lead to a Close on a closed client.
                        if (ftpClient.IsConnected())
                        {
                            ftpClient.Close();
                        }
                    }
                }

                // A final close, guarded by IsConnected, leaves the client disconnected after the
                // loop.
                if (ftpClient.IsConnected())
                {
                    ftpClient.Close();
                }

                // Only the error flag tells success from failure; sizes are reported as 0 in both
                // cases.
                if (success)
                {
                    // Update status
                    m_frmTReXRec.UpdateExportStatus(m_id, false, false, 0, 0, m_startTime);
                }
                else
                {
                    // Update status
                    m_frmTReXRec.UpdateExportStatus(m_id, true, false, 0, 0, m_startTime);
                }

                // Release export lock
                m_frmTReXRec.ReleaseExportLockIfAllowed();

                // Update status
                lock (this)
                {
                    m_threadExport = null;
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("Exception occured during silent FTP export: " + e.Message, e);
                // Outer failure path: close the connection if it is open, report an error and
                // release the export lock.
                if (ftpClient.IsConnected())
                {
                    ftpClient.Close();
                }
                // Update status
                m_frmTReXRec.UpdateExportStatus(m_id, true, false, 0, 0, m_startTime);
                // Release export lock
                m_frmTReXRec.ReleaseExportLockIfAllowed();
            }
        }

        /// <summary>
        /// Builds the remote directory step by step from the root, uploads every listed file that
        /// exists into it under its bare name, then returns to the root. The result of each
        /// directory command is not checked, so a directory that already exists does not stop the
        /// upload.
        /// </summary>
        private void UploadFilesToFtpServer(FtpClient ftpClient, string directorytemplate, ArrayList fileNames, ref int usedFileSize, ref int totalFileSize)
        {
            // Create folder

            logger.Trace("Creating folder " + directorytemplate + " on FTP server " + m_ip + " on port " + m_port);

            // With a blank template no directory is entered, so the files go to whatever directory
            // is current, which is the root after an earlier call.
            if (directorytemplate.Trim().Length > 0)
            {
                char[] delims = new[] { '\\', '/' };
                // Both slash kinds split the template: "a/b\c" gives a, b and c. Empty parts from
                // doubled or edge separators are skipped below.
                string[] directorytemplateparts = directorytemplate.Split(delims); 
                if (directorytemplateparts.Length > 0)
                {
                    // Change directory to root first
                    ftpClient.Command(m_changedirectorycommand + " /", null);

                    foreach (string directorytemplatepart in directorytemplateparts)
                    {
                        // For each part a make-directory and then a change-directory command is
                        // sent, so "a/b" ends in /a/b with both levels created when missing.
                        if (directorytemplatepart != null && directorytemplatepart.Trim().Length > 0)
                        {
                            // Create remote directory if necessary
                            ftpClient.Command(m_makedirectorycommand + " " + directorytemplatepart, null);
                            // Change directory
                            ftpClient.Command(m_changedirectorycommand + " " + directorytemplatepart, null);
                        }
                    }
                }
            }
                

            // Copy all files in the filenames ArrayList to the directory
            foreach (string filename in fileNames)
            {
                // Verify that file exists
                if (File.Exists(filename))
                {
                    FileInfo fileInfo = new FileInfo(filename);

                    // Upload to FTP server
                    logger.Trace("Uploading file " + fileInfo.Name + " to FTP server " + m_ip + " on port " + m_port);

                    // The remote name is the bare local file name, relative to the directory
                    // entered above.
                    ftpClient.Put(fileInfo.Name, fileInfo.FullName);

                    // Update used file size
                    usedFileSize += (int)fileInfo.Length;
                    // The completed count grows by the local file size, as in the SMB copy.
                    m_frmTReXRec.UpdateExportStatus(m_id, false, true, totalFileSize, usedFileSize, m_startTime);
                }
            }

            // Change directory back to root 
            ftpClient.Command(m_changedirectorycommand + " /", null);
        }

        /// <summary>
        /// Wraps one file in a list. The directory walk from the root runs again for this single
        /// file.
        /// </summary>
        private void UploadFileToFtpServer(FtpClient ftpClient, string directorytemplate, string filename, ref int usedFileSize, ref int totalFileSize)
        {
            ArrayList filenames = new ArrayList();
            filenames.Add(filename);
            UploadFilesToFtpServer(ftpClient, directorytemplate, filenames, ref usedFileSize, ref totalFileSize);
        }

        #region IFtpEvent methods
        
        /**<summary>
         * FTP request event
         * exemple:
         * FtpEvent(FTP_REQUEST,"LIST -la /xmp",true)
         * </summary>
         * <param name = "ftp">Ftp reference</param>
         * <param name = "connection">FTP connection</param>
         * <param name = "type">Event type</param>
         * <param name = "info">Event infos</param>
         * <param name = "b_concat">Concat or not infos</param>
         */
        public void FtpEvent(Ftp ftp, FtpConnection connection, FTP_EVENT_TYPE type, string info, bool b_concat)
        {
            // Requests and responses from the client are ignored; the export reads results only
            // from return codes.
            return;
        }

        /**<summary>
          * FTP state change event on connection
          * exemple:
          * FtpCtrlStateChange(Ftp ftp, FtpConnection connection);
          * </summary>
          * <param name = "ftp">Ftp reference</param>
          * <param name = "connection">FTP connection</param>
          */
        public void FtpCtrlStateChange(Ftp ftp, FtpConnection connection)
        {
            // Control-connection state changes are not tracked; IsConnected is queried instead.
            return;
        }

        /**<summary>
          * Data FTP state change event on connection
          * exemple:
          * FtpDataStateChange(Ftp ftp, FtpConnection connection);
          * </summary>
          * <param name = "ftp">Ftp reference</param>
          * <param name = "connection">data FTP connection</param>
          */
        public void FtpDataStateChange(Ftp ftp, FtpConnection connection)
        {
            // Data-connection state changes are ignored.
            return;
        }

        /**<summary>
         * FTP data available event on data connection
         * example:
         * FtpReceivedDataHook(Ftp ftp, FtpConnection connection, Byte[] data, int size);
         * </summary>
         * <param name = "ftp">Ftp reference</param>
         * <param name = "connection">data FTP connection</param>
         * <param name = "data">data array</param>
         * <param name = "size">data array size</param>
         */
        public bool FtpReceivedDataHook(Ftp ftp, FtpConnection connection, Byte[] data, int size)
        {
            // Returns false for every received data block without reading it.
            return false;
        }

        #endregion
    }

    #endregion
}
