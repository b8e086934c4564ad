/*
 * Models one recorded session: start and stop timestamps, a duration, user fields, tracks of media
 * files, and markers inherited from SessionItem. The two split methods turn this recording into
 * new recordings added to a list the caller supplies, split either at shown markers or at
 * millisecond selections. SplitFileName derives each piece's media path. Serialize renders the
 * recording, its tracks and, optionally, its markers as indented plain text.
 */
using System;
using System.Xml.Serialization;
using System.IO;

using tuclib.src;

namespace TReX
{
    public class Recording : SessionItem
    {
        private int         m_pauseSubtractSeconds;
        private DateTime    m_startDateTime;
        private DateTime    m_stopDateTime;
        private SessionTimestamp    m_start;
        private SessionTimestamp    m_stop;
        private TimeSpan            m_duration;
        private String              m_durationString;
        private SessionItemList     m_trackList;
        private SessionFieldList    m_fieldList;
        private String[]            m_channelFileList;
        private String              m_archiveFile;

        public int PauseSubtractSeconds
        {
            get { return m_pauseSubtractSeconds;    }
            set { m_pauseSubtractSeconds = value;   }
        }

        public DateTime StartDateTime
        {
            get { return m_startDateTime;   }
            set { m_startDateTime = value;  }
        }

        public DateTime StopDateTime
        {
            get { return m_stopDateTime;    }
            set { m_stopDateTime = value;   }
        }

        public SessionTimestamp Start
        {
            get { return m_start;   }
            set { m_start = value;  }
        }

        public SessionTimestamp Stop
        {
            get { return m_stop;    }
            set { m_stop = value;   }
        }

        public System.TimeSpan Duration
        {
            get { return m_duration;    }
            set { m_duration = value;   }
        }

        public String DurationString
        {
            get { return TimeLine.FormatSpanString(m_duration); }
            // Both accessors go through m_duration. The setter parses the text with TimeLine and
            // flags the item as changed, and the getter formats that same TimeSpan.
            set { m_duration = TimeLine.DeFormatSpanString(value); Changed = true; }
        }

        public SessionItemList TrackList
        {
            get { return m_trackList;   }
            set { m_trackList = value;  }
        }

        public SessionFieldList FieldList
        {
            get { return m_fieldList;   }
            set { m_fieldList = value;  }
        }

        public String[] ChannelFileList
        {
            get { return m_channelFileList;     }
            set { m_channelFileList = value;    }
        }

        public String ArchiveFile
        {
            get { return m_archiveFile; }
            set { m_archiveFile = value;    }
        }


        public Recording(ITimeLine iTimeLine)
            : base(iTimeLine)
        {
            // Start, stop, track list and field list all begin empty rather than null, so
            // Serialize can walk the track list at once. The channel list stays null.
            m_start = new SessionTimestamp();
            m_stop = new SessionTimestamp();
            m_duration = new TimeSpan();
            m_trackList = new SessionItemList(m_iTimeLine, this);
            m_fieldList = new SessionFieldList();
            m_channelFileList = null;
            m_archiveFile = "";
            m_type = "recording";
        }

        /// <summary>
        /// Starts a new recording at each shown marker, in time order, and ends the previous one
        /// there. Returns true unless an exception propagates.
        /// </summary>
        public bool SplitByMarkerList(MarkerList markerList, SessionItemList recordingListTo)
        {
            Recording curRecording;

            try
            {
                // Sorts the caller's marker list in place. The order matters because each new
                // piece closes the one before it.
                markerList.SortByTimeOffset();
                curRecording = null;

                foreach (Marker m in markerList)
                {
                    if (m.Show)
                    {
                        // The piece being closed takes this marker's date and time as its stop and
                        // gets a zero duration. The last piece keeps the empty stop timestamp
                        // created below.
                        if (curRecording != null)
                        {
                            curRecording.Stop.Date = TimeLine.FormatDateString(m.DateTime);
                            curRecording.Stop.Time = TimeLine.FormatTimeString(m.DateTime);
                            curRecording.Duration = new TimeSpan();
                        }

                        curRecording = (Recording)recordingListTo.Add(new Recording(m_iTimeLine));
                        curRecording.Start = new SessionTimestamp();
                        curRecording.Start.Date = TimeLine.FormatDateString(m.DateTime);
                        curRecording.Start.Time = TimeLine.FormatTimeString(m.DateTime);
                        curRecording.Stop = new SessionTimestamp();

                        // Pieces take this recording's field list and track list as they are,
                        // rather than building new ones.
                        curRecording.FieldList = FieldList;
                        curRecording.TrackList = TrackList;
                    }

                    // From the first shown marker onward, every marker, hidden or not, is copied
                    // into the current piece with its original offset. Markers before the first
                    // shown one belong to no piece.
                    if (curRecording != null)
                    {
                        curRecording.MarkerList.Add(m.Type, m.ID, m.Name, m.Info, m.DateTime, m.TimeOffset, false);
                    }
                }

                return true;
            }
            catch (Exception tEx)
            {
                throw tEx;
            }
        }

