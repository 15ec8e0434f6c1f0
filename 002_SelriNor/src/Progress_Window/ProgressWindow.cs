/*
 * Shows a small fixed-size window, centred on screen, with a caption label over a progress bar,
 * and maps a caller-defined progress count onto the bar's fixed 0–1000 range. Call
 * setMaxProgressBar before updateProgressBar, because the scale comes from progressBarMax.
 * updateCenterString swaps the caption and re-centres it, and destroyProgressWindow disposes the
 * form.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Progress_Window
{
    public class ProgressWindow
    {
        Form form;
        ProgressBar bar = new ProgressBar();
        Button okBtn = new Button();
        Label centerTxt = new Label();
        /// <summary>
        /// Upper end of the caller's progress scale. It stays 0 until setMaxProgressBar runs, and
        /// while it is 0 every non-negative value takes the first branch of updateProgressBar and
        /// fills the bar.
        /// </summary>
        long progressBarMax = 0;
        public ProgressWindow()
        {
            form = new Form();
            form.ClientSize = new Size(300, 100);
            form.StartPosition = FormStartPosition.CenterScreen;
            form.Text = "Updating Firmware";

            // Sizes come from the outer form size, borders included. The bar takes 70% of the
            // width and 20% of the height, and sits 10% in from the left and 40% down.
            int width = (int)(form.Width * 0.7);
            int height = (int)(form.Height * 0.2);

            bar.Location = new Point((int)(form.Width * 0.1), (int)(form.Height * 0.4));
            bar.Size = new Size(width, height);
            bar.MarqueeAnimationSpeed = 10;
            bar.Maximum = 1000;

            centerTxt.Text = "Programming";
            centerTxt.Size = new Size(125, 25);
            centerTxt.Font = new Font("Microsoft Sans Serif", 12, FontStyle.Regular, GraphicsUnit.Point, 0);
            // Centres the 125-pixel label horizontally against the outer form width.
            centerTxt.Location = new Point(form.Width / 2 - centerTxt.Width / 2, 10);

            form.Controls.Add(bar);
            form.Controls.Add(centerTxt);

            form.Visible = true;
            form.Update();
        }

        public long getMax()
        {
            return progressBarMax;
        }

        public void setMaxProgressBar(long max)
        {
            // A zero or negative maximum falls back to a scale of 100.
            if (max > 0)
            {
                progressBarMax = max;
            }
            else
            {
                progressBarMax = 100;
            }
        }

        public void updateProgressBar(long value)
        {
            // A value at or past the maximum leaves the bar at Maximum, and a value of 0 leaves it
            // at 0.
            if (value >= progressBarMax)
            {
                bar.Value = bar.Maximum - 1;
                bar.Value += 1;
            }
            else if (value == 0)
            {
                bar.Value = 1;
                bar.Value -= 1;
            }
            else
            {
                // Example: max 2000 and value 500 give a ratio of 0.25 and val 250, so the bar
                // ends at 249; a val of 0 or 1 shows 1. A negative value gives a negative val,
                // which ProgressBar.Value rejects with ArgumentOutOfRangeException.
                float ratio = value / (float)progressBarMax;
                int val = (int)(ratio * bar.Maximum);

                if (val == 0 || val == 1)
                {
                    bar.Value = 1;
                }
                else
                {
                    bar.Value = val;
                    bar.Value -= 1;
                }
            }  
        }

        public void updateCenterString(string str)
        {
            form.Visible = false;
            centerTxt.Text = str;
            centerTxt.Size = new Size(125, 25);
            // The old font is kept so it can be disposed once the new one is assigned.
            Font oldFont = centerTxt.Font;
            centerTxt.Font = new Font("Microsoft Sans Serif", 12, FontStyle.Regular, GraphicsUnit.Point, 0);
            oldFont.Dispose();
            centerTxt.Location = new Point(form.Width / 2 - centerTxt.Width / 2, 10);
            form.Visible = true;
            form.Update();
        }

        public void destroyProgressWindow()
        {
            form.Dispose();
        }
    }
}
