/*
 * Decodes a base64 image string, paints it over a white background and writes it into the given
 * folder under a random name. UploadImageByBase64String returns the saved path and passes the file
 * name out, using getFileName to build the name.
 */
using System;
using System.IO;
using GaltaTix.Entity;

namespace GaltaTix.Util
{
    public class ImageHelper
    {
        /// <summary>
        /// base64字符串保存为图片文件
        /// </summary>
        /// <param name="txtFile">base64字符串</param>
        /// <param name="filePath">存储的文件夹</param>
        /// <param name="newFileName">新的文件名</param>
        /// <returns>存储后的地址</returns>

        public static string UploadImageByBase64String(string txtFile, string filePath, out string newFileName)
        {
            string newFilePath = string.Empty;
            try
            {
                string dir = DateTime.Now.ToString("yyyyHHddHHmmss");//时间字符串
                // The input must contain a comma, and only the text after the first comma is
                // decoded. Without a comma, index 1 throws.
                byte[] arr = Convert.FromBase64String(txtFile.ToString().Split(',')[1]);
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                string fileName = dir;              
                // The timestamp has no dot, so getFileName gives it no extension. The name becomes
                // 32 uppercase hex digits plus ".jpg".
                newFileName = getFileName(filePath, fileName) + ".jpg";
                newFilePath = filePath+"/" + newFileName;
                using (MemoryStream ms = new MemoryStream(arr))
                using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms, true))
                {
                    var a = img.Width;  //照片宽度
                    var b = img.Height; //照片高度

                    //创建长方形图形
                    using (System.Drawing.Bitmap m = new System.Drawing.Bitmap(ms))//将Image转换成System.Drawing.Bitmap
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(m))
                    {
                        // Clearing to white before drawing means transparent pixels end up white.
                        g.Clear(System.Drawing.Color.White);//用白色背景来填充背景
                        g.DrawImage(img, 0, 0);
                        m.Save(newFilePath, System.Drawing.Imaging.ImageFormat.Png);
                    }
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return newFilePath;
        }

        /// <summary>
        /// 获取文件名
        /// </summary>
        /// <param name="filePath">原始路径</param>
        /// <param name="fileName">文件名称</param>
        /// <returns>string</returns>
        private static string getFileName(string filePath, string fileName)
        {
            // Format "N" writes the GUID as 32 hex digits with no hyphens.
            fileName = Guid.NewGuid().ToString("N").ToUpper() + Path.GetExtension(fileName);
            return fileName;
        }
    }

}
