using System;
using System.Drawing;
using System.Windows.Forms;

namespace CustomGuiElements
{
    /// <summary>
    /// How the bar is coloured: MinMaxLeftRight fills from the left, with the ok colour up to the
    /// warning limit, the warning colour up to the danger limit and the danger colour above it.
    /// </summary>
    public enum GradientMode
    {
        MinMaxLeftRight
    }

    /// <summary>
    /// A progress bar for a tool strip that draws its position in the colour of the band it has
    /// reached (the phone's memory use in the status bar).
    /// </summary>
    public class ColorfulProgressBar : ToolStripItem
    {
        private int positionMin = 0;
        private int positionMax = 100;
        private int position = 0;
        private readonly int borderWidth;
        private readonly Color colorBackground;
        private readonly Color colorOk;
        private readonly Color colorWarning;
        private readonly Color colorDanger;
        private readonly GradientMode gradientMode;
        private readonly int warningPercent;
        private readonly int dangerPercent;

        public ColorfulProgressBar(Image image, int borderWidth, Color background, Color ok, Color warning, Color danger,
                                   GradientMode mode, int warningPercent, int dangerPercent)
        {
            this.Image = image;
            this.borderWidth = borderWidth;
            this.colorBackground = background;
            this.colorOk = ok;
            this.colorWarning = warning;
            this.colorDanger = danger;
            this.gradientMode = mode;
            this.warningPercent = warningPercent;
            this.dangerPercent = dangerPercent;
            this.AutoSize = false;
            this.Size = image != null ? new Size(image.Width, image.Height + 4) : new Size(200, 14);
        }

        public int PositionMin
        {
            get { return positionMin; }
            set { positionMin = value; Invalidate(); }
        }

        public int PositionMax
        {
            get { return positionMax; }
            set { positionMax = value; Invalidate(); }
        }

        public int Position
        {
            get { return position; }
            set { position = Math.Max(positionMin, Math.Min(positionMax, value)); Invalidate(); }
        }

        /// <summary>
        /// The share of the range that Position has reached, in percent.
        /// </summary>
        public int Percent
        {
            get { return positionMax > positionMin ? (position - positionMin) * 100 / (positionMax - positionMin) : 0; }
        }

        /// <summary>
        /// The colour of the band that the position has reached.
        /// </summary>
        public Color BarColor
        {
            get
            {
                int percent = Percent;
                if (percent >= dangerPercent) return colorDanger;
                if (percent >= warningPercent) return colorWarning;
                return colorOk;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle bounds = new Rectangle(Point.Empty, this.Size);
            bounds.Inflate(-borderWidth, -(bounds.Height - (Image != null ? Image.Height : 10)) / 2);
            using (Brush background = new SolidBrush(colorBackground))
            using (Brush bar = new SolidBrush(BarColor))
            using (Pen border = new Pen(Color.Gray, Math.Max(1, borderWidth)))
            {
                e.Graphics.FillRectangle(background, bounds);
                Rectangle filled = bounds;
                filled.Width = bounds.Width * Percent / 100;
                e.Graphics.FillRectangle(bar, filled);
                e.Graphics.DrawRectangle(border, bounds);
            }
        }
    }
}
