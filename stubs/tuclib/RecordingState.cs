// Stand-in for the maker's tuclib UI library: the recording states shared by the recorder and its faders.
namespace tuclib.src
{
    /// <summary>
    /// The recording states. The recorder's files name them in four ways; names that mean
    /// one state share its value, so each reaches the branch of the state it means.
    /// </summary>
    public enum RECORDING_STATE
    {
        RECORDING_IDLE,
        RECORDING_START,
        RECORDING_STOP,
        RECORDING_PAUSE,
        RECORDING_PAUSE_VOX,
        RECORDING_RESTART,
        RECORDING_RESTART_VOX,
        RECORDING_RETAKE,
        STATE_AUTOISOLATE,

        RECORDING_STOPPED = RECORDING_IDLE,
        RS_IDLE = RECORDING_IDLE,
        STATE_IDLE = RECORDING_IDLE,
        RECORDING_STARTING = RECORDING_START,
        RS_RECORDING = RECORDING_START,
        STATE_RECORD = RECORDING_START,
        RECORDING_STOPPING = RECORDING_STOP,
        RS_TO_BE_IDLE = RECORDING_STOP,
        /// <summary>The demo recording limit is reached: the recording stops.</summary>
        STATE_DEMO = RECORDING_STOP,
        RECORDING_PAUSING = RECORDING_PAUSE,
        RS_PAUSING = RECORDING_PAUSE,
        STATE_PAUSE = RECORDING_PAUSE,
        /// <summary>VOX: silence pauses the recording.</summary>
        STATE_WAIT = RECORDING_PAUSE_VOX,
        /// <summary>VOX: speech resumes the recording.</summary>
        STATE_ANALYZE = RECORDING_RESTART_VOX
    }
}
