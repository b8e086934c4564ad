using System;

namespace TReX
{
    /// <summary>
    /// What the TReX library asks of the recorder form that hosts it.
    /// </summary>
    public interface ITReX
    {
        /// <summary>
        /// Adds a marker at the current recording offset; type is "TReX", "TCCP", "User" or the
        /// name of the sender.
        /// </summary>
        void AddMarker(string type, string id, string name, string info);

        /// <summary>
        /// A request from outside the form, e.g. name "record" with value "start", "pause",
        /// "stop" or "split".
        /// </summary>
        void RemoteRequest(string name, string value);

        /// <summary>
        /// The offset of the current recording.
        /// </summary>
        TimeSpan GetTimeOffset();
    }
}
