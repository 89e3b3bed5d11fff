/*
 * Takes the first file of a multipart upload and saves it under a new GUID name in the
 * uploadedFiles folder, but only when its extension is an allowed picture type. It answers with an
 * "error|..." text, or with a JSON body holding the saved path and errno "0".
 */
using MiveNex.Util;
using System;
using System.Linq;
using System.Web;
using GaltaTix.IService;
using System.Web.Script.Serialization;

namespace GaltaTix.WebMvc.App_Ashx
{
    /// <summary>
    /// UpFile 的摘要说明
    /// </summary>
    public class UpFile : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            HttpFileCollection files = context.Request.Files;
            // With no file posted, the response is left empty rather than reporting an error.
            if (files.Count <= 0) return;
            HttpPostedFile file = files[0];
            if (file == null) context.Response.Write("error|file is null");
            else
            {
                string directoryPath = context.Server.MapPath("~/uploadedFiles/");
                if (!System.IO.Directory.Exists(directoryPath))
                {
                    System.IO.Directory.CreateDirectory(directoryPath);
                }
                string fileExtension = file.FileName;
                int dotIndex = fileExtension.LastIndexOf('.');
                // The extension keeps its dot, e.g. "photo.PNG" gives ".PNG", which ToLower turns
                // into ".png" for the check. A name with no dot yields an empty string and is
                // rejected.
                string fileSaveExtension = dotIndex < 0 ? string.Empty : fileExtension.Substring(dotIndex,
                    fileExtension.Length - dotIndex);
                // Only pictures are kept: a script extension would be run by the site when asked for.
                if (!new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }.Contains(fileSaveExtension.ToLower()))
                {
                    context.Response.Write("error|file type is not allowed");
                    return;
                }

                // A GUID in "N" format (32 hex digits, no dashes) replaces the client's file name,
                // so two uploads do not collide and the client's name is not used on disk.
                string fileName = Guid.NewGuid().ToString("N") + fileSaveExtension;
                string fileFullPath = directoryPath + fileName;
                file.SaveAs(fileFullPath);
                var fileResultPath = "/uploadedFiles/" + fileName;
                // The path is returned as the single item of a "data" array, prefixed with
                // "../../".
                string json = "{\"data\": [\"../../" + fileResultPath.Replace("\\", "/") + "\"],\"errno\":\"0\"}";
                context.Response.Write(json);
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
