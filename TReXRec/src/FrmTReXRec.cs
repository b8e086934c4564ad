/*
 * Builds and runs the recorder's audio processing graph from the saved settings. For each input
 * line it adds an input and a router, and for each channel a first level detector, a limiter and a
 * second level detector (the vox detector), with their sliders shown in pnlChannels. It then adds
 * two file outputs per channel and a monitoring output with id 5000. The vox wheels, the monitor
 * combobox and remote requests change that graph while it runs, through the matrix, channel count
 * and slider list kept in m_trex. InitializeAudioMatrix must have run before those handlers can do
 * anything, and DeInitializeAudioMatrix tears the graph and its controls down again.
 */
using System;
using System.Collections;
using System.Management;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Runtime.Remoting;
using FlexInterop;
using FlexPlugIn;
using TReX;
using trex.src;
using tuclib.src;

namespace TReX
{
	public partial class FrmTReXRec : System.Windows.Forms.Form, ISlider, IFlexPlugIn, ITReX, tuclib.src.ITimeLine, tccp.ITCCP, tccp.ITCCP_TCP
	{
		// Per-channel block offsets: router, LD1, limiter, LD2 (block 10*channel+1 onwards)
		private const int BLOCK_ID_LD1 = 1;
		/// <summary>
		/// Channel n (counted from 1 across all lines) has base block 10n+1, so its blocks are
		/// 10n+2 (LD1), 10n+4 (limiter) and 10n+5 (LD2); channel 1 uses 12, 14 and 15.
		/// </summary>
		private const int BLOCK_ID_LIM = 3;
		private const int BLOCK_ID_LD2 = 4;
		/// <summary>
		/// While false, file pre-listening goes through the plug-in's playfilestart event, and the
		/// m_audioMatrixPlayer branches in SwitchMonitor are never taken.
		/// </summary>
		private const bool TODO_USE_OUR_OWN_FILE_READER = false;

		private TReX m_trex;
		private Session m_session;
		private Session m_oldSession;
		private Recording m_recording;
		private Recording m_oldRecording;
		private SessionDefinition m_sessionDefinition;
		private int m_recordingTime;
		private RECORDING_STATE m_recordingState;
		private RECORDING_STATE m_recordingNewState;
		private bool m_b_initializing;
		private bool m_b_starting;
		private bool m_b_firstInstance;
		private System.Threading.Mutex m_instanceMutex;
		private tccp.TCCP_TCP m_tccp;
		private FrmRecordStatus m_frmRecordStatus;
		private FlexPlugInLewis m_lewis;
		private FlexPlugInAudioMatrix m_audioMatrixPlayer;
		private bool m_b_filePreListening;
		private ArrayList m_inputSliderList;

		// VOX
		private int[] m_voxBlocks;
		private int m_voxLevelThreshold;
		private int m_voxPauseTimeThreshold;
		private int m_voxSplitTimeThreshold;
		private bool m_b_voxPause;
		private bool m_b_voxSplit;
		private bool m_b_voxPerChannel;
		private bool m_b_voxHide;

		// Threads and timers
		private System.Threading.ManualResetEvent m_reset;
		private System.Threading.ManualResetEvent m_setNewState;
		private System.Threading.Thread m_recordingThread;
		private System.Threading.Thread m_threadReset;
		private System.Windows.Forms.Timer m_dateTimeTimer;
		private System.Windows.Forms.Timer m_HDTimer;
		private System.Windows.Forms.Timer m_randomRecordingTimer;
		private System.Windows.Forms.Timer m_randomMarkerTimer;
		private System.Windows.Forms.Timer m_recordTimer;
		private System.Windows.Forms.Timer m_pauseTimer;
		private System.Timers.Timer m_prelistenFileTimer;
		private int m_randomMarkerNumber;

		// Recording time keeping (ms)
		private double m_audiofileMS;
		private double m_referenceMS;
		private double m_referenceMSBeforeSplit;
		private DateTime m_referenceTimer;
		private int m_currentOverlapInMiliseconds;
		private bool IsOverlapping { get; set; }
		private bool WeAreRecording { get; set; }
		private bool ExportingInBackground { get; set; }

		// Background export
		private System.Collections.Generic.Dictionary<Guid, SilentExportStatus> m_silentexports;
		internal DateTime m_datetimeLastExport;

		// Settings
		private bool m_b_overwriteCentralsettingfiles;
		private string m_locationCentralsettingsfile;
		private string m_alertmessageCentralsettings;
		private bool m_b_blockMarkerWebPause;
		private bool m_b_blockMarkerWebStop;
		private bool m_b_blockMarkerUserPause;
		private bool m_b_blockMarkerUserStop;
		private bool m_b_blockMarkerTCCPPause;
		private bool m_b_blockMarkerTCCPStop;
		private bool m_b_blockMarkerDefaultPause;
		private bool m_b_blockMarkerDefaultStop;
		private bool m_b_disableRecordingVolume;
		private bool m_b_disableRecordingVolumeWhenRecording;
		private bool m_b_showSessionWizard;
		private bool m_b_showSessionWizardOnStartup;
		private bool m_b_showMicOnEvent;
		private bool m_b_showMicOffEvent;
		private bool m_b_showConfirmationboxOnPauseRecording;
		private bool m_b_showConfirmationboxOnStopRecording;
		private bool m_b_showConfirmationboxOnSplitRecording;
		private int m_overlapWhenSplitting;
		private int m_markerSubstractTime { get { return m_trex.m_markerSubstractTime; } set { m_trex.m_markerSubstractTime = value; } } // kept by TReX, whose SetSubstractTimestampSeconds sets it
		private System.ComponentModel.CancelEventHandler m_cbo_Validating;
		private System.Collections.Generic.Dictionary<string, object> m_sessionFieldDefinitionValues;
		private System.Collections.Generic.Dictionary<string, object> m_channelFieldDefinitionValues;
		private int _voxPanelHeight;

