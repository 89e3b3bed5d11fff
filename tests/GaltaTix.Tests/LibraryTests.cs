/*
 * Integration tests for two library pieces: the WeChat pay-account lookup and the helper that
 * saves a base64 data URL as an image file. The lookup tests use a MySQL database reached through
 * the WeChatConnection connection string. They set the database up directly, either by inserting
 * rows or by renaming the table, and then read through ClientService over ClientProvider.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Dapper;
using GaltaTix.DBProvider.MySql;
using GaltaTix.Service;
using GaltaTix.Util;
using MySql.Data.MySqlClient;
using Xunit;

namespace GaltaTix.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Opens a fresh connection for each call, runs the statement through Dapper's Execute with
        /// param supplying the @-named values, and disposes the connection before returning the
        /// affected row count.
        /// </summary>
        static int WeChat(string sql, object param = null)
        {
            using (var conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["WeChatConnection"].ConnectionString))
                return conn.Execute(sql, param);
        }

        [Fact]
        public void PayListOfAWeChatUser()
        {
            // The per-run tag keeps this open id apart from rows left by earlier runs, because the
            // inserted rows are never deleted.
            string openId = "o" + TestDb.Tag();
            // The third row belongs to a different open id and must be filtered out, so exactly
            // two client numbers are expected, in insertion order.
            WeChat("INSERT INTO ims_misbind(from_user,user_no,user_name,user_addr) VALUES(@openId,'10086','张三','东街1号'),(@openId,'10087','李四','西街2号'),('someone','1','x','y')", new { openId });

            var list = new ClientService(new ClientProvider()).GetPayList(openId).ToList();

            Assert.Equal(new[] { "10086", "10087" }, list.Select(c => c.clientNo.ToString()));
            Assert.Equal("东街1号", list[0].address);
            Assert.Equal("张三", list[0].clientName);
        }

        [Fact]
        public void PayListAnswersNullWhenTheQueryFails()
        {
            // Renaming the table makes the provider's query fail. The finally block renames it
            // back so that later tests still find the table even if the assertion throws.
            WeChat("RENAME TABLE ims_misbind TO ims_misbind_away");
            try
            {
                Assert.Null(new ClientService(new ClientProvider()).GetPayList("o1"));
            }
            finally
            {
                WeChat("RENAME TABLE ims_misbind_away TO ims_misbind");
            }
        }

        [Fact]
        public void Base64ImageIsSavedAsAFile()
        {
            string png;
            using (var bitmap = new Bitmap(3, 2))
            using (var ms = new MemoryStream())
            {
                bitmap.SetPixel(1, 1, Color.Red);
                bitmap.Save(ms, ImageFormat.Png);
                // The image is a 3x2 PNG whose only set pixel is red at (1,1); every other pixel
                // keeps the new bitmap's default of fully transparent.
                png = "data:image/png;base64," + Convert.ToBase64String(ms.ToArray());
            }
            string folder = Path.Combine(Path.GetTempPath(), "galtatix-" + TestDb.Tag());
            string fileName;

            string path = ImageHelper.UploadImageByBase64String(png, folder, out fileName);

            // The returned path is expected to join the folder and the generated file name with a
            // forward slash rather than Path.Combine's separator.
            Assert.Equal(folder + "/" + fileName, path);
            Assert.EndsWith(".jpg", fileName);
            using (var saved = new Bitmap(path))
            {
                Assert.Equal(new Size(3, 2), saved.Size);
                Assert.Equal(Color.Red.ToArgb(), saved.GetPixel(1, 1).ToArgb());
                // Although the source was a PNG, the file is expected to be a .jpg that keeps the
                // red pixel and shows white where the source was transparent.
                Assert.Equal(Color.White.ToArgb(), saved.GetPixel(0, 0).ToArgb());
            }
            Directory.Delete(folder, true);
        }
    }
}
