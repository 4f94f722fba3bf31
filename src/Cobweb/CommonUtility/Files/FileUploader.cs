/*
 * Validates a local file and copies it onto a Windows share given by a server and a folder. On
 * every call, UploadToShareFolder first rebuilds the static extension list and size limit through
 * Init. It then rejects unsupported types, files of 2 MB or more, and bad server or folder values,
 * and builds a UNC path from the rest. Finally it runs NET use against the server and writes the
 * bytes with WebClient using PUT. ifExits creates the target directory when it cannot be opened.
 * LoadTxtFile is a separate helper that reads a whole text file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Diagnostics;
using Cobweb.CommonUtility.Logger;

namespace Cobweb.CommonUtility.Files
{
    /// <summary>
    /// 文件上传类
    /// </summary>
    public class FileUploader
    {
        /// <summary>
        /// Null until Init has run; UploadToShareFolder calls Init before reading it.
        /// </summary>
        private static List<string> fileExtesionlist;
        /// <summary>
        /// Upper bound in whole megabytes, compared with the file size after integer division.
        /// </summary>
        private static int fileMaxSize;

        /// <summary>
        /// 初始化
        /// 支持的文件类型
        /// 支持的文件上传大小
        /// </summary>
        public static void Init()
        {
            fileMaxSize = 2;
            // A new list replaces the old one, so repeated calls do not pile up duplicate
            // extensions.
            fileExtesionlist = new List<string>();
            fileExtesionlist.Add(".xls");
            fileExtesionlist.Add(".xlsx");
            fileExtesionlist.Add(".doc");
            fileExtesionlist.Add(".docx");
            fileExtesionlist.Add(".ppt");
            fileExtesionlist.Add(".pptx");
            fileExtesionlist.Add(".pdf");
            fileExtesionlist.Add(".txt");

            fileExtesionlist.Add(".jpg");
            fileExtesionlist.Add(".jpeg");
            fileExtesionlist.Add(".bmp");
            fileExtesionlist.Add(".gif");
            fileExtesionlist.Add(".png");
        }
        /// <summary>
        /// 加载文件文件格式数据
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>返回string类型数据</returns>
        public static string LoadTxtFile(string path)
        {
            string s = "";

            // The using block disposes the reader even if ReadToEnd throws.
            using (StreamReader sr = new StreamReader(path))
            {
                s = sr.ReadToEnd();
                sr.Close();
            }
            return s;
        }
        /// <summary>
        /// 判断文件是否存在；如果不存在则新建路径
        /// </summary>
        /// <param name="url"></param>
        private static void ifExits(string url)
        {
            // The path counts as existing only if WebClient can open it; a WebException marks it
            // missing. The finally block also runs when some other exception escapes; isExits is
            // still false then, so the directory is created before that exception carries on.
            bool isExits = false;
            try
            {
                WebClient mywebclient = new WebClient();
                mywebclient.OpenRead(url);
                isExits = true;
            }
            catch (WebException )
            {
                isExits = false;
            }
            finally
            {
               
                if (!isExits)
                {                  
                    Directory.CreateDirectory(url);
                }
            }

        }

        public static bool UploadToShareFolder(string sourceFile, string shareServerIp, string shareFolder, string newFileName, out string Errmessage)
        {
            
            // Init runs on every call, so the allowed list and limit are always the hard-coded
            // values.
            Init();

            string fileExt = Path.GetExtension(sourceFile).ToLower();
            if (!fileExtesionlist.Contains(fileExt))
            {
                Errmessage = "不支持的文件类型";
                return false;
            }

            //size
            FileInfo info = new FileInfo(sourceFile);
            // Integer division floors to whole megabytes. A 1.9 MB file gives 1 and passes because
            // 2 > 1, while a 2.0 MB file gives 2 and is rejected. A missing sourceFile makes
            // info.Length throw rather than return false.
            long fileSize = info.Length / (1024 * 1024);
            if (!(fileMaxSize > fileSize))
            {
                Errmessage = "文件大小超出了上传的最大值！";
                return false;
            }

            //serverpath
            if (string.IsNullOrEmpty(shareServerIp) || string.IsNullOrEmpty(shareFolder)) 
            {
                Errmessage = "系统没有设置上传的服务器的IP地址和目录！";
                return false;
            }
            // Whitespace or a double quote in the server value is rejected because the value is
            // placed inside a quoted NET argument below.
            if (shareServerIp.Any(char.IsWhiteSpace) || shareServerIp.Contains("\""))
            {
                Errmessage = "上传的服务器的IP地址不正确！";
                return false;
            }
            if(!shareServerIp.StartsWith("\\\\")) shareServerIp="\\\\" + shareServerIp;
            if(!shareServerIp.EndsWith("\\")) shareServerIp+= "\\";

            if(shareFolder.StartsWith ("\\"))
                shareFolder=shareFolder.TrimStart('\\');
            if(!shareFolder.EndsWith ("\\"))
                shareFolder+="\\";

            Process process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo("NET");
            // The trailing backslash is trimmed so NET receives just \\server. The method waits
            // for the command to exit before uploading.
            startInfo.Arguments = "use \"" + shareServerIp.TrimEnd('\\') + "\" SHARE_PASSWORD_PLACEHOLDER /user:administrator";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo = startInfo;
            process.Start();
            process.WaitForExit();
            process.Close();

            WebClient client = new WebClient();
            client.Credentials = CredentialCache.DefaultCredentials;

            using (FileStream fs = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(fs);
                try
                {
                    // The cast to int stays in range because files of 2 MB or more were rejected
                    // above.
                    Byte[] DaphneBytes = br.ReadBytes((int)fs.Length);
                    if (string.IsNullOrEmpty(newFileName))
                        newFileName = Path.GetFileName(sourceFile);
                    //文件名中除去一些会引起系统问题的特殊字符
                    newFileName = newFileName.Replace("-", "").Replace("/", "").Replace(":", "").Replace(" ", "");
                    // Example: a name of my-report 1.doc has already been stripped to
                    // myreport1.doc and is appended to the share path built above.
                    string url = shareServerIp + shareFolder + newFileName;
                    string baseFolder = Path.GetFullPath(shareServerIp + shareFolder);
                    // The resolved target must still lie under the share folder, so a name whose
                    // relative segments lead outside it is refused.
                    if (!Path.GetFullPath(url).StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        Errmessage = "文件名不正确！";
                        return false;
                    }
                    // Passes the parent of the target file so its folder is made ready before
                    // writing.
                    ifExits(url.Substring(0, url.LastIndexOf("\\")));
                    // PUT sends the whole byte array as the content of the file at url.
                    client.UploadData(url, "PUT", DaphneBytes);
                    Errmessage = null;
                    return true;
                }
                catch (Exception ex)
                {
                    Log4netHelper.Error(ex);
                    // The full exception text, including the stack, goes back to the caller
                    // through Errmessage.
                    Errmessage = ex.ToString();
                    return false;
                }
                finally
                {
                    // The reader and stream are closed on every exit, including the early returns
                    // above.
                    br.Close();
                    fs.Close();
                    fs.Dispose();
                }
            }
        }
    }
}
