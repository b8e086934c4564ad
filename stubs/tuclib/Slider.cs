// Stand-in for the maker's tuclib UI library: the fader with VU meter of a channel or input.
using System;
using System.Drawing;
using System.Windows.Forms;
using FlexPlugIn;

namespace tuclib.src
{
    /// <summary>The host of the sliders: told when a slider's value changes.</summary>
    public interface ISlider
    {
        void SliderValueChanged(Slider slider, string id);
    }

    /// <summary>
    /// The fader types. Names that mean one type share its value, as RECORDING_STATE's do.
    /// </summary>
    public enum SLIDER_TYPE
    {
        INPUT,
        GAIN,
        DYNAMICS,
        /// <summary>An input's fader, its id the input id.</summary>
        BlockIdBased = INPUT,
        /// <summary>A channel's fader, its id the channel's block.</summary>
        BlockAndChannelIdBased = GAIN
    }

    /// <summary>
    /// A fader row: the text, the value, and a bar to drag with the VU level below it.
    /// It adds itself to its parent.
    /// </summary>
    public class Slider : Control
    {
        private const int HEIGHT = 20;
        private const int WIDTH_VALUE = 32;
        private const int LEVEL_MAXIMUM = 100;

        private ISlider m_iSlider;
        private string m_id;
        private int[] m_level;
        private int m_minimum;
        private int m_maximum;
        private int m_widthText;
        private ContentAlignment m_textAlignment;
        private int m_value;
        private int m_levelValue;
        private bool m_b_showLevel = true;
        private Color m_valueBackColor = Color.Transparent;
        private Color m_valueForeColor;
        private Color m_vuBackColor = Color.Black;
        private RECORDING_STATE m_recordingState = RECORDING_STATE.RECORDING_IDLE;
        private bool m_b_dragging;

        public Slider(ISlider iSlider, FlexPlugInAudioMatrix audioMatrix, FlexPlugInBase plugin, SLIDER_TYPE type, string id, string variableName, Control parent, int x, int y, int width, string text, ContentAlignment textAlignment, int[] level, int minimum, int maximum, Image bgImage, int widthText)
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            m_iSlider = iSlider;
            Type = type;
            m_id = id;
            VariableName = variableName;
            m_level = level ?? new int[0];
            m_minimum = minimum;
            m_maximum = Math.Max(maximum, minimum + 1);
            m_value = minimum;
            m_widthText = widthText;
            m_textAlignment = textAlignment;
            Text = text;
            BackColor = Color.Transparent;
            BackgroundImage = bgImage;
            m_valueForeColor = ForeColor;
            Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            SetBounds(x, y, width, HEIGHT);
            parent.Controls.Add(this);
        }

        public SLIDER_TYPE Type { get; private set; }

        /// <summary>The configuration variable that keeps Value.</summary>
        public string VariableName { get; private set; }

        /// <summary>The fader position, kept within minimum..maximum; a change is told to the host.</summary>
        public int Value
        {
            get { return m_value; }
            set
            {
                int v = Math.Max(m_minimum, Math.Min(m_maximum, value));
                if (v == m_value)
                    return;
                m_value = v;
                Redraw();
                if (m_iSlider != null)
                    m_iSlider.SliderValueChanged(this, m_id);
            }
        }

        /// <summary>The VU level, 0..100.</summary>
        public int Level
        {
            get { return m_levelValue; }
            set { m_levelValue = value; Redraw(); }
        }

        public bool ShowLevel
        {
            get { return m_b_showLevel; }
            set { m_b_showLevel = value; Redraw(); }
        }

        public Color ValueBackColor
        {
            get { return m_valueBackColor; }
            set { m_valueBackColor = value; Redraw(); }
        }

        public Color ValueForeColor
        {
            get { return m_valueForeColor; }
            set { m_valueForeColor = value; Redraw(); }
        }

        public Color VUBackColor
        {
            get { return m_vuBackColor; }
            set { m_vuBackColor = value; Redraw(); }
        }

