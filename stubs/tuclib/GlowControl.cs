// Stand-in for the maker's tuclib UI library: the image button with a glow of its back colour.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace tuclib.src
{
    public enum GLOW_STATE
    {
        /// <summary>The glow follows the mouse (and the check of a CheckBox button).</summary>
        IDLE,
        /// <summary>Lit as checked, to show an active state.</summary>
        GLOW_ON,
        /// <summary>Not lit, the glow follows the mouse again.</summary>
        GLOW_OFF
    }

    /// <summary>
    /// An image button: its BackgroundImage (or first ImageList image) over a glow in its
    /// BackColor, whose opacity in percent is TransparancyIdle, TransparancyEntered under the
    /// mouse and TransparancyChecked when checked or GLOW_ON.
    /// </summary>
    public class GlowControl : Control
    {
        private GLOW_STATE m_state = GLOW_STATE.IDLE;
        private bool m_b_entered;
        private bool m_b_checked;

        public GlowControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Transparent;
            TransparancyChecked = 100;
            TransparancyEntered = 50;
        }

        /// <summary>When true a click toggles the button checked.</summary>
        public bool CheckBox { get; set; }
        public ImageList ImageList { get; set; }
        public int TransparancyChecked { get; set; }
        public int TransparancyEntered { get; set; }
        public int TransparancyIdle { get; set; }

        public GLOW_STATE State
        {
            get { return m_state; }
            set { m_state = value; Invalidate(); }
        }

        private int Transparancy
        {
            get
            {
                if (!Enabled)
                    return 0;
                if (m_state == GLOW_STATE.GLOW_ON || (CheckBox && m_b_checked))
                    return TransparancyChecked;
                return m_b_entered ? TransparancyEntered : TransparancyIdle;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // the glow: BackColor's own colour at the opacity of the current state
            int alpha = Math.Max(0, Math.Min(100, Transparancy)) * 255 / 100;
            if (alpha > 0)
            {
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(alpha, BackColor.R, BackColor.G, BackColor.B)))
                    e.Graphics.FillEllipse(brush, ClientRectangle);
                // the image over the glow
                if (BackgroundImage != null)
                    e.Graphics.DrawImage(BackgroundImage, ImageRectangle(BackgroundImage.Size));
            }
            if (ImageList != null && ImageList.Images.Count > 0)
                e.Graphics.DrawImage(ImageList.Images[0], ImageRectangle(ImageList.ImageSize));
            if (!Enabled)
            {
                using (SolidBrush veil = new SolidBrush(Color.FromArgb(140, Parent != null ? Parent.BackColor : SystemColors.Control)))
                    e.Graphics.FillRectangle(veil, ClientRectangle);
            }
        }

        private Rectangle ImageRectangle(Size size)
        {
            if (BackgroundImageLayout == ImageLayout.Stretch || BackgroundImageLayout == ImageLayout.Zoom)
                return ClientRectangle;
            return new Rectangle((Width - size.Width) / 2, (Height - size.Height) / 2, size.Width, size.Height);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            m_b_entered = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            m_b_entered = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            Invalidate();
            base.OnEnabledChanged(e);
        }

        protected override void OnClick(EventArgs e)
        {
            if (CheckBox)
            {
                m_b_checked = !m_b_checked;
                Invalidate();
            }
            base.OnClick(e);
        }
    }
}
