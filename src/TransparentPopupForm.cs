/*
 * Shows a small borderless, always-on-top popup with a fixed message that closes itself about 600
 * ms after it is created, or sooner when clicked. With an owner form, it stays centred near the
 * bottom of the owner's client area and follows the owner as it moves or resizes. It also closes
 * when the owner is shown or hidden. Without an owner, it sits near the bottom centre of the
 * screen's working area. While the owner popup is showing, ShowPopup clears the owner's TopMost,
 * and OnFormClosing restores it from Settings.Default.IsTopmost.
 */
using ChatAsst.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace ChatAsst
{
    public partial class TransparentPopupForm : Form
    {
        /// <summary>
        /// Started in both constructors. Each tick closes the form, and OnFormClosing stops and
        /// disposes it.
        /// </summary>
        private Timer popupTimer;
        private string popupText = "消息已复制成功！";
        private Form ownerForm;

        /// <summary>
        /// Ownerless mode: ownerForm stays null, so placement, paint radius, alpha and font size
        /// all take their no-owner branches.
        /// </summary>
        public TransparentPopupForm()
        {
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.StartPosition = FormStartPosition.Manual;
            this.Opacity = 0.85;
            this.BackColor = Color.Gray;
            // BackColor equals the TransparencyKey, so pixels that PopupPaint clears to BackColor
            // show through the window.
            this.TransparencyKey = Color.Gray;
            this.ClientSize = new Size(270, 70);
            // ownerForm is still null here, so this places the popup relative to the screen's
            // working area.
            AdjustPosition();

            popupTimer = new Timer();
            popupTimer.Interval = 600;
            popupTimer.Tick += delegate
            {
                Close();
                if (ownerForm != null)
                {
                    ownerForm.TopMost = Settings.Default.IsTopmost;
                }
            };
            popupTimer.Start();

            this.Paint += PopupPaint;
            this.Click += delegate (object sender, EventArgs e)
            {
                Close();
            };
        }

        /// <summary>
        /// Owner mode. ownerForm is assigned before AdjustPosition runs, so the first placement is
        /// already relative to the owner.
        /// </summary>
        public TransparentPopupForm(Form owner)
        {
            popupText = "消息已复制成功！";
            InitializeComponent();
            this.ownerForm = owner;
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.StartPosition = FormStartPosition.Manual;
            this.Opacity = 0.8;
            this.BackColor = Color.White;
            this.TransparencyKey = Color.Black;
            this.ClientSize = new Size(210, 50);
            AdjustPosition();
            // These handlers keep the popup anchored while the owner moves or resizes.
            // OnFormClosing removes them again.
            owner.LocationChanged += OwnerMovedOrResized;
            owner.SizeChanged += OwnerMovedOrResized;

            popupTimer = new Timer();
            popupTimer.Interval = 600;
            popupTimer.Tick += delegate
            {
                Close();
            };
            popupTimer.Start();

            this.Paint += PopupPaint;
            this.Click += delegate (object sender, EventArgs e)
            {
                Close();
            };
            // Any change in the owner's visibility closes the popup.
            ownerForm.VisibleChanged += OwnerVisibleChanged;
        }

        private void OwnerMovedOrResized(object sender, EventArgs e)
        {
            AdjustPosition();
        }

        private void OwnerVisibleChanged(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Owner case: horizontally centred, 30 px above the client bottom. For example, a 400×300
        /// client and a 210×50 popup give client point (95, 220), which is then converted to screen
        /// coordinates. Ownerless case: a 1920×1040 working area at the origin with a 270×70 popup
        /// gives (825, 925).
        /// </summary>
        private void AdjustPosition()
        {
            if (ownerForm != null && !ownerForm.IsDisposed)
            {
                Point ownerAbsolutePosition = ownerForm.PointToScreen(new Point((ownerForm.ClientSize.Width - this.Width) / 2, ownerForm.ClientSize.Height - this.Height - 30));
                this.Location = ownerAbsolutePosition;
                return;
            }

            this.TopMost = true;
            Rectangle workingArea = Screen.GetWorkingArea(this);
            int left = workingArea.X + (workingArea.Width - this.Width) / 2;
            int top = workingArea.Bottom - this.Height - 45;
            this.Location = new Point(left, top);
        }

        private void PopupPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            e.Graphics.Clear(this.BackColor);

            // Owner mode fills a mostly opaque dark shape. Ownerless mode uses alpha 10, so the
            // fill is nearly invisible.
            int radius = 18;
            int alpha = 200;
            if (ownerForm == null)
            {
                radius = 15;
                alpha = 10;
            }
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(alpha, 0, 0, 0)))
            using (GraphicsPath path = GetRoundRect(new Rectangle(0, 0, this.Width - 1, this.Height - 1), radius))
            {
                e.Graphics.FillPath(brush, path);
            }

            int fontSize = 11;
            if (ownerForm == null)
            {
                fontSize = 14;
            }
            using (Font font = new Font("微软雅黑", fontSize, FontStyle.Bold))
            using (SolidBrush textBrush = new SolidBrush(Color.White))
            {
                SizeF textSize = e.Graphics.MeasureString(popupText, font);
                // The text is centred using its measured size. For example, text 100×20 on a
                // 210×50 form starts at (55, 15).
                PointF point = new PointF((this.Width - textSize.Width) / 2f, (this.Height - textSize.Height) / 2f);
                e.Graphics.DrawString(popupText, font, textBrush, point);
            }
        }

        /// <summary>
        /// Builds a rounded rectangle from four quarter arcs of diameter 2·radius, drawn clockwise
        /// from the top-left corner. The rectangle is first shrunk by 1 px on each side, so
        /// 0,0,209,49 becomes 1,1,207,47.
        /// </summary>
        private GraphicsPath GetRoundRect(Rectangle rect, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            rect.Inflate(-1, -1);
            path.AddArc(rect.X, rect.Y, radius * 2, radius * 2, 180f, 90f);
            path.AddArc(rect.Right - radius * 2, rect.Y, radius * 2, radius * 2, 270f, 90f);
            path.AddArc(rect.Right - radius * 2, rect.Bottom - radius * 2, radius * 2, radius * 2, 0f, 90f);
            path.AddArc(rect.X, rect.Bottom - radius * 2, radius * 2, radius * 2, 90f, 90f);
            path.CloseFigure();
            return path;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // The timer is stopped and disposed on every close path, so it cannot tick again.
            if (popupTimer != null)
            {
                popupTimer.Stop();
                popupTimer.Dispose();
            }
            // 无论因计时、点击还是主窗口显隐而关闭，都解除对主窗口的订阅并恢复其置顶状态
            if (ownerForm != null)
            {
                ownerForm.LocationChanged -= OwnerMovedOrResized;
                ownerForm.SizeChanged -= OwnerMovedOrResized;
                ownerForm.VisibleChanged -= OwnerVisibleChanged;
                ownerForm.TopMost = Settings.Default.IsTopmost;
            }
        }

        public static void ShowPopup(Form ownerForm)
        {
            TransparentPopupForm popup = new TransparentPopupForm(ownerForm);
            // The owner stays non-topmost until OnFormClosing resets it from settings.
            ownerForm.TopMost = false;
            popup.Show();
        }

        /// <summary>
        /// No owner is tracked, so closing touches no other form's TopMost.
        /// </summary>
        public static void ShowPopup()
        {
            TransparentPopupForm popup = new TransparentPopupForm();
            popup.Show();
        }
    }
}