		public FrmTReXRec()
		{
			InitializeComponent();
			m_b_starting = true;
			// m_b_firstInstance is true only when this call created the named mutex, and only that
			// instance writes the IO and APF dump files at the end of InitializeAudioMatrix.
			m_instanceMutex = new System.Threading.Mutex(false, "TReXRecorder", out m_b_firstInstance);
			m_recordTimer = new System.Windows.Forms.Timer();
			// GetTimeOffset adds the time since m_referenceTimer while this timer is enabled, so
			// the 500 ms tick only sets how coarse m_referenceMS itself is.
			m_recordTimer.Interval = 500;
			m_recordTimer.Tick += new EventHandler(m_recordTimer_Tick);
			m_pauseTimer = new System.Windows.Forms.Timer();
			m_pauseTimer.Interval = 1000;
			m_pauseTimer.Tick += new EventHandler(m_pauseTimer_Tick);
		}

		private bool InitializeAudioMatrix()
		{
			logger.Trace("Initializing Audio Matrix");
			try
			{
				// Set while the graph is being rebuilt and cleared only on the successful return
				// below.
				m_b_initializing = true;

				// De-initialize first; then we don't have to worry about which plugins we are creating and can just create all
				if (m_trex.m_audioMatrix != null)
				{
					m_trex.m_audioMatrix.DeInit(false);
					m_trex.m_audioMatrix.Dispose();
					m_trex.m_audioMatrix = null;
				}

				m_trex.m_bitrate = m_trex.m_flexGUI.GetVariableIntValue("bitrate");
				m_trex.m_quality = m_trex.m_flexGUI.GetVariableIntValue("quality");
				m_trex.m_inputs = m_trex.m_flexGUI.GetVariableIntValue("inputCount");
				// Reset to zero because the input loop below adds each line's channels to it, and
				// the outputs and vox block list are sized from the final count.
				m_trex.m_channels = 0;

				// Without a license this is 0, so no graph is built and the method returns false.
				int channelLicenseCount = GetLicensedNumberOfChannels();
				if (channelLicenseCount <= 0)
					return false;

				m_trex.m_frequency = m_trex.m_flexGUI.GetVariableIntValue("sampleFrequency");

				int blockbuffercount = m_trex.m_flexGUI.GetVariableIntValue("blockBufferCount");
				int blockbuffersize = m_trex.m_flexGUI.GetVariableIntValue("blockBufferSize");
				int inputpriority = m_trex.m_flexGUI.GetVariableIntValue("inputPriority");
				int mindsbuffersize = m_trex.m_flexGUI.GetVariableIntValue("inputBuffersize");

				// CheckInputs is called after the settings are read and before any matrix is
				// created, so a failing check leaves m_audioMatrix null.
				if (!CheckInputs())
					return false;


				m_trex.m_audioMatrix = new FlexPlugInAudioMatrix(this);
				m_trex.m_audioMatrix.Init(blockbuffercount, m_trex.m_frequency, 4, blockbuffersize, 1);
				m_trex.m_flexGUI.PlugInRegister(m_trex.m_audioMatrix, "audiomatrix");

				ConfigUpdateRecording();

				// Load APF blocks
				m_trex.m_audioMatrix.ApfBlockInterfaceAdd(1, "apfblockswin32.dll", "apf_ac_cnlrouter_01_getInterface");
				m_trex.m_audioMatrix.ApfBlockInterfaceAdd(2, "apfblockswin32.dll", "apf_ac_cnlrouter_02_getInterface");
				m_trex.m_audioMatrix.ApfBlockInterfaceAdd(3, "apfblockswin32.dll", "apf_ac_leveldetect_01_getInterface");
				m_trex.m_audioMatrix.ApfBlockInterfaceAdd(4, "apfblockswin32.dll", "apf_ac_volume_01_getInterface");
				m_trex.m_audioMatrix.ApfBlockInterfaceAdd(5, "apfblockswin32.dll", "apf_ac_dynamics_04_getInterface");
				m_trex.m_audioMatrix.ApfBlockInterfaceAdd(6, "apfblockswin32.dll", "apf_ac_router_01_getInterface");

				int offsetY = 10;

				m_frmRecordStatus.ClearChannels();

				int objectID = 1001;
				int blockID = 11;

				int nBlocks;
				int i, j;
				string deviceApi;
				string deviceName;
				string deviceIO;
				int apitype;

				int volume;

				bool b_allInputsConfigured = true;

				System.Windows.Forms.GroupBox line;

				int dummy;
				bool b_networkInput;
				string deviceIp;
				int devicePort;

				// The panel is made tall while the group boxes are placed at growing offsets, and
				// is cut back to the height used once the loop is done.
				this.pnlChannels.SetBounds(this.pnlChannels.Location.X, this.pnlChannels.Location.Y, this.pnlChannels.Width, 5000);

				for (i = 1; i <= m_trex.m_inputs; i++)
				{
					// Set once the license cap was reached on an earlier line; every line after
					// that is skipped.
					if (!b_allInputsConfigured)
						break;
					// On failure the error is shown but the loop goes on: nBlocks is 0 then, so
					// the line adds no channels and is left out of the panel.
					if (!GetInputParameters(i, out deviceApi, out b_networkInput, out apitype, out nBlocks, out deviceName, out deviceIO, out deviceIp, out devicePort))
					{
						m_trex.ApplicationError("Error during audio initialization.", "An error occured during the initialization of audio input line " + i.ToString() + "! Please check the selected audio input line.");
					}

					volume = m_trex.m_flexGUI.GetVariableIntValue("inputVolume" + i.ToString());
					// Caps the line at the channels still licensed; e.g. with a cap of 4, 3
					// channels done and a stereo line, nBlocks becomes 1 and the next line stops
					// the loop.
					if (m_trex.m_channels + nBlocks > channelLicenseCount)
					{
						nBlocks = channelLicenseCount - m_trex.m_channels;
						b_allInputsConfigured = false;
					}

					if (nBlocks > 0)
					{
						if (!b_networkInput)
						{	// This configuration has an audio or streaming input card
							// The audio input uses objectID both as its own id and as its link,
							// which the router block of the same id reads from.
							String inputConfigString = "[inputadd idinput=" + objectID + " idlink=" + objectID + " channels=" + nBlocks + " type=audio device=\"" + deviceName + "\" input=\"" + deviceIO + "\" apitype=" + (apitype) + " priority=" + inputpriority + " volume=" + volume + " mindsbuffersize=" + mindsbuffersize + "/]";
							if (!m_trex.m_audioMatrix.IODeSerializeConfiguration(inputConfigString))
							{
								ApplicationErrorWithAudioMatrixConfig("Error during audio initialization.",
									"An error occured during the initialization of analog audio input line " + i.ToString() + "! Please check the selected audio input line. (" + inputConfigString + ")");
								return false;
							}

							// The router of an audio card line is block type 1 with the line's
							// objectID.
							m_trex.m_audioMatrix.ApfDeSerializeConfiguration("[blockadd," + objectID + ",1]");
						}
						else
						{ // add this stream as input
							// A network stream is always one channel and gets the type 6 router
							// instead.
							String streamInputConfigString = "[inputadd idinput=" + objectID + " idlink=" + objectID + " channels=1 type=network"
								+ " ip=" + deviceIp + " port=" + devicePort + " priority=" + inputpriority + "/]";
							if (!m_trex.m_audioMatrix.IODeSerializeConfiguration(streamInputConfigString))
							{
								ApplicationErrorWithAudioMatrixConfig("Error during audio initialization.",
									"An error occured during the initialization of streaming input line " + i.ToString() + "! Please check the selected audio input line. (" + streamInputConfigString + ")");
								return false;
							}

							m_trex.m_audioMatrix.ApfDeSerializeConfiguration("[blockadd," + objectID + ",6]");
						}

						for (j = 0; j < nBlocks; j++)
						{
							// Adds the channel's LD1, limiter and LD2 blocks and gives LD2 the vox
							// thresholds in milliseconds, the units the vox wheel handlers also
							// send.
							m_trex.m_audioMatrix.ApfDeSerializeConfiguration("[blockadd," + (blockID + (j * 10) + BLOCK_ID_LD1) + ",3]" + "[blockadd," + (blockID + (j * 10) + BLOCK_ID_LIM) + ",5]" + "[blockadd," + (blockID + (j * 10) + BLOCK_ID_LD2) + ",3]");
							m_trex.m_audioMatrix.ApfBlockSetParam(blockID + (j * 10) + BLOCK_ID_LD2, "voxLevelThreshold", m_voxLevelThreshold.ToString());
							m_trex.m_audioMatrix.ApfBlockSetParam(blockID + (j * 10) + BLOCK_ID_LD2, "voxSleepTimeThreshold", m_voxPauseTimeThreshold.ToString());
							m_trex.m_audioMatrix.ApfBlockSetParam(blockID + (j * 10) + BLOCK_ID_LD2, "voxOffTimeThreshold", m_voxSplitTimeThreshold.ToString());
						}


						/* Add one groupbox per device */
						line = new System.Windows.Forms.GroupBox();
						line.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
						line.Tag = "ColorPanels";
						line.Text = "Input device " + i + ": ";
						int offsetY1 = -1;
						if (!b_networkInput)
						{
							// Analog audio card
							if (nBlocks == 1)
							{
								line.Text += "Mono analog [";
							}
							else if (nBlocks == 2)
							{
								line.Text += "Stereo analog [";
							}
							else
							{
								line.Text += nBlocks + " channels analog [";
							}
							// An empty or missing input setting stands for the default device.
							if ((deviceApi == null) || ("" == deviceApi))
								line.Text += "default]";
							else
								line.Text += deviceName + ":" + deviceIO + "]";
							
							// The box is 20 px per channel plus 20 px for its caption; any other
							// API type gets 20 px more for the input sensitivity slider, so its
							// channel sliders start at 38 instead of 18.
							if (apitype == 1)
							{
								// Mono: Leave out the mononizing slider
								line.SetBounds(0, offsetY, pnlChannels.Width, 20 + 20 * nBlocks);
								offsetY1 = 18;
							}
							else
							{
								line.SetBounds(0, offsetY, pnlChannels.Width, 40 + 20 * nBlocks);
								/* Collect block indexes for the mononizing slider */
								int[] blockIndexesForMonoSlider = new int[nBlocks];
								for (int blockIndex = 0; blockIndex < nBlocks; blockIndex++)
								{
									blockIndexesForMonoSlider[blockIndex] = blockID + blockIndex * 10 + BLOCK_ID_LD1;
								}
								/* Add an input sensitivity slider for this device */
								m_trex.AddSlider(this, m_inputSliderList, SLIDER_TYPE.BlockIdBased, objectID.ToString(), "inputVolume" + i.ToString(), "Input sensitivity",
									ContentAlignment.MiddleRight, 0, 100, volume, blockIndexesForMonoSlider, line, 2, 18, pnlChannels.Width - 8, m_trex.m_imageControls, SLIDER_WIDTH_NAME, false, false);

								offsetY1 = 38;
							}
						}
						else
						{
							// Stream input device
							line.SetBounds(0, offsetY, pnlChannels.Width, 20 + 20 * nBlocks);
							line.Text += "Mono network stream [" + deviceIp + ":" + devicePort + "]";
							offsetY1 = 18;
						}

						/* Add one slider per channel at this input */
						for (j = 0; j < nBlocks; j++)
						{
							// The channel slider acts on the LD2 block, ranges 0 to 20, and is
							// found later by its limiter block number.
							int[] sliderConfigurations = { blockID + (j * 10) + BLOCK_ID_LD2 };
							String configVariableName = "volume" + (m_trex.m_channels + j + 1).ToString();
							int volumeSavedSetting = m_trex.m_flexGUI.GetVariableIntValue(configVariableName);
							// The slider is keyed by the limiter block ID, but its saved value
							// comes from "volume<n>", where n is the running channel number across
							// all lines counted from 1; the label shows the same number.
							m_trex.AddSlider(this, m_trex.m_channelSliderList,
								SLIDER_TYPE.BlockAndChannelIdBased, (blockID + (j * 10) + BLOCK_ID_LIM).ToString(), configVariableName,
								"Channel " + (m_trex.m_channels + j + 1), ContentAlignment.MiddleRight,
								0, 20, volumeSavedSetting, sliderConfigurations, line, 2, (offsetY1 + (j * 20)), pnlChannels.Width - 8, null, SLIDER_WIDTH_NAME, false, false);
						}

						// Link modules together

						m_trex.m_audioMatrix.ApfBlockLinkAddWithBuffer(objectID, 0, 0, objectID, 1, nBlocks); // Inputs to block router

						pnlChannels.Controls.Add(line);
						// The next box goes 2 px below this one, and the final offset becomes the
						// panel height.
						offsetY = offsetY + line.Height + 2;

						for (j = 0; j < nBlocks; j++)
						{
							// Block router to first level detection (for input graph) and from first LD to limiter 
							m_trex.m_audioMatrix.ApfBlockLinkAddWithBuffer(blockID + (j * 10), objectID, 1, blockID + (j * 10) + BLOCK_ID_LD1, 1, 1);
							m_trex.m_audioMatrix.ApfBlockLinkAddWithBuffer(blockID + (j * 10) + 1, blockID + (j * 10) + BLOCK_ID_LD1, 1, blockID + (j * 10) + BLOCK_ID_LIM, 1, 1);

							// Limiter to second level detection (for output VU-meter)
							m_trex.m_audioMatrix.ApfBlockLinkAddWithBuffer(blockID + (j * 10) + 2, blockID + (j * 10) + BLOCK_ID_LIM, 1, blockID + (j * 10) + BLOCK_ID_LD2, 1, 1);

							// Keep list of channel vu's, so later when the device starts, we can monitor the VU state
							m_frmRecordStatus.AddChannel();
						}

						/* End of object-specific code, adjust context for next object */
						objectID++;
						// Both counters move on only for lines that added channels, so a skipped
						// line uses no objectID and no block numbers.
						blockID += nBlocks * 10;
						m_trex.m_channels += nBlocks;
					}
				}

				// Resize panel so automatically all controls are placed correctly
				pnlChannels.SetBounds(this.pnlChannels.Location.X, this.pnlChannels.Location.Y, this.pnlChannels.Width, offsetY);

				// Linear level meter
				m_trex.m_audioMatrix.ApfDeSerializeConfiguration("[blockadd,20001,4]");
				m_trex.m_audioMatrix.ApfBlockLinkAddWithBuffer(20001, 0, 0, 20001, 1, 1);
				m_trex.m_audioMatrix.ApfBlockLinkAddWithBuffer(20002, 20001, 1, 0, 0, 1);

				// Channel n gets file outputs 100+n and 6000+n, e.g. 101–103 and 6001–6003 for
				// three channels. Both are created with idlink 0 and no filename, and this method
				// sets neither afterwards.
				int outputIdForRecordedAudio = 101;
				int outputIdForUnlimitedRecordedAudio = 6001;

				int mp3priority = m_trex.m_flexGUI.GetVariableIntValue("mp3Priority");
				string fileformat = m_trex.m_flexGUI.GetVariableStringValue("fileFormat");

				string serializeCommand = "";

				// All outputs go into one command string, so a single failing output rejects the
				// whole call, and the error carries the full string.
				for (j = 1; j <= m_trex.m_channels; j++)
				{
					serializeCommand += "[outputadd idoutput=" + outputIdForRecordedAudio + " idlink=0 channels=1 type=file filename=\"\" format=" + fileformat + " bitrate=" + m_trex.m_bitrate + " quality=" + m_trex.m_quality + " priority=" + mp3priority + " resamplerate=16000/]"
						+ "[outputparamset idoutput=" + outputIdForRecordedAudio + " name=offsetrefresh value=1000/]";
					outputIdForRecordedAudio++;

					serializeCommand += "[outputadd idoutput=" + outputIdForUnlimitedRecordedAudio + " idlink=0 channels=1 type=file filename=\"\" format=" + fileformat + " bitrate=" + m_trex.m_bitrate + " quality=" + m_trex.m_quality + " priority=" + mp3priority + " resamplerate=16000/]"
						+ "[outputparamset idoutput=" + outputIdForUnlimitedRecordedAudio + " name=offsetrefresh value=1000/]";
					outputIdForUnlimitedRecordedAudio++;
				}

				if (!m_trex.m_audioMatrix.IODeSerializeConfiguration(serializeCommand))
				{
					ApplicationErrorWithAudioMatrixConfig("Error during audio initialization", "An error occured while adding outputs. (" + serializeCommand + ")");
					return false;
				}

				// Add monitoring line
				string deviceName2 = "";
				string deviceIO2 = "";

				// With no device list the check is skipped and the monitor gets empty device and
				// output names. nBlocks is overwritten here but not read again.
				if ((m_trex.m_deviceList != null) && (!m_trex.m_deviceList.DeFormatLine(false, m_trex.m_flexGUI.GetVariableStringValue("stereoOutLine"), out deviceName2, out deviceIO2, out dummy, out nBlocks)))
				{
					m_trex.ApplicationError("Error during audio initialization.", "An error occured during the initialization of the audio output line for channel monitoring. Please check the selected audio output line.");
					return false;
				}

				volume = m_trex.m_flexGUI.GetVariableIntValue("stereoOutVolume");
				int priority = m_trex.m_flexGUI.GetVariableIntValue("stereoOutPriority");
				int buffersize = m_trex.m_flexGUI.GetVariableIntValue("stereoOutBuffersize");

				// The monitoring output starts on idlink 0. SwitchMonitor later points it at a
				// channel's limiter link, or mutes it.
				serializeCommand = "[outputadd idoutput=5000 idlink=" + 0 + " channels=1 type=audio device=\"" + deviceName2 + "\" output=\"" + deviceIO2 +
					"\" apitype=2 priority=" + priority + " volume=" + volume + " mindsbuffersize=" + buffersize + "/]";

				if (!m_trex.m_audioMatrix.IODeSerializeConfiguration(serializeCommand))
				{
					ApplicationErrorWithAudioMatrixConfig("Error during audio initialization.",
						"An error occured during the initialization of the audio output line for channel monitoring. Please check the selected audio output line. (" + serializeCommand + ")");
					return false;
				}
				m_trex.m_audioMatrix.IODeSerializeConfiguration("[outputbufbehaviour idoutput=5000 min=0 max=90 skip=30 /]");

				// Create an array of all vox blocks, so the user can adjust vox settings while we are recording
				int lastVoxBlockID = 11 + BLOCK_ID_LD2;
				m_voxBlocks = new int[m_trex.m_channels];
				for (int i3 = 0; i3 < m_trex.m_channels; i3++)
				{
					m_voxBlocks[i3] = lastVoxBlockID;
					lastVoxBlockID += 10;
				}

				// Sync saved settings with GUI
				this.wheMonitor.Value = volume;
				this.wheVoxLevel.Value = m_voxLevelThreshold;
				this.wheVoxPause.Value = m_voxPauseTimeThreshold / 1000;
				this.wheVoxSplit.Value = m_voxSplitTimeThreshold / 60000;

				// Only the instance that created the mutex writes the configuration dumps, and
				// only when the logging settings ask for them.
				if (m_b_firstInstance)
				{
					if (m_trex.m_flexGUI.GetVariableBoolValue("loggingIO"))
					{
						m_trex.m_audioMatrix.IOSerializeToFile("trex_recorder_io.cfg");
					}

					if (m_trex.m_flexGUI.GetVariableBoolValue("loggingAPF"))
					{
						m_trex.m_audioMatrix.ApfSerializeToFile("trex_recorder_apf.cfg");
					}
				}

				m_b_initializing = false;
				return true;
			}
			catch (Exception e)
			{
				// Any exception is reported and the method returns false, as the explicit failure
				// paths do.
				m_trex.ExceptionError(e);
			}
			return false;
		}

