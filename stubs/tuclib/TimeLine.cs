// Stand-in for the maker's tuclib UI library: the marker timeline control and its host interface.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace tuclib.src
{
    /// <summary>The host of the timeline and its markers: receives their errors.</summary>
    public interface ITimeLine
    {
        void Error(Exception exc);
        void Error(string err, string info);
    }

    /// <summary>
    /// Layout of the timeline: the axis runs across, or down with the last time on top or at the
    /// bottom.
    /// </summary>
    public enum VIEW_MODE
    {
        HORIZONTAL,
        VERTICAL_LAST_ON_TOP,
        VERTICAL_LAST_ON_BOTTOM
    }

    public enum DOCKING_MODE
    {
        /// <summary>The axis lies at the bottom (or left) edge, the markers stand on it.</summary>
        DOCK_BOTTOM
    }

    public enum USER_MODE
    {
        /// <summary>The user selects nothing on the timeline.</summary>
        MODE_NONE
    }

    public class OnMarkerEditEventArgs : EventArgs
    {
        public OnMarkerEditEventArgs(Marker marker)
        {
            Marker = marker;
        }

        public Marker Marker { get; private set; }
    }

    /// <summary>The marker timeline: a time axis from Minimum to Maximum with the markers of its MarkerList.</summary>
    public class TimeLine : UserControl
    {
        private const int HIT_DISTANCE = 4;     // pixels around a marker line that hit it
        private const int TICK_SPACING = 90;    // minimum pixels between axis labels
        private const int MAX_ZOOM = 1024;
        private static readonly int[] TICK_SECONDS = { 1, 5, 10, 30, 60, 300, 600, 1800, 3600, 7200, 21600, 43200, 86400 };

        private ITimeLine m_iTimeLine;
        private MarkerList m_markerList;
        private MarkerFilterList m_markerFilterList;
        private Dictionary<string, Brush> m_brushes = new Dictionary<string, Brush>();
        private DateTime m_minimum;
        private DateTime m_maximum;
        private int m_zoom = 1;                 // the span shown is the full span divided by this
        private bool m_b_followClock;
        private System.Threading.Timer m_clockTimer;
        private string m_logFile;
        private string m_logElement;
        private readonly object m_logLock = new object();
        private Marker m_draggedMarker;
        private Point m_dragStart;

        public event EventHandler OnMarkerEdit;

        public TimeLine()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            m_minimum = m_maximum = DateTime.Today;
            FontSizeMarker = 10;
            ColorBack = Color.Black;
            ColorOffset = Color.LimeGreen;
            ColorTicks = Color.White;
            ColorZoomBar = Color.Yellow;
            ColorZoomText = Color.Black;
            ColorMarkerName = Color.White;
            TrackBarHeight = 20;
            m_clockTimer = new System.Threading.Timer(OnClock, null, Timeout.Infinite, Timeout.Infinite);
        }

        public void Initialize(ITimeLine iTimeLine)
        {
            m_iTimeLine = iTimeLine;
            m_markerList = new MarkerList(iTimeLine);
        }

        public int FontSizeMarker { get; set; }
        public Color ColorBack { get; set; }
        public Color ColorOffset { get; set; }
        public Color ColorTicks { get; set; }
        public Color ColorZoomBar { get; set; }
        public Color ColorZoomText { get; set; }
        public Color ColorSelection { get; set; }
        public Color ColorMarkerName { get; set; }
        public Color ColorSplit { get; set; }
        public int TrackBarHeight { get; set; }
        public bool ShowMarkerTime { get; set; }
        public bool ShowMarkerTimeOffset { get; set; }
        public bool ShowMarkerInfo { get; set; }
        public bool ShowMarkerType { get; set; }
        public VIEW_MODE ViewMode { get; set; }
        public DOCKING_MODE DockingMode { get; set; }
        public USER_MODE UserMode { get; set; }
        /// <summary>Markers stand at Minimum + their offset, else at their own date and time.</summary>
        public bool UseMarkerOffset { get; set; }
        public bool AllowMarkerMoving { get; set; }
        /// <summary>Draws the current position (Maximum) as a line.</summary>
        public bool ShowOffset { get; set; }

        public DateTime Minimum
        {
            get { return m_minimum; }
            set { m_minimum = value; Redraw(); }
        }

        public DateTime Maximum
        {
            get { return m_maximum; }
            set { m_maximum = value; Redraw(); }
        }

        public MarkerList MarkerList
        {
            get { return m_markerList; }
            set
            {
                m_markerList = value;
                ApplyFilter();
                Redraw();
            }
        }

        public MarkerFilterList MarkerFilterList
        {
            get { return m_markerFilterList; }
            set
            {
                m_markerFilterList = value;
                lock (m_brushes)
                {
                    foreach (string type in m_brushes.Keys)
                        Know(type);
                }
                ApplyFilter();
                Redraw();
            }
        }

        public void ClearBrushTable()
        {
            lock (m_brushes) { m_brushes.Clear(); }
            Redraw();
        }

        public void AddBrush(string markerType, Brush brush)
        {
            lock (m_brushes) { m_brushes[markerType] = brush; }
            Know(markerType);
            Redraw();
        }

        public void MarkerAdd(Marker marker)
        {
            if (marker == null)
                return;
            Know(marker.Type);
            marker.Show = m_markerFilterList == null || m_markerFilterList.IsShown(marker.Type);
            m_markerList.Add(marker);
            Log();
            Redraw();
        }

        /// <summary>Runs the live axis; with b_followClock its end follows the clock.</summary>
        public void Start(bool b_followClock)
        {
            m_b_followClock = b_followClock;
            m_clockTimer.Change(0, 1000);
        }

        public void Stop()
        {
            m_b_followClock = false;
            m_clockTimer.Change(Timeout.Infinite, Timeout.Infinite);
            Redraw();
        }

        /// <summary>Writes the markers to file inside element on every change; (null, null) stops it.</summary>
        public void EnableLogging(string file, string element)
        {
            lock (m_logLock)
            {
                m_logFile = file;
                m_logElement = element;
            }
            Log();
        }

        public void ZoomIn()
        {
            m_zoom = Math.Min(m_zoom * 2, MAX_ZOOM);
            Redraw();
        }

        public void ZoomOut()
        {
            m_zoom = Math.Max(m_zoom / 2, 1);
            Redraw();
        }

        public void ZoomAll()
        {
            m_zoom = 1;
            Redraw();
        }

        /// <summary>Hours (not limited to a day), minutes and seconds: "25:03:09".</summary>
        public static string FormatSpanString(TimeSpan span)
        {
            TimeSpan a = span.Duration();
            return (span < TimeSpan.Zero ? "-" : "") + ((long)a.TotalHours).ToString() + ":" + a.Minutes.ToString("00") + ":" + a.Seconds.ToString("00");
        }

        /// <summary>Reads "h:m:s" with optional fractions of seconds; null or other text gives zero.</summary>
        public static TimeSpan DeFormatSpanString(string text)
        {
            if (text == null)
                return TimeSpan.Zero;
            string s = text.Trim();
            bool b_negative = s.StartsWith("-");
            string[] parts = s.TrimStart('-').Split(':');
            long hours;
            int minutes;
            double seconds;
            if (parts.Length != 3
                || !long.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out hours)
                || !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out minutes)
                || !double.TryParse(parts[2], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out seconds))
                return TimeSpan.Zero;
            TimeSpan span = TimeSpan.FromHours(hours) + TimeSpan.FromMinutes(minutes) + TimeSpan.FromMilliseconds(Math.Round(seconds * 1000));
            return b_negative ? span.Negate() : span;
        }

        /// <summary>"2024-03-07", as the recorder writes dates.</summary>
        public static string FormatDateString(DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>"5:03:09", as the recorder writes times.</summary>
        public static string FormatTimeString(DateTime dateTime)
        {
            return dateTime.ToString("H:mm:ss", CultureInfo.InvariantCulture);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_clockTimer.Dispose();
            base.Dispose(disposing);
        }

        private void Know(string type)
        {
            if (m_markerFilterList != null)
                m_markerFilterList.Know(type);
        }

        private void ApplyFilter()
        {
            if (m_markerList == null)
                return;
            foreach (Marker marker in m_markerList)
            {
                Know(marker.Type);
                marker.Show = m_markerFilterList == null || m_markerFilterList.IsShown(marker.Type);
            }
        }

        private void Log()
        {
            lock (m_logLock)
            {
                if (m_logFile == null || m_markerList == null)
                    return;
                try
                {
                    XmlTextWriter tw = new XmlTextWriter(m_logFile, System.Text.Encoding.UTF8);
                    tw.Formatting = Formatting.Indented;
                    tw.WriteStartElement(m_logElement);
                    m_markerList.Save(tw);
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

        private void OnClock(object state)
        {
            if (m_b_followClock && DateTime.Now > m_minimum)
                m_maximum = DateTime.Now;
            Redraw();
        }

        /// <summary>Repaints; callable from any thread.</summary>
        private void Redraw()
        {
            try
            {
                if (!IsHandleCreated || IsDisposed)
                    return;
                if (InvokeRequired)
                    BeginInvoke((MethodInvoker)Invalidate);
                else
                    Invalidate();
            }
            catch (InvalidOperationException)
            {
                // the handle went away meanwhile
            }
        }

        private bool Vertical
        {
            get { return ViewMode == VIEW_MODE.VERTICAL_LAST_ON_TOP || ViewMode == VIEW_MODE.VERTICAL_LAST_ON_BOTTOM; }
        }

        /// <summary>The area of the axis and the markers, below the zoom bar.</summary>
        private Rectangle AxisArea
        {
            get { return new Rectangle(0, TrackBarHeight, Math.Max(ClientSize.Width, 1), Math.Max(ClientSize.Height - TrackBarHeight, 1)); }
        }

        /// <summary>The part of Minimum..Maximum shown: the latest span / zoom.</summary>
        private void GetWindow(out DateTime start, out DateTime end)
        {
            DateTime min = m_minimum;
            end = m_maximum > min.AddSeconds(1) ? m_maximum : min.AddSeconds(1);
            start = end - TimeSpan.FromTicks((end - min).Ticks / m_zoom);
        }

        private DateTime MarkerTime(Marker marker)
        {
            return UseMarkerOffset ? m_minimum + marker.TimeOffset : marker.DateTime;
        }

        /// <summary>Pixel position of a time along the axis.</summary>
        private int Position(DateTime time, DateTime start, DateTime end)
        {
            Rectangle area = AxisArea;
            double f = (double)(time - start).Ticks / (end - start).Ticks;
            if (!Vertical)
                return area.Left + (int)(f * (area.Width - 1));
            if (ViewMode == VIEW_MODE.VERTICAL_LAST_ON_TOP)
                f = 1 - f;
            return area.Top + (int)(f * (area.Height - 1));
        }

        private DateTime TimeAt(Point point, DateTime start, DateTime end)
        {
            Rectangle area = AxisArea;
            double f = Vertical ? (double)(point.Y - area.Top) / Math.Max(area.Height - 1, 1) : (double)(point.X - area.Left) / Math.Max(area.Width - 1, 1);
            if (ViewMode == VIEW_MODE.VERTICAL_LAST_ON_TOP)
                f = 1 - f;
            f = Math.Max(0, Math.Min(1, f));
            return start + TimeSpan.FromTicks((long)(f * (end - start).Ticks));
        }

        private Marker MarkerAt(Point point)
        {
            if (m_markerList == null)
                return null;
            DateTime start, end;
            GetWindow(out start, out end);
            int pos = Vertical ? point.Y : point.X;
            Marker hit = null;
            int best = HIT_DISTANCE + 1;
            foreach (Marker marker in m_markerList)
            {
                DateTime t = MarkerTime(marker);
                if (!marker.Show || t < start || t > end)
                    continue;
                int distance = Math.Abs(Position(t, start, end) - pos);
                if (distance <= best)
                {
                    best = distance;
                    hit = marker;
                }
            }
            return hit;
        }

        private string Label(Marker marker)
        {
            string label = marker.Name;
            if (ShowMarkerTime)
                label += " " + FormatTimeString(marker.DateTime);
            if (ShowMarkerTimeOffset)
                label += " " + FormatSpanString(marker.TimeOffset);
            if (ShowMarkerInfo && !string.IsNullOrEmpty(marker.Info))
                label += " " + marker.Info;
            if (ShowMarkerType)
                label += " [" + marker.Type + "]";
            return label;
        }

        private string TickLabel(DateTime time)
        {
            return UseMarkerOffset ? FormatSpanString(time - m_minimum) : FormatTimeString(time);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Rectangle area = AxisArea;
            DateTime start, end;
            GetWindow(out start, out end);

            // zoom bar: the part of the full span that is shown
            using (SolidBrush back = new SolidBrush(BackColor))
                g.FillRectangle(back, 0, 0, ClientSize.Width, TrackBarHeight);
            int barWidth = Math.Max(ClientSize.Width / m_zoom, 2);
            using (SolidBrush bar = new SolidBrush(ColorZoomBar))
                g.FillRectangle(bar, ClientSize.Width - barWidth, 2, barWidth, Math.Max(TrackBarHeight - 4, 1));
            using (SolidBrush text = new SolidBrush(ColorZoomText))
                g.DrawString(FormatSpanString(end - start), Font, text, ClientSize.Width - barWidth + 2, 3);

            using (SolidBrush back = new SolidBrush(ColorBack))
                g.FillRectangle(back, area);

            // axis with ticks
            using (Pen tickPen = new Pen(ColorTicks))
            using (SolidBrush tickBrush = new SolidBrush(ColorTicks))
            {
                int length = Vertical ? area.Height : area.Width;
                double seconds = (end - start).TotalSeconds;
                int step = TICK_SECONDS[TICK_SECONDS.Length - 1];
                foreach (int s in TICK_SECONDS)
                {
                    if (seconds / s * TICK_SPACING <= length)
                    {
                        step = s;
                        break;
                    }
                }
                if (Vertical)
                    g.DrawLine(tickPen, area.Left + 1, area.Top, area.Left + 1, area.Bottom);
                else
                    g.DrawLine(tickPen, area.Left, area.Bottom - 1, area.Right, area.Bottom - 1);
                DateTime tick = m_minimum.AddSeconds(Math.Ceiling((start - m_minimum).TotalSeconds / step) * step);
                for (int count = 0; tick <= end && count < 500; tick = tick.AddSeconds(step), count++)
                {
                    int p = Position(tick, start, end);
                    if (Vertical)
                    {
                        g.DrawLine(tickPen, area.Left, p, area.Left + 6, p);
                        g.DrawString(TickLabel(tick), Font, tickBrush, area.Left + 8, p);
                    }
                    else
                    {
                        g.DrawLine(tickPen, p, area.Bottom - 6, p, area.Bottom);
                        g.DrawString(TickLabel(tick), Font, tickBrush, p + 2, area.Bottom - Font.Height - 2);
                    }
                }
            }

            // markers, labels stacked in rows so neighbours do not overlap
            if (m_markerList != null)
            {
                using (Font font = new Font(Font.FontFamily, Math.Max(FontSizeMarker, 1), GraphicsUnit.Pixel))
                using (SolidBrush nameBrush = new SolidBrush(ColorMarkerName))
                using (SolidBrush defaultBrush = new SolidBrush(ColorMarkerName))
                {
                    int rows = Math.Max(1, (area.Height - Font.Height - 4) / (font.Height + 2));
                    int row = 0;
                    foreach (Marker marker in m_markerList)
                    {
                        DateTime t = MarkerTime(marker);
                        if (!marker.Show || t < start || t > end)
                            continue;
                        Brush brush;
                        lock (m_brushes)
                        {
                            if (!m_brushes.TryGetValue(marker.Type ?? "", out brush))
                                brush = defaultBrush;
                            using (Pen pen = new Pen(brush, 2))
                            {
                                int p = Position(t, start, end);
                                if (Vertical)
                                {
                                    g.DrawLine(pen, area.Left, p, area.Right, p);
                                    g.DrawString(Label(marker), font, nameBrush, area.Left + 70, p - font.Height);
                                }
                                else
                                {
                                    g.DrawLine(pen, p, area.Top, p, area.Bottom);
                                    g.DrawString(Label(marker), font, nameBrush, p + 2, area.Top + 2 + (row % rows) * (font.Height + 2));
                                }
                            }
                        }
                        row++;
                    }
                }
            }

            if (ShowOffset)
            {
                using (Pen pen = new Pen(ColorOffset, 2))
                {
                    int p = Position(end, start, end);
                    if (Vertical)
                        g.DrawLine(pen, area.Left, p, area.Right, p);
                    else
                        g.DrawLine(pen, p, area.Top, p, area.Bottom);
                }
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            m_draggedMarker = null;
            Marker marker = MarkerAt(e.Location);
            if (marker != null && OnMarkerEdit != null)
            {
                OnMarkerEdit(this, new OnMarkerEditEventArgs(marker));
                Log();
                Invalidate();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Marker marker = AllowMarkerMoving && e.Button == MouseButtons.Left ? MarkerAt(e.Location) : null;
            m_draggedMarker = marker != null && marker.Movable ? marker : null;
            m_dragStart = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_draggedMarker == null || e.Location == m_dragStart)
                return;
            DateTime start, end;
            GetWindow(out start, out end);
            DateTime t = TimeAt(e.Location, start, end);
            if (UseMarkerOffset)
                m_draggedMarker.TimeOffset = t - m_minimum;
            else
                m_draggedMarker.DateTime = t;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (m_draggedMarker != null && e.Location != m_dragStart)
                Log();
            m_draggedMarker = null;
        }
    }
}
