namespace ChatAsst
{
    partial class TransparentPopupForm
    {
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "TransparentPopupForm";
            this.ResumeLayout(false);
        }
    }
}