		/// <summary>
		/// The number of channels the license allows. The demo recorder is limited in recording
		/// time, not in channels, so every license gives the maximum; without one there are none.
		/// </summary>
		private int GetLicensedNumberOfChannels()
		{
			if (m_trex.LicenseApplication == null)
			{
				logger.Warn("No license: no audio channels");
				return 0;
			}
			return TReX.MAX_CHANNELS;
		}

		/// <summary>
		/// Takes the "input<line>" setting apart. A line of the device list gives the device, its
		/// input, the API type and the number of channels; "ip:port" (e.g. "127.0.0.1:5000") is a
		/// mono network stream. deviceApi is the setting itself, empty for the default device.
		/// Returns false, with no channels, when the setting is neither.
		/// </summary>
		private bool GetInputParameters(int line, out string deviceApi, out bool b_networkInput, out int apitype, out int nBlocks, out string deviceName, out string deviceIO, out string deviceIp, out int devicePort)
		{
			// The setting is read before the try, so the out values are all set even if parsing
			// throws.
			deviceApi = m_trex.m_flexGUI.GetVariableStringValue("input" + line.ToString());
			b_networkInput = false;
			apitype = 0;
			nBlocks = 0;
			deviceName = null;
			deviceIO = null;
			deviceIp = null;
			devicePort = 0;
			try
			{
				System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(deviceApi ?? "", @"^\s*(?<ip>\d+\.\d+\.\d+\.\d+):(?<port>\d+)\s*$");
				if (m.Success)
				{
					b_networkInput = true;
					deviceIp = m.Groups["ip"].Value;
					// A port too large for int makes int.Parse throw. The catch then returns false
					// with nBlocks still 0, so the caller skips the line.
					devicePort = int.Parse(m.Groups["port"].Value);
					nBlocks = 1;
					return true;
				}
				// The first argument is true here for an input line. The monitor output uses false
				// at the same call in InitializeAudioMatrix.
				if (m_trex.m_deviceList != null && m_trex.m_deviceList.DeFormatLine(true, deviceApi, out deviceName, out deviceIO, out apitype, out nBlocks))
				{
					return true;
				}
				// Reset because a failed DeFormatLine may have set it through its out parameter,
				// and the caller relies on 0 to skip the line.
				nBlocks = 0;
			}
			catch (Exception e)
			{
				m_trex.ExceptionError(e);
			}
			return false;
		}

