// Stand-in for the maker's tuclib UI library: the markers of the timeline, their list and the marker type filter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace tuclib.src
{
    /// <summary>A single timeline marker.</summary>
    public class Marker
    {
        private ITimeLine m_iTimeLine;

        public Marker(ITimeLine iTimeLine, string type, string id, string name, string info, DateTime dateTime, TimeSpan timeOffset, bool b_movable)
        {
            m_iTimeLine = iTimeLine;
            Type = type;
            ID = id;
            Name = name;
            DefaultName = name;
            Info = info;
            DateTime = dateTime;
            TimeOffset = timeOffset;
            Movable = b_movable;
            Show = true;
        }

        public string Type { get; private set; }
        public string ID { get; private set; }
        public string Name { get; set; }
        public string Info { get; set; }
        /// <summary>The name the marker was made with (Name may be replaced later).</summary>
        public string DefaultName { get; private set; }
        public DateTime DateTime { get; internal set; }
        public TimeSpan TimeOffset { get; internal set; }
        /// <summary>Whether the timeline lets the user drag this marker (with AllowMarkerMoving).</summary>
        public bool Movable { get; private set; }
        /// <summary>Whether the marker filter shows this marker's type.</summary>
        public bool Show { get; internal set; }
    }

    /// <summary>The markers of a recording, or the ones shown on the timeline.</summary>
    public class MarkerList : IEnumerable<Marker>
    {
        private const string XPATH_MARKER = "marker";

        private ITimeLine m_iTimeLine;
        private List<Marker> m_markers = new List<Marker>();
        private readonly object m_lock = new object();

        public MarkerList(ITimeLine iTimeLine)
        {
            m_iTimeLine = iTimeLine;
        }

        public int Count
        {
            get { lock (m_lock) { return m_markers.Count; } }
        }

        public void Add(Marker marker)
        {
            lock (m_lock) { m_markers.Add(marker); }
        }

        public Marker Add(string type, string id, string name, string info, DateTime dateTime, TimeSpan timeOffset, bool b_movable)
        {
            Marker marker = new Marker(m_iTimeLine, type, id, name, info, dateTime, timeOffset, b_movable);
            Add(marker);
            return marker;
        }

        public void Remove(Marker marker)
        {
            lock (m_lock) { m_markers.Remove(marker); }
        }

        public void SortByTimeOffset()
        {
            // OrderBy is stable, so markers at the same offset keep their order.
            lock (m_lock) { m_markers = m_markers.OrderBy(m => m.TimeOffset).ToList(); }
        }

        /// <summary>Enumerates a copy, so markers may be added meanwhile from other threads.</summary>
        public IEnumerator<Marker> GetEnumerator()
        {
            Marker[] markers;
            lock (m_lock) { markers = m_markers.ToArray(); }
            return ((IEnumerable<Marker>)markers).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>Writes the markers; the caller has opened the enclosing markerlist element.</summary>
        public void Save(XmlTextWriter tw)
        {
            foreach (Marker marker in this)
            {
                tw.WriteStartElement(XPATH_MARKER);
                tw.WriteAttributeString("type", marker.Type);
                if (marker.ID != null)
                    tw.WriteAttributeString("id", marker.ID);
                tw.WriteAttributeString("date", TimeLine.FormatDateString(marker.DateTime));
                tw.WriteAttributeString("time", TimeLine.FormatTimeString(marker.DateTime) + "." + marker.DateTime.Millisecond.ToString("000"));
                tw.WriteAttributeString("timeoffset", TimeLine.FormatSpanString(marker.TimeOffset) + "." + Math.Abs(marker.TimeOffset.Milliseconds).ToString("000"));
                tw.WriteAttributeString("movable", marker.Movable.ToString());
                if (marker.Name != null)
                    tw.WriteElementString("name", marker.Name);
                if (marker.Info != null)
                    tw.WriteElementString("info", marker.Info);
                tw.WriteEndElement();
            }
        }

        /// <summary>Adds the markers below the markerlist node the iterator stands on.</summary>
        public void Read(XPathNodeIterator iterator)
        {
            try
            {
                XPathNodeIterator iterMarker = iterator.Current.Select(XPATH_MARKER);
                while (iterMarker.MoveNext())
                {
                    XPathNavigator nav = iterMarker.Current;
                    DateTime dateTime = DateTime.ParseExact(nav.GetAttribute("date", "") + " " + nav.GetAttribute("time", ""), "yyyy-MM-dd H:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
                    string id = nav.GetAttribute("id", "");
                    Add(nav.GetAttribute("type", ""), id == "" ? null : id, GetElement(nav, "name"), GetElement(nav, "info"),
                        dateTime, TimeLine.DeFormatSpanString(nav.GetAttribute("timeoffset", "")), nav.GetAttribute("movable", "") != bool.FalseString);
                }
            }
            catch (Exception exc)
            {
                if (m_iTimeLine != null)
                    m_iTimeLine.Error(exc);
            }
        }

        private static string GetElement(XPathNavigator nav, string name)
        {
            XPathNavigator child = nav.SelectSingleNode(name);
            return child == null ? null : child.Value;
        }
    }

    /// <summary>Which marker types the timeline shows; unknown types are shown.</summary>
    public class MarkerFilterList
    {
        private ITimeLine m_iTimeLine;
        // type -> shown, in the order the types became known
        private Dictionary<string, bool> m_shown = new Dictionary<string, bool>();
        private List<string> m_types = new List<string>();

        public MarkerFilterList(ITimeLine iTimeLine)
        {
            m_iTimeLine = iTimeLine;
        }

        /// <summary>The known marker types: those read from the file and those seen on the timeline.</summary>
        public IEnumerable<string> Types
        {
            get { lock (m_shown) { return m_types.ToArray(); } }
        }

        public bool IsShown(string type)
        {
            bool shown;
            lock (m_shown) { return type == null || !m_shown.TryGetValue(type, out shown) || shown; }
        }

        public void SetShown(string type, bool shown)
        {
            lock (m_shown)
            {
                if (!m_shown.ContainsKey(type))
                    m_types.Add(type);
                m_shown[type] = shown;
            }
        }

        /// <summary>Makes a type known (shown) if it is not yet.</summary>
        internal void Know(string type)
        {
            lock (m_shown)
            {
                if (type != null && !m_shown.ContainsKey(type))
                    SetShown(type, true);
            }
        }

        /// <summary>Reads the filter; a missing file leaves every type shown.</summary>
        public void Read(string file)
        {
            try
            {
                if (!File.Exists(file))
                    return;
                XPathNodeIterator iter = new XPathDocument(file).CreateNavigator().Select("/markerfilterlist/filter");
                while (iter.MoveNext())
                    SetShown(iter.Current.GetAttribute("type", ""), iter.Current.GetAttribute("show", "") != bool.FalseString);
            }
            catch (Exception exc)
            {
                if (m_iTimeLine != null)
                    m_iTimeLine.Error(exc);
            }
        }

        public void Save(string file)
        {
            try
            {
                XmlTextWriter tw = new XmlTextWriter(file, System.Text.Encoding.UTF8);
                tw.Formatting = Formatting.Indented;
                tw.WriteStartDocument();
                tw.WriteStartElement("markerfilterlist");
                foreach (string type in Types)
                {
                    tw.WriteStartElement("filter");
                    tw.WriteAttributeString("type", type);
                    tw.WriteAttributeString("show", IsShown(type).ToString());
                    tw.WriteEndElement();
                }
                tw.WriteEndElement();
                tw.Close();
            }
            catch (Exception exc)
            {
                if (m_iTimeLine != null)
                    m_iTimeLine.Error(exc);
            }
        }
    }

    /// <summary>Timeline selections at which a recording is split.</summary>
    public class SplitList : List<Selection>
    {
    }

    /// <summary>A selection on the timeline, in milliseconds.</summary>
    public class Selection
    {
        public int Left { get; set; }
        public int Right { get; set; }
    }
}
