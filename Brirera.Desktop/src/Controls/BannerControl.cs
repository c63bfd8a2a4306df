using System;
using System.Drawing;
using QuabeRa.Utils.Extensions;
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
            picture.Image = image != null ? image.Image.ToImage() : null;
            imageName = image != null ? image.Name : string.Empty;
            if (old != null)
            {
                old.Dispose();
            }
            picture.Invalidate();
        }
    }
}