		/// <summary>
		/// Reports an audio initialization error with the audio matrix configuration built so far
		/// (its IO and processing block dumps) added to the information.
		/// </summary>
		private void ApplicationErrorWithAudioMatrixConfig(string error, string info)
		{
			try
			{
				// One temporary file holds first the IO dump and then the APF dump. Each is read
				// back before the next call overwrites it.
				string file = Path.GetTempFileName();
				m_trex.m_audioMatrix.IOSerializeToFile(file);
				info += "\r\n\r\nAudio IO configuration:\r\n" + File.ReadAllText(file);
				m_trex.m_audioMatrix.ApfSerializeToFile(file);
				info += "\r\n\r\nAudio processing configuration:\r\n" + File.ReadAllText(file);
				File.Delete(file);
			}
			catch (Exception e)
			{
				logger.ErrorException("The audio matrix configuration could not be added: " + e.Message, e);
			}
			// Called outside the try, so the error is still shown even when the dumps cannot be
			// added.
			m_trex.ApplicationError(error, info);
		}

		private void OnMonitorVolumeChanged(object sender, System.EventArgs e)
		{
			try
			{
				logger.Trace("Monitor volume changed to " + wheMonitor.Value);
				// Only the volume of monitoring output 5000 changes. Mute and link are left as
				// SwitchMonitor set them.
				m_trex.m_audioMatrix.IODeSerializeConfiguration("[outputparamset idoutput=5000 name=volume value=" + wheMonitor.Value + "/]");
			}
			catch (Exception ex)
			{
				m_trex.ExceptionError(ex);
			}
		}