        /// <summary>Shown as the colour behind the text: red while recording, orange while paused.</summary>
        public RECORDING_STATE RecordingState
        {
            get { return m_recordingState; }
            set { m_recordingState = value; Redraw(); }
        }

        /// <summary>True for the slider's own id or one of the block ids whose level it shows.</summary>
        public bool ControlsObject(string objectId)
        {
            if (objectId == m_id)
                return true;
            foreach (int block in m_level)
            {
                if (block.ToString() == objectId)
                    return true;
            }
            return false;
        }

        private Rectangle BarArea
        {
            get
            {
                int left = m_widthText + WIDTH_VALUE + 4;
                return new Rectangle(left, 2, Math.Max(ClientSize.Width - left - 2, 1), ClientSize.Height - 4);
            }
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

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;

            Color stateColor = Color.Transparent;
            switch (m_recordingState)
            {
                case RECORDING_STATE.RECORDING_START:
                case RECORDING_STATE.RECORDING_RESTART:
                case RECORDING_STATE.RECORDING_RESTART_VOX:
                    stateColor = Color.Red;
                    break;
                case RECORDING_STATE.RECORDING_PAUSE:
                case RECORDING_STATE.RECORDING_PAUSE_VOX:
                    stateColor = Color.Orange;
                    break;
            }
            Rectangle textArea = new Rectangle(0, 0, m_widthText, ClientSize.Height);
            using (SolidBrush brush = new SolidBrush(stateColor))
                g.FillRectangle(brush, textArea);
            TextRenderer.DrawText(g, Text, Font, textArea, ForeColor, Flags(m_textAlignment));

            Rectangle valueArea = new Rectangle(m_widthText + 2, 1, WIDTH_VALUE, ClientSize.Height - 2);
            using (SolidBrush brush = new SolidBrush(m_valueBackColor))
                g.FillRectangle(brush, valueArea);
            TextRenderer.DrawText(g, m_value.ToString(), Font, valueArea, m_valueForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // the fader in the upper part, the VU meter in the lower part
            Rectangle bar = BarArea;
            int faderHeight = m_b_showLevel ? bar.Height / 2 : bar.Height;
            int valueWidth = (int)((long)(m_value - m_minimum) * bar.Width / (m_maximum - m_minimum));
            using (Pen pen = new Pen(ForeColor))
                g.DrawRectangle(pen, bar.Left, bar.Top, bar.Width - 1, faderHeight - 1);
            using (SolidBrush brush = new SolidBrush(ForeColor))
                g.FillRectangle(brush, bar.Left, bar.Top, valueWidth, faderHeight);
            if (m_b_showLevel)
            {
                Rectangle vu = new Rectangle(bar.Left, bar.Top + faderHeight + 1, bar.Width, bar.Height - faderHeight - 1);
                using (SolidBrush brush = new SolidBrush(m_vuBackColor))
                    g.FillRectangle(brush, vu);
                int level = Math.Max(0, Math.Min(LEVEL_MAXIMUM, m_levelValue));
                g.FillRectangle(Brushes.LimeGreen, vu.Left, vu.Top, vu.Width * level / LEVEL_MAXIMUM, vu.Height);
            }
        }

        private static TextFormatFlags Flags(ContentAlignment alignment)
        {
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis;
            if (alignment == ContentAlignment.MiddleRight || alignment == ContentAlignment.TopRight || alignment == ContentAlignment.BottomRight)
                return flags | TextFormatFlags.Right;
            if (alignment == ContentAlignment.MiddleCenter || alignment == ContentAlignment.TopCenter || alignment == ContentAlignment.BottomCenter)
                return flags | TextFormatFlags.HorizontalCenter;
            return flags;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left && e.X >= BarArea.Left)
            {
                m_b_dragging = true;
                SetValueAt(e.X);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_b_dragging)
                SetValueAt(e.X);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            m_b_dragging = false;
        }

        private void SetValueAt(int x)
        {
            Rectangle bar = BarArea;
            Value = m_minimum + (int)Math.Round((double)(x - bar.Left) * (m_maximum - m_minimum) / bar.Width);
        }
    }
}
