/*
 * A WinForms control that shows an integer between Minimum and Maximum, either as a wheel (a
 * rotated image or a pie) or as a slider, and lets the user change it by dragging sideways.
 * Pressing a mouse button stores the pointer x and the current value. Each move while the button
 * is held turns the horizontal offset into a clamped new value, raises OnAudioControlValueChanged
 * and repaints. Every property setter calls Invalidate, so Wheel_Paint always redraws from the
 * current fields, using the pens that ValueForeColor builds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace trex.src {
    public class AudioControl : UserControl {

        private int m_minimum = 0;
        public int Minimum { get { return m_minimum; } set { m_minimum = value; Invalidate(); } }

        private int m_maximum = 10;
        public int Maximum { get { return m_maximum; } set { m_maximum = value; Invalidate(); } }

        private int m_minimumAngle = 0;
        public int MinimumAngle { get { return m_minimumAngle; } set { m_minimumAngle = value; Invalidate(); } }

        private int m_maximumAngle = 360;
        public int MaximumAngle { get { return m_maximumAngle; } set { m_maximumAngle = value; Invalidate(); } }

        private int m_value = 0;
        public int Value {
            get { return m_value; }
            // The setter does not clamp to Minimum..Maximum, and it raises the change event on
            // every assignment, even when the value is the same.
            set {
                m_value = value;
                WheelValueChanged();
                Invalidate();
            }
        }

        /// <summary>
        /// The pointer x and the value captured at mouse down; a drag is measured relative to them,
        /// not from the control's edge.
        /// </summary>
        private int m_refX;
        private int m_refValue;
        /// <summary>
        /// True only between mouse down and mouse up; while false, mouse moves are ignored.
        /// </summary>
        private bool m_b_change;

        #region Color Conversions

        private Pen m_forePen;
        private Pen m_backPen;

        private Pen m_forePen1;
        private Pen m_forePen2;

        private Font m_font;
        /// <summary>
        /// A divisor for drag sensitivity: with Range 2, a drag across the full width covers only
        /// half of Maximum - Minimum.
        /// </summary>
        private int m_range = 1;
        private bool m_b_showValue;
        private VISUALISATION m_visualisation;
        private Image m_image;

        private System.ComponentModel.IContainer components;

        public int Range { get { return m_range; } set { m_range = value; Invalidate(); } }
        public Image Image { get { return m_image; } set { m_image = value; Invalidate(); } }
        public bool ShowValue { get { return m_b_showValue; } set { m_b_showValue = value; Invalidate(); } }
        public VISUALISATION Visualisation { get { return m_visualisation; } set { m_visualisation = value; Invalidate(); } }

        public Color ValueForeColor {
            get { return m_forePen.Color; }
            set {
                // The opaque pen draws the readout, alpha 144 the covered part and alpha 64 the
                // rest; the alpha of the given color is dropped. The pens they replace are released.
                if (m_forePen != null) { m_forePen.Dispose(); m_forePen1.Dispose(); m_forePen2.Dispose(); }
                m_forePen = new Pen(Color.FromArgb(value.R, value.G, value.B));  // Das Foreground fuer die Waage
                m_forePen1 = new Pen(Color.FromArgb(144, value.R, value.G, value.B));          // Das Foreground fuer die Waage
                m_forePen2 = new Pen(Color.FromArgb(64, value.R, value.G, value.B));          // Das Foreground fuer die Waage
                Invalidate();
            }
        }

        public Color ValueBackColor {
            get {
                if (m_backPen != null) return m_backPen.Color;
                return Color.Transparent;
            }
            set {

                // The comparison includes the color's name, so another color with alpha 0 still
                // creates a pen, and the readout background is then filled with it.
                if (value == Color.Transparent) {
                    m_backPen = null; // Das Background fuer die Waage
                } else {
                    m_backPen = new Pen(Color.FromArgb(value.A, value.R, value.G, value.B)); // Das Background fuer die Waage
                }
                Invalidate();
            }
        }

        #endregion Color Conversions

        public AudioControl() {
            // This must run before any paint, because Wheel_Paint uses all three fore pens. On
            // this first call the null check skips disposing.
            ValueForeColor = Color.White;
            ValueBackColor = Color.Transparent;
            m_font = new Font(FontFamily.GenericSansSerif, 10.0f);

            InitializeComponent();
            Minimum = 0;
            Maximum = 10;
            Value = 0;
            m_b_change = false;
            MouseDown += Wheel_MouseDown;
            MouseUp += Wheel_MouseUp;
            MouseMove += Wheel_MouseMove;
            Paint += Wheel_Paint;
        }

        private void Wheel_Paint(object sender, PaintEventArgs e) {
            // Any exception while drawing is swallowed, leaving what was drawn so far. This
            // includes division by zero in slider mode when Maximum equals Minimum.
            try {
                SizeF sizeF;
                if (ShowValue) {
                    // When ShowValue is set, the width of Maximum's text plus 4 pixels is reserved
                    // at the right edge. The slider's travel and track exclude this space.
                    sizeF = e.Graphics.MeasureString(Maximum.ToString(), m_font);
                    sizeF.Width += 4;
                } else {
                    sizeF = new SizeF(0, 0);
                }

                var alpha = 0;
                switch (Visualisation) {
                    case VISUALISATION.WHEEL:
                        if (Maximum - Minimum > 0) {
                            // Integer math maps the value onto the angle range. For example, with
                            // 0..10, angles 0..360 and Value 5: 0 + 5*360/10 = 180 degrees.
                            alpha = MinimumAngle + (Value - Minimum) * (MaximumAngle - MinimumAngle) / (Maximum - Minimum);
                        }

                        if (Image != null) {
                            var matrix = new System.Drawing.Drawing2D.Matrix();
                            // The image is rotated about its own centre and drawn at the control's
                            // origin.
                            matrix.RotateAt(alpha, new Point(Image.Width / 2, Image.Height / 2));
                            e.Graphics.Transform = matrix;
                            e.Graphics.DrawImage(Image, 0, 0);
                            e.Graphics.ResetTransform();
                            matrix.Dispose();
                        } else {
                            // The pie fits the left half of the control. It starts at 270 degrees
                            // (top) and sweeps alpha degrees clockwise with the stronger pen, and
                            // the faint pen fills the rest of the circle.
                            e.Graphics.FillPie(m_forePen1.Brush, 0, 0, Width / 2 - 3, Height - 3, 270, alpha);
                            e.Graphics.FillPie(m_forePen2.Brush, 0, 0, Width / 2 - 3, Height - 3, 270 + alpha, 360 - alpha);
                        }
                        break;

                    case VISUALISATION.SLIDER:
                        alpha = (Value - Minimum) * Width / (Maximum - Minimum);
                        if (Image != null) {
                            // The knob moves across the width minus the image and the readout. For
                            // example, Width 64, image 16 wide, no readout, Value 5 of 0..10:
                            // 5*48/10 = 24.
                            alpha = (Value - Minimum) * (Width - Image.Width - (int)sizeF.Width) / (Maximum - Minimum);
                            if (alpha > 0) {
                                e.Graphics.DrawLine(m_forePen2, 0, Height / 2, alpha, Height / 2);
                            }

                            if (Value < Maximum) {
                                // The right-hand track starts just after the knob image and stops
                                // where the readout area begins.
                                e.Graphics.DrawLine(m_forePen2, alpha + Image.Width, Height / 2, Width - sizeF.Width, Height / 2);
                            }

                            e.Graphics.DrawImage(Image, alpha, (Height - Image.Height) / 2);
                        } else {
                            // Without an image, the bar is filled up to the value's share of the
                            // width. For example, Value 5 of 0..10 on Width 64 fills 32 pixels.
                            alpha = (Value - Minimum) * Width / (Maximum - Minimum);
                            e.Graphics.FillRectangle(m_forePen1.Brush, 0, 0, alpha, Height);
                            e.Graphics.FillRectangle(m_forePen2.Brush, alpha, 0, Width - alpha, Height);
                        }
                        break;
                }

                if (ShowValue) {
                    // Show value
                    var valueRect = new RectangleF(Width - sizeF.Width + 2, Height - sizeF.Height, sizeF.Width - 4, sizeF.Height);
                    if (m_backPen != null) {
                        e.Graphics.FillRectangle(m_backPen.Brush, valueRect);
                    }
                    e.Graphics.DrawString(Value.ToString(), m_font, m_forePen.Brush, valueRect, StringFormat.GenericDefault);
                }
            } catch (Exception) { }
        }

        private void WheelValueChanged() {
            try {
                // Subscribers receive this control as sender and null for the event arguments.
                if (OnAudioControlValueChanged != null) OnAudioControlValueChanged(this, null);
            } catch (Exception) { }
        }

        private void SetValueFromMouseMove(int x) {
            try {
                // The new value is the start value plus the drag scaled by span over Range*Width.
                // For example, start value 3, drag +32 px, span 10, Range 1, Width 64: 3 + 320/64
                // = 8. Integer division truncates toward zero, so short drags change nothing.
                var value = m_refValue + ((x - m_refX) * (Maximum - Minimum) / (Range * Width));

                // Writes the field instead of Value, so the clamped result is stored; the event is
                // then raised here.
                m_value = value < Minimum ? Minimum : value > Maximum ? Maximum : value;
                WheelValueChanged();
                Invalidate();
            } catch (Exception) { }
        }

        private void Wheel_MouseMove(object sender, MouseEventArgs e) {
            try {
                if (m_b_change) SetValueFromMouseMove(e.X);
            } catch (Exception) { }
        }

        private void Wheel_MouseUp(object sender, MouseEventArgs e) {
            try {
                m_b_change = false;
                Cursor = Cursors.Hand;
            } catch (Exception) { }
        }

        private void Wheel_MouseDown(object sender, MouseEventArgs e) {
            try {
                // Any mouse button starts a drag from the current position and value.
                m_refX = e.X;
                m_refValue = Value;
                m_b_change = true;
                Cursor = Cursors.SizeWE;
            } catch (Exception) { }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            if (disposing) {
                // The control owns the pens and font it created and releases them here.
                m_forePen.Dispose(); m_forePen1.Dispose(); m_forePen2.Dispose(); m_font.Dispose();
                if (m_backPen != null) m_backPen.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            BackgroundImageLayout = ImageLayout.Stretch;
            Cursor = Cursors.Hand;
            DoubleBuffered = true;
            Name = "AudioControl";
            Size = new Size(64, 32);
            ResumeLayout(false);
        }

        /// <summary>
        /// This is a public delegate field rather than an event. It is invoked after each Value
        /// assignment and after each drag step.
        /// </summary>
        public EventHandler OnAudioControlValueChanged;
    }
}
