/*
 * Renders a fresh code on every request: OnInit hooks Page_Load, which stores the code in the
 * session and writes it back as a PNG image, then ends the response.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace SeldeNo
{
    //验证码：四位随机数字画成图片，存入 Session["CheckCode"]
    public class checkcode : System.Web.UI.Page
    {
        private static readonly Random Rnd = new Random();

        private void Page_Load(object sender, System.EventArgs e)
        {
            string code;
            // Random is not thread-safe and this one is shared by all requests, hence the lock;
            // Next(10000) gives 0 to 9999 and "0000" pads it, so 42 shows as 0042.
            lock (Rnd) code = Rnd.Next(10000).ToString("0000");
            Session["CheckCode"] = code;

            using (Bitmap image = new Bitmap(60, 22))
            using (Graphics g = Graphics.FromImage(image))
            using (Font font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(Color.White);
                g.DrawString(code, font, Brushes.DarkRed, 4, 2);
                image.Save(ms, ImageFormat.Png);
                Response.Clear();
                Response.ContentType = "image/png";
                // Not cached, so a reload fetches a new image that matches the code just stored.
                Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
                Response.BinaryWrite(ms.ToArray());
            }
            Response.End();
        }

        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
