/*
 * Issues a four-character image captcha. A new code is generated on each request and stored
 * lowercased in session under "verificationcode". It is then drawn into a GIF with two noise lines
 * and individually rotated, randomly coloured characters, and written straight to the response.
 */
using System;
using System.IO;
using vallaTro.Command;
using System.Drawing;
using System.Drawing.Imaging;
using vallaTro.Web.UI;
using System.Web.Security;
namespace vallaTro.Web.inc
{
    public class verificationcode : BasePage
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            // Disabling caching makes each load fetch a fresh image that matches the code just
            // stored in session.
            Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
            string randomcode = Command_StringPlus.RandomCode("verificationcode", 4, true);
            // The image shows the original case, so a check against this value needs the user's
            // input lowercased as well.
            Command_Session.Add("verificationcode", randomcode.ToLower());
            CreateImage(randomcode);
        }

        /// <summary>
        /// 根据产生的随机码产生相应的图片
        /// </summary>
        /// <param name="randomcode">随机码</param>
        private void CreateImage(string randomcode)
        {
            int rotateAngle = 40;//随机正负角度
            // 18 pixels per character, so four characters give a 72×24 image.
            Bitmap img = new Bitmap(randomcode.Length * 18, 24);//根据验证码的长度确定绘制的图片长度
            Graphics g = Graphics.FromImage(img);//创建绘图环境
            g.Clear(Color.White);//设置图片背景
            Random rand = new Random();//创建随机数
            char[] validate = randomcode.ToCharArray();//将字符串转为char字符
            StringFormat sf = new StringFormat(StringFormatFlags.NoClip);//创建StringFormat字符串对象
            sf.Alignment = StringAlignment.Center;//设置字符充当位置
            sf.LineAlignment = StringAlignment.Center;
            Color[] col = { Color.Black, Color.Red, Color.Blue, Color.Green, Color.Orange, Color.Brown, Color.DarkBlue
                };//定义颜色数组
            //绘制噪音线
            for (int i = 0; i < 2; i++)
            {
                int x1 = rand.Next(10);//产生大于等于0小于10之间的随机数
                // Each line starts within 10 pixels of the left edge and ends within 10 of the
                // right, so it spans the full width.
                int x2 = rand.Next(img.Width - 10, img.Width);//产生大于等于图片宽度减10小于图片宽度之间的随机数
                int y1 = rand.Next(img.Height);
                int y2 = rand.Next(img.Height);
                using (Pen pen = new Pen(col[rand.Next(col.Length)]))
                {
                    g.DrawLine(pen, x1, y1, x2, y2);//绘制噪音线
                }
            }
            //绘制文字
            for (int i = 0; i < validate.Length; i++)
            {
                int coli = rand.Next(col.Length);
                Font font = new System.Drawing.Font("Arial", 18, FontStyle.Regular);
                System.Drawing.Brush b = new System.Drawing.SolidBrush(col[coli]);//创建实心画笔对象
                Point dot = new Point(12, 16);//确定文字开始位置
                // Next excludes its upper bound, so the angle falls in −40 to 39 degrees.
                float angle = rand.Next(-rotateAngle, rotateAngle);
                // The translations accumulate: (12,16) then (2,−16) per character moves the origin
                // 14 pixels right. Characters are centred near x = 12, 26, 40, 54 and y = 16.
                g.TranslateTransform(dot.X, dot.Y);//移动光标到指定位置
                g.RotateTransform(angle);//文字旋转
                g.DrawString(validate[i].ToString(), font, b, 1, 1, sf);//添加制定位置的字符                
                // The rotation is undone before the next translate, so each shift runs along the
                // unrotated axes.
                g.RotateTransform(-angle);//将文字转过来
                g.TranslateTransform(2, -dot.Y);//将光标移动到指定位置           
                font.Dispose();
                b.Dispose();
            }
            MemoryStream ms = new MemoryStream();
            // The GIF is encoded into memory first, so the bytes can be written in one call after
            // clearing the response.
            img.Save(ms, ImageFormat.Gif);
            Response.ClearContent();
            Response.ContentType = "image/gif";
            Response.BinaryWrite(ms.ToArray());
            sf.Dispose();
            g.Dispose();
            img.Dispose();
        }

    }
}