		private void OnVoxLevelChanged(object sender, EventArgs e)
		{
			try
			{
				// Before InitializeAudioMatrix has filled m_voxBlocks the loop throws, and the
				// catch reports it.
				m_voxLevelThreshold = this.wheVoxLevel.Value;
				logger.Trace("Vox level changed to " + m_voxLevelThreshold);
				for (int i = 0; i < m_voxBlocks.Length; i++)
				{
					m_trex.m_audioMatrix.ApfBlockSetParam(m_voxBlocks[i], "voxLevelThreshold", m_voxLevelThreshold.ToString());
				}
			}
			catch (Exception ex)
			{
				m_trex.ExceptionError(ex);
			}
		}

		private void OnVoxPauseChanged(object sender, EventArgs e)
		{
			try
			{
				// The wheel shows seconds and the LD2 blocks take ms, e.g. 5 becomes 5000.
				m_voxPauseTimeThreshold = (this.wheVoxPause.Value * 1000);
				logger.Trace("Vox pause changed to " + m_voxPauseTimeThreshold);
				for (int i = 0; i < m_voxBlocks.Length; i++)
				{
					m_trex.m_audioMatrix.ApfBlockSetParam(m_voxBlocks[i], "voxSleepTimeThreshold", m_voxPauseTimeThreshold.ToString());
				}
			}
			catch (Exception ex)
			{
				m_trex.ExceptionError(ex);
			}
		}

