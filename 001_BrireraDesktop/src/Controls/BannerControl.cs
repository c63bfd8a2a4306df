using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QuabeRa.Core.BusinessObjects;

namespace Brirera.Desktop.Controls
{
    /// <summary>
    /// Banner of a form's detail view: shows one static image at a time, scaled to fit. An image
    /// without a picture shows its name.
    /// </summary>
    public class BannerControl : UserControl
    {
        private readonly PictureBox picture;
        private string imageName = string.Empty;

        public BannerControl()
        {
            Size = new Size(400, 160);
            MinimumSize = new Size(0, 120);
            picture = new PictureBox() { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
            picture.Paint += picture_Paint;
            Controls.Add(picture);
        }

        void picture_Paint(object sender, PaintEventArgs e)
        {
            if (picture.Image == null)
            {
                TextRenderer.DrawText(e.Graphics, imageName, Font, picture.ClientRectangle, ForeColor,
                                      TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        public void SetBanner(StaticImageObject image)
        {
            Image old = picture.Image;
            picture.Image = image != null ? ToImage(image.Image) : null;
            imageName = image != null ? image.Name : string.Empty;
            if (old != null)
            {
                old.Dispose();
            }
            picture.Invalidate();
        }

        private static Image ToImage(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }
            try
            {
                using (MemoryStream stream = new MemoryStream(bytes))
                using (Image image = Image.FromStream(stream))
                {
                    // A copy, so the picture does not depend on the stream after it is closed.
                    return new Bitmap(image);
                }
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
