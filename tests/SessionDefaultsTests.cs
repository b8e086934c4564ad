/*
 * Writes a session file holding only the element nesting of one recording with one bare track. It
 * reads the file back without a recorder and checks that the missing start date and track name
 * come back null. The temp file is deleted afterwards.
 */
using System;
using System.IO;
using Xunit;

namespace TReX.Tests
{
    public class SessionDefaultsTests
    {
        private static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), "trex_session_" + Guid.NewGuid().ToString("N") + extension);
        }

        [Fact]
        public void SessionWithoutOptionalNodes_ReadsTheDefaults()
        {
            string file = TempFile(".txs");
            File.WriteAllText(file, "<sessionlist><session><recordinglist><recording><tracklist><track/></tracklist></recording></recordinglist></session></sessionlist>");

            Session read = new Session(null, file, false);
            Recording back = (Recording)read.RecordingList[0];
            Assert.Null(back.Start.Date);
            Assert.Null(((Track)back.TrackList[0]).Name);
            File.Delete(file);
        }
    }
}