		private void OnVoxSplitChanged(object sender, EventArgs e)
		{
			try
			{
				// The wheel shows minutes, e.g. 2 becomes 120000 ms.
				m_voxSplitTimeThreshold = (this.wheVoxSplit.Value * 60 * 1000);
				logger.Trace("Vox split changed to " + m_voxSplitTimeThreshold);
				for (int i = 0; i < m_voxBlocks.Length; i++)
				{
					m_trex.m_audioMatrix.ApfBlockSetParam(m_voxBlocks[i], "voxOffTimeThreshold", m_voxSplitTimeThreshold.ToString());
				}
			}
			catch (Exception ex)
			{
				m_trex.ExceptionError(ex);
			}
		}

		private void DeInitializeAudioMatrix(bool limitTimeout)
		{
			logger.Trace("Deinitializing audio matrix ...");
			m_b_initializing = true;

			try
			{
				if (m_trex.m_audioMatrix != null)
				{
					// The matrix is stopped before DeInit, and the field is nulled so a later
					// InitializeAudioMatrix does not tear it down twice.
					m_trex.m_audioMatrix.Stop();
					m_trex.m_audioMatrix.DeInit(limitTimeout);
					m_trex.m_audioMatrix.Dispose();
					m_trex.m_audioMatrix = null;
				}

				// Dispose removes each control from Controls, so a copy is enumerated; Clear then
				// empties the panel.
				foreach (Control ctrl in new ArrayList(pnlChannels.Controls))
				{
					ctrl.Dispose();
				}
				pnlChannels.Controls.Clear();
				// The slider lists are emptied together with their controls, so SetSliderValue
				// finds no slider of the old graph.
				m_trex.m_channelSliderList.Clear();
				m_inputSliderList.Clear();
			}
			catch (Exception e)
			{
				m_trex.ExceptionError(e);
			}
			m_b_initializing = false;
		}

