/*
 * A Label that draws an image at its ImageAlign position and keeps the text clear of it by adding
 * the image width plus 4 pixels to the left padding.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Management;

namespace GARSATEC
{
    class ImageLabel : Label
    {
        private Image _image;
        public ImageLabel()
        {
            this.ImageAlign = ContentAlignment.MiddleLeft;
        }
        public Image Image
        {
            get { return _image; }
            set
            {
                // The old image's space is removed first so padding does not pile up: with left
                // padding 0, setting a 16-px image gives 20, then a 24-px image gives 28, not 48.
                if (_image != null)
                {
                    this.Padding = new Padding(
                        this.Padding.Left - 4 - _image.Width,
                        this.Padding.Top, this.Padding.Right,
                        this.Padding.Bottom);
                }
                if (value != null)
                {
                    this.Padding = new Padding(
                        this.Padding.Left + 4 + value.Width,
                        this.Padding.Top, this.Padding.Right,
                        this.Padding.Bottom);
                }
                _image = value;
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.Image != null)
            {
                Rectangle rect =
                    CalcImageRenderBounds(this.Image,
                    this.ClientRectangle, this.ImageAlign);
                e.Graphics.DrawImage(this.Image, rect);
            }
            // The image is drawn before the base paint, so the label text is painted on top of it.
            base.OnPaint(e);
        }
    }
}