        /// <summary>
        /// Creates one recording per selection. Each selection's Left and Right are read as
        /// milliseconds from this recording's start.
        /// </summary>
        public bool SplitBySplitList(SplitList splitList, SessionItemList recordingListTo)
        {
            try
            {
                Recording curRecording = null;
                Track curTrack;
                TimeSpan offset = new TimeSpan();

                foreach (Selection sel in splitList)
                {
                    curRecording = (Recording)recordingListTo.Add(new Recording(m_iTimeLine));
                    curRecording.Start = new SessionTimestamp();
                    // Start and stop strings are copied unchanged; only the duration reflects the
                    // selection. For example, Left 30000 and Right 90000 give 60 seconds.
                    curRecording.Start.Date = Start.Date;
                    curRecording.Start.Time = Start.Time;
                    curRecording.Stop = new SessionTimestamp();
                    curRecording.Stop.Date = Stop.Date;
                    curRecording.Stop.Time = Stop.Time;
                    curRecording.Duration = new TimeSpan(0, 0, 0, 0, sel.Right - sel.Left);

                    curRecording.FieldList = FieldList;
                    // A fresh list for each piece, so the tracks added below do not touch this
                    // recording's own tracks.
                    curRecording.TrackList = new SessionItemList(m_iTimeLine, this);

                    foreach (Track track in TrackList)
                    {
                        curTrack = (Track)curRecording.TrackList.Add(new Track(m_iTimeLine, track.Name));
                        // Each source file gets a new media entry named by the selection's start
                        // in whole seconds. Left 30500 gives 30, so C:\rec\a.wav becomes
                        // C:\rec\a.30.wav.
                        foreach (Media media in track.MediaList)
                            curTrack.MediaList.Add(new Media(m_iTimeLine, SplitFileName(media.FileName, sel.Left / 1000)));
                    }

                    foreach (Marker m in MarkerList)
                    {
                        // Keeps markers whose offset falls in the half-open range from Left to
                        // Right, then shifts them to start at zero. A marker at 45 s in a
                        // selection from 30000 to 90000 lands at 15 s.
                        if (m.TimeOffset.TotalSeconds * 1000 >= sel.Left)
                        {
                            if (m.TimeOffset.TotalSeconds * 1000 < sel.Right)
                            {
                                offset = m.TimeOffset - new TimeSpan(0, 0, 0, 0, sel.Left);
                                curRecording.MarkerList.Add(m.Type, m.ID, m.Name, m.Info, m.DateTime, offset, false);
                            }
                        }
                    }
                    curRecording.MarkerList.SortByTimeOffset();
                }

                return true;
            }
            catch (Exception tEx)
            {
                throw tEx;
            }
        }

        /// <summary>
        /// Builds a sibling path with the offset inserted before the extension, or the word split
        /// when the offset is negative. C:\rec\a.wav with -1 gives C:\rec\a.split.wav. FileInfo
        /// throws for a null or empty name.
        /// </summary>
        public static String SplitFileName(String fileName, int offset)
        {
            try
            {
                String outputFilename;

                FileInfo fi = new FileInfo(fileName);
                outputFilename = fi.DirectoryName + "\\" + Path.GetFileNameWithoutExtension(fileName);
                outputFilename += "." + (offset >= 0 ? offset.ToString() : "split");
                outputFilename += Path.GetExtension(fileName);

                return outputFilename;
            }
            catch (Exception tEx)
            {
                throw tEx;
            }
        }

        public String Serialize(bool b_Markers, bool b_relativePaths)
        {
            // Starting from null works because C# string concatenation treats null as empty.
            String str = null;
            try
            {
                str += "  Started  : " + Start.Date + " " + Start.Time + "\r\n";
                str += "  Stopped  : " + Stop.Date + " " + Stop.Time + "\r\n";
                // Duration prints in TimeSpan's own format, such as 00:01:00, not through
                // TimeLine.FormatSpanString.
                str += "  Duration : " + Duration + "\r\n\r\n";

                if (FieldList != null && FieldList.Count > 0)
                {
                    str += "  User fields\r\n\r\n";
                    foreach (SessionField field in FieldList)
                    {
                        str += "    " + field.Name + " = " + field.Value + "\r\n";
                    }
                    str += "\r\n";
                }

                foreach (Track track in TrackList)
                {
                    // Unnamed tracks with no media are left out.
                    if (track.Name != null || track.MediaList.Count > 0)
                    {
                        str += "  Track '" + track.Name + "'\r\n";
                        foreach (Media media in track.MediaList)
                        {
                            // This heading is written before each file, not once per track.
                            str += "    Media files\r\n";
                            str += "      '" + (b_relativePaths ? Path.GetFileName(media.FileName) : media.FileName) + "'\r\n";
                        }
                    }
                }
                str += "\r\n";

                // Markers appear only on request and when the list exists. Each line gives the
                // time of day, the offset from the start, and the name.
                if (b_Markers && MarkerList != null)
                {
                    str += "  Markers\r\n\r\n";
                    foreach (Marker m in MarkerList)
                    {
                        str += "    " + TimeLine.FormatTimeString(m.DateTime) + " " + TimeLine.FormatSpanString(m.TimeOffset) + " " + m.Name + "\r\n";
                    }
                }
                str += "\r\n";

                return str;
            }
            catch (Exception tEx)
            {
                throw tEx;
            }
        }
    }
}