		/// <summary>
		/// b_on false mutes the monitor. A positive cnl listens to channel cnl. A negative cnl
		/// pre-listens the first media file of track -cnl of the current recording.
		/// </summary>
		private void SwitchMonitor(bool b_on, int cnl, bool checkActiveRecording, bool notifyNoRecording)
		{
			logger.Trace("Switching monitor; cnl: " + cnl);
			// Stops a pending delayed pre-listen, so an earlier request cannot start playback
			// after this newer one.
			if (this.m_prelistenFileTimer != null && this.m_prelistenFileTimer.Enabled)
			{
				this.m_prelistenFileTimer.Stop();
			}
			try
			{

				if (TODO_USE_OUR_OWN_FILE_READER)
				{
					this.m_audioMatrixPlayer.Stop();
					this.m_audioMatrixPlayer.ResetConfiguration(true, true);
				}

				if (!b_on)
				{	// Turn monitoring off
					m_trex.m_audioMatrix.IODeSerializeConfiguration("[outputparamset idoutput=5000 name=mute value=true/]");
					if (this.m_b_filePreListening)
					{
						// A file pre-listen in progress is stopped as well, and the flag is
						// cleared so the stop event is sent only once.
						m_trex.m_flexPlugInTReX.NotifyEvent("playfilestop", "The playing of the specified file has to be stopped.", null);
						this.m_b_filePreListening = false;
					}
				}
				else
				{	// Turn monitoring on
					if (this.m_b_filePreListening)
					{	// If file pre-listen block is routed by matrix, turn it off
						m_trex.m_flexPlugInTReX.NotifyEvent("playfilestop", "The playing of the specified file has to be stopped.", null);
						this.m_b_filePreListening = false;
					}
					if (cnl > 0)
					{	// Listen to a channel
						int idLink = 10 * cnl + 3; // Factor 10: See InitializeAudioMatrix()

						// E.g. channel 2 gives idlink 23, the link from limiter block 24 to LD2
						// block 25.
						m_trex.m_audioMatrix.IODeSerializeConfiguration("[outputparamset idoutput=5000 name=idlink value="
							+ idLink + "/]");
						m_trex.m_audioMatrix.IODeSerializeConfiguration("[outputparamset idoutput=5000 name=mute value=false/]");
					}
					else
					{	// Listen to a file
						// File entries in the combobox carry the track number negated. It is made
						// positive here and used 1-based below.
						cnl = -cnl;

						// When not recording, this check either returns (with an optional message)
						// or, if it is not asked for, goes on with whatever m_recording holds.
						if (!this.WeAreRecording)
						{
							if (checkActiveRecording)
							{
								if (notifyNoRecording)
								{
									m_trex.ApplicationError("Can't pre-listen the recorded file", "This session isn't being recorded.");
								}
								return;
							}
						}

						// If m_recording is null or the track index is out of range, this throws
						// and the catch reports it.
						Track track = (Track)m_recording.TrackList[cnl - 1];
						String filename;
						if (track.MediaList.Count <= 0)
						{
							return;
						}
						if (track.MediaList.Count > 0)
						{
							// Only the first media file of the track is played, and an empty name
							// ends the request without changing anything.
							filename = ((Media)track.MediaList[0]).FileName;
							if ((filename == null) || ("" == filename))
							{
								return;
							}
						}
						else
						{
							return;
						}

						// Set before playback starts or the delay timer is armed, so a later
						// switch sends playfilestop even while the timer is still pending.
						this.m_b_filePreListening = true;

						if (TODO_USE_OUR_OWN_FILE_READER)
						{
							String pre_listen_audio_file_config = "[inputadd idinput=1 idlink=1 type=file channels=1 filename=\""
								+ filename + "\" priority=0 /]"
								+ "[inputparamset idinput=1 name=blankwhenEOS value=1 /]"
								+ "[outputadd idoutput=2 idlink=1 channels=1 type=audio device=\"\" output=\"\" apitype=2 priority=0 mindsbuffersize=1024 /]";
							this.m_audioMatrixPlayer.ApfBlockLinkAddWithBuffer(1, 0, 0, 0, 0, 1);
							this.m_audioMatrixPlayer.IODeSerializeConfiguration(pre_listen_audio_file_config);
							this.m_audioMatrixPlayer.Start();
						}
						else
						{
							FlexArgList argList = new FlexArgList();
							// The channel monitor is muted while the plug-in plays the file.
							m_trex.m_audioMatrix.IODeSerializeConfiguration("[outputparamset idoutput=5000 name=mute value=true/]");
							argList.Add("filename", filename);

							/* We can exploit that fact that TReX calculates the VU => Play the file
							 * until (nearly) the end. Let's see... */
							double playFromMS = this.m_audiofileMS - 5000;
							if (playFromMS < 0)
							{
								// A new timer is made on each short-file request. An earlier one
								// was already stopped at the top of this method.
								this.m_prelistenFileTimer = new System.Timers.Timer();
								this.m_prelistenFileTimer.Interval = -playFromMS;
								this.m_prelistenFileTimer.Elapsed -=
									new System.Timers.ElapsedEventHandler(m_prelistenFileTimer_Elapsed);
								this.m_prelistenFileTimer.Elapsed +=
									new System.Timers.ElapsedEventHandler(m_prelistenFileTimer_Elapsed);
								this.m_prelistenFileTimer.Start();
								return;
							}
							else
							{
								TimeSpan atLeast5SecondsBeforeEnd = TimeSpan.FromMilliseconds(playFromMS);
								argList.Add("recordinghours", atLeast5SecondsBeforeEnd.Hours.ToString());
								argList.Add("recordingminutes", atLeast5SecondsBeforeEnd.Minutes.ToString());
								argList.Add("recordingseconds", atLeast5SecondsBeforeEnd.Seconds.ToString());
								m_trex.m_flexPlugInTReX.NotifyEvent("playfilestart", "The specified file has to be played.",
									argList);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				m_trex.ExceptionError(e);
			}
		}

		private void m_prelistenFileTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Stopped at once so it fires a single time. Its Elapsed event runs off the UI thread,
			// hence the Invoke below.
			this.m_prelistenFileTimer.Stop();
			if (this.InvokeRequired)
			{
				this.Invoke((EventHandler)((object sender2, EventArgs e2) =>
				{
					PrepareToSwitchMonitor(true, true);
				}));
			}
			else
			{
				PrepareToSwitchMonitor(true, true);
			}
		}

		private void cboOutputChannel_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// checkActiveRecording is true, so picking a file while nothing is recorded gives a
			// message instead of playback.
			this.PrepareToSwitchMonitor(true, true);
		}

		/// <summary>
		/// Checks the state of the combobox controls for channel mixer and eventually starts/stops listening
		/// </summary>
		/// <param name="checkActiveRecording">Switch it on only when we are _currently_ recording</param>
		/// <param name="notifyNoRecording">If we have checkActiveRecording == true and !WeAreRecording, notify the user with an error message</param>
		private void PrepareToSwitchMonitor( bool checkActiveRecording, bool notifyNoRecording )
		{
			logger.Info("User requested to change the outputchannel");
			System.Windows.Forms.ComboBox cbo = this.cboOutputChannel;
			try
			{
				// Entry 0 means monitor off. Every other item carries in its Tag the channel
				// number, or the track number negated for a file.
				if (cbo.SelectedIndex == 0)
				{
					SwitchMonitor(false, 0, checkActiveRecording, notifyNoRecording);
				}
				else
				{
					SwitchMonitor(true, (int)((TaggedItem)cbo.SelectedItem).Tag, checkActiveRecording, notifyNoRecording);
				}
			}
			catch (Exception e)
			{
				m_trex.ExceptionError(e);
			}
		}

		#region IFlexPlugInFunctions

		public bool FlexPlugInError(FlexPlugInBase flexPlugIn, string pluginError, string info)
		{
			// Errors from the FlexPlugInLewis plug-in are dropped silently. The method returns
			// true for every error.
			if (!(flexPlugIn is FlexPlugInLewis))
			{
				m_trex.ApplicationError("Error '" + pluginError + "' in plugin '" + flexPlugIn.Name, info);
			}

			return true;
		}

		#endregion

		#region ITReXFunctions

		/// <summary>
		/// Adds a marker (TCCP, plug-in, VOX and recording events) at the current time and
		/// recording offset. The block-markers settings of its type (Web, User, TCCP; any other
		/// type counts as Default) drop it while the recording pauses or stands still, and the
		/// mic on/off settings drop those events. While a split overlaps and the licence allows
		/// markers, the marker also goes to the old recording, as AddUserMarker does.
		/// </summary>
		public void AddMarker(string type, string id, string name, string info)
		{
			try
			{
				bool b_blockPause;
				bool b_blockStop;
				switch (type)
				{
					case TReX.MARKER_TYPE_WEB: b_blockPause = m_b_blockMarkerWebPause; b_blockStop = m_b_blockMarkerWebStop; break;
					case TReX.MARKER_TYPE_USER: b_blockPause = m_b_blockMarkerUserPause; b_blockStop = m_b_blockMarkerUserStop; break;
					case TReX.MARKER_TYPE_TCCP: b_blockPause = m_b_blockMarkerTCCPPause; b_blockStop = m_b_blockMarkerTCCPStop; break;
					default: b_blockPause = m_b_blockMarkerDefaultPause; b_blockStop = m_b_blockMarkerDefaultStop; break;
				}
				// E.g. a Web marker with web pause blocking set is dropped both in RECORDING_PAUSE
				// and RECORDING_PAUSE_VOX. Mic events are dropped by their own settings, in any
				// state.
				if ((b_blockPause && (m_recordingState == RECORDING_STATE.RECORDING_PAUSE || m_recordingState == RECORDING_STATE.RECORDING_PAUSE_VOX))
					|| (b_blockStop && (m_recordingState == RECORDING_STATE.RECORDING_IDLE || m_recordingState == RECORDING_STATE.RECORDING_STOP))
					|| ("mic:on" == type && !m_b_showMicOnEvent) || ("mic:off" == type && !m_b_showMicOffEvent))
				{
					logger.Trace("Marker '" + name + "' of type " + type + " blocked in state " + m_recordingState);
					return;
				}

				DateTime time = m_trex.GetTime();
				// The main marker gets the offset of the running recording from GetTimeOffset.
				m_trex.AddMarker(type, id, name, info, time, GetTimeOffset());
				if (IsOverlapping && m_oldRecording != null && m_trex.LicenseApplication.MetaData)
				{
					// The old recording's copy is placed at its split point plus the overlap set
					// for this split, not at the new recording's offset.
					m_oldRecording.MarkerList.Add(type, id, name, info, time, TimeSpan.FromMilliseconds(m_referenceMSBeforeSplit + m_currentOverlapInMiliseconds), true);
				}
			}
			catch (Exception e)
			{
				m_trex.ExceptionError(e);
			}
		}

		/// <summary>
		/// Requests of the plug-in and of the web page (setparam): "record" with start, pause, stop
		/// or split drives the recording as the buttons do; "input<n>.volume" and
		/// "channel<n>.volume" set the input sensitivity of line n and the level of channel n.
		/// </summary>
		public void RemoteRequest(string name, string value)
		{
			// The web server and the plug-ins call from their own threads
			if (InvokeRequired)
			{
				// Re-queued on the UI thread and the caller returns at once, so a remote caller
				// never waits for the state change.
				BeginInvoke((MethodInvoker)delegate() { RemoteRequest(name, value); });
				return;
			}
			logger.Info("Remote request: " + name + " = " + value);
			try
			{
				if ("record" == name)
				{
					// Values other than the four listed are ignored.
					switch (value)
					{
						case "start": SetRecordingState(RECORDING_STATE.RECORDING_START); break;
						case "pause": SetRecordingState(RECORDING_STATE.RECORDING_PAUSE); break;
						case "stop":
							// Stop and split store the central settings in the Flex GUI before the
							// recording changes.
							StoreCentralSettingsInFlexGUI();
							SetRecordingState(RECORDING_STATE.RECORDING_STOP);
							break;
						case "split":
							StoreCentralSettingsInFlexGUI();
							SplitRecordingSessionWithOverlap(m_overlapWhenSplitting);
							break;
					}
				}
				// Input n is object 1000 + n; channel n's fader is its limiter block 10 * n + 1 + BLOCK_ID_LIM
				else if (!SetSliderValue(m_inputSliderList, "input", name, value, 1, 1000))
				{
					SetSliderValue(m_trex.m_channelSliderList, "channel", name, value, 10, 1 + BLOCK_ID_LIM);
				}
			}
			catch (Exception e)
			{
				m_trex.ExceptionError(e);
			}
		}

		/// <summary>
		/// The current offset into the recording: the time counted by the record timer plus, while
		/// it runs, the time since its last tick.
		/// </summary>
		public TimeSpan GetTimeOffset()
		{
			double ms = m_referenceMS;
			if (m_recordTimer.Enabled)
			{
				// E.g. with m_referenceMS at 10000 and 300 ms since the last tick this gives 10.3
				// s. When the timer is stopped the counted value is returned as it is.
				ms += (DateTime.Now - m_referenceTimer).TotalMilliseconds;
			}
			return TimeSpan.FromMilliseconds(ms);
		}

		#endregion

		private bool SetSliderValue(System.Collections.ArrayList sliderList, string type, string name, string value, int objectIDMulti, int objectIDOffset)
		{
			try
			{
				// For type "input" the pattern is input(?<input>[0-9]*)\.(?<param>.*). It is not
				// anchored, so the text may appear anywhere in the name.
				string pattern = type + @"(?<" + type + @">[0-9]*)\.(?<param>.*)";
				System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(name, pattern);
				if (m != null && m.Success)
				{
					// An empty number ("input.volume") or one too large for int makes int.Parse
					// throw, and the catch returns false.
					int objectID = int.Parse(m.Groups[type].Value);

					// The number from the name is mapped to the slider key as number ×
					// objectIDMulti + objectIDOffset.
					objectID = objectID * objectIDMulti + objectIDOffset;

					switch (m.Groups["param"].Value)
					{
						case "volume":
							{
								foreach (Slider slider in sliderList)
								{
									// Every slider for that key gets the value. A non-numeric
									// value throws, and the catch returns false.
									if (slider.ControlsObject(objectID.ToString()))
										slider.Value = int.Parse(value);
								}
								// Returns true for any "volume" request on this type, even when no
								// slider has the key, so RemoteRequest does not also try it as a
								// channel.
								return true;
							}
						default:
							break;
					}
				}
			}
			catch (Exception e)
			{
				m_trex.ExceptionError(e);
			}
			return false;
		}
	}
}
