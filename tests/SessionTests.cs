/*
 * Checks that a two-recording session survives a save and read, and what its text dump looks like.
 * A second test saves a nested marker tree to XML and compares the exact markup. NewSession builds
 * the fixed data. WithoutFolders strips path prefixes so dumps compare alike wherever the session
 * was read from.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using static TReX.Tests.TestHelpers;

namespace TReX.Tests
{
    /// <summary>
    /// The session items and their lists (saved and read back by Session), and the marker tree
    /// nodes of TReX.cs.
    /// </summary>
    public class SessionTests
    {
        /// <summary>
        /// Two recordings of two tracks, each with one media file, a user field and a marker.
        /// </summary>
        static Session NewSession(TReX trex, string sessionFile)
        {
            Session session = new Session(trex);
            session.SessionFile = sessionFile;
            // Every recording starts at ten o'clock, and recording r stops 10·r minutes later.
            // Recording 2 runs from 10:00 to 10:20 with a duration of 00:20:00, as the dump
            // expects.
            DateTime start = new DateTime(2024, 3, 1, 10, 0, 0);
            for (int r = 1; r <= 2; r++)
            {
                Recording rec = (Recording)session.RecordingList.Add(new Recording(trex));
                rec.StartDateTime = start;
                rec.StopDateTime = start.AddMinutes(10 * r);
                rec.Duration = rec.StopDateTime - rec.StartDateTime;
                rec.Start.Date = rec.Stop.Date = "2024-03-01";
                rec.Start.Time = "10:00:00";
                // Built as "10:" + 10r + ":00", which gives 10:10:00 and 10:20:00.
                rec.Stop.Time = "10:" + (10 * r) + ":00";
                rec.FieldList.Add("room", "Room " + r);
                for (int c = 1; c <= 2; c++)
                {
                    Track track = (Track)rec.TrackList.Add(new Track(trex, "channel" + c));
                    track.MediaList.Add(new Media(trex, "rec" + r + "_ch" + c + ".wav"));
                }
                // The marker lies r minutes after the start with the same offset, so recording 2's
                // prints as 10:02:00 0:02:00.
                rec.MarkerList.Add("User", "1", "start " + r, "info " + r, start.AddMinutes(r), TimeSpan.FromMinutes(r), true);
            }
            return session;
        }

        /// <summary>
        /// Session.Read puts "\" after the session folder, which Mono keeps inside the names: the
        /// texts are compared without folders.
        /// </summary>
        static string WithoutFolders(string text)
        {
            // Removes each run of characters other than whitespace and quotes that ends in a slash
            // or backslash. For example, 'C:\tmp\rec1_ch1.wav' becomes 'rec1_ch1.wav'.
            return Regex.Replace(text, @"[^\s']*[\\/]", "");
        }

        [Fact]
        public void SavedSessionReadsBackAsTheSameSession()
        {
            TReX trex = NewTReX();
            string dir = Path.Combine(Path.GetTempPath(), "trex_session_" + Guid.NewGuid().ToString("N"));
            string file = Path.Combine(dir, "session.txs");
            try
            {
                Session session = NewSession(trex, file);
                // A successful save returns true and clears Changed.
                Assert.True(session.Save());
                Assert.False(session.Changed);

                Session read = new Session(trex, file, true);
                Assert.Equal(2, read.RecordingList.Count);
                // A session read from a file that doesn't exist comes back with no recordings
                // instead of throwing.
                Assert.Empty(new Session(trex, Path.Combine(dir, "missing.txs"), true).RecordingList);
                Assert.Equal(2, ((Recording)read.RecordingList[1]).TrackList.Count);
                Assert.Equal(1, ((Recording)read.RecordingList[1]).MarkerList.Count);
                string text = session.Serialize(true, true);
                // The dumps are compared without folders because the read session's names carry
                // the folder in another form.
                Assert.Equal(WithoutFolders(text), WithoutFolders(read.Serialize(true, true)));

                // The dump opens with the file path and then the first recording's heading, every
                // line ending in CRLF.
                Assert.StartsWith("Session file\r\n\r\n  " + file + "\r\n\r\nRecording 1\r\n\r\n", text);
                Assert.Contains("Recording 2\r\n\r\n"
                    + "  Started  : 2024-03-01 10:00:00\r\n"
                    + "  Stopped  : 2024-03-01 10:20:00\r\n"
                    + "  Duration : 00:20:00\r\n\r\n"
                    + "  User fields\r\n\r\n    room = Room 2\r\n\r\n"
                    + "  Track 'channel1'\r\n    Media files\r\n      'rec2_ch1.wav'\r\n"
                    + "  Track 'channel2'\r\n    Media files\r\n      'rec2_ch2.wav'\r\n\r\n"
                    + "  Markers\r\n\r\n    10:02:00 0:02:00 start 2\r\n\r\n", text);
            }
            finally
            {
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void MarkerTreeNodeListSavesItsMarkersWithOneInfoElementPerPart()
        {
            TReX trex = NewTReX();
            TreeView treeView = new TreeView();
            MarkerTreeContextMenuStrip menu = new MarkerTreeContextMenuStrip(trex, treeView);
            MarkerTreeNodeList list = new MarkerTreeNodeList(menu, treeView.Nodes, "Markers", "10:00:00");
            // Info is saved split at each '@', so "a@@b" gives "a", an empty part and "b", the
            // three info elements expected.
            MarkerTreeNode marker = new MarkerTreeNode(menu, list.Nodes, "User", "7", "start", "a@@b", "10:01:00", "0:01:00");
            MarkerTreeNodeList nested = new MarkerTreeNodeList(menu, list.Nodes, "New marker list", null);
            // With no info and no offset, the inner marker is saved without info elements or a
            // timeoffset attribute.
            new MarkerTreeNode(menu, nested.Nodes, "User", "8", "inner", null, "10:02:00", null);
            // Lists take image 0 and markers image 1.
            Assert.Equal(0, list.ImageIndex);
            Assert.Equal(1, marker.ImageIndex);

            StringWriter sw = new StringWriter();
            XmlTextWriter tw = new XmlTextWriter(sw);
            Assert.True(list.Save(tw));
            // Closing the XML writer flushes it before the StringWriter's text is compared.
            tw.Close();

            // Neither list writes a time attribute, not even the outer one that was given a time.
            Assert.Equal("<markerlist name=\"Markers\"><marker name=\"start\" time=\"10:01:00\" timeoffset=\"0:01:00\" type=\"User\" id=\"7\">"
                + "<info>a</info><info /><info>b</info></marker><markerlist name=\"New marker list\"><marker name=\"inner\" time=\"10:02:00\" type=\"User\" id=\"8\" />"
                + "</markerlist></markerlist>", sw.ToString());
        }
    }
}
