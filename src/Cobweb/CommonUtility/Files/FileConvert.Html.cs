/*
 * Converts one file to HTML with the headless converter named by the HtmlConverterPath setting.
 * The source is copied to the download path from PrepareFolders, the converter writes into the
 * view folder, and the source is deleted only when the expected HTML appears. A missing converter
 * throws; every other failure returns false.
 */
using System;
using System.IO;
using System.Diagnostics;
using Cobweb.CommonUtility.Logger;

namespace Cobweb.CommonUtility.Files
{
    public partial class FileConvert
    {
        /// <summary>
        /// 实现文件到HTML的转换（LibreOffice soffice）
        /// </summary>
        /// <param name="sourceFile">文件路径（绝对路径）</param>
        /// <returns>转换能否成功</returns>
        public static bool ConvertToHtml(string sourceFile)
        {
            string converterExePath = CommonMethod.GetAppSettingsValue("HtmlConverterPath");
            if (!File.Exists(converterExePath))
            {
                throw new Exception("参数配置错误:exe文件不存在,不能进行文件转换.");
            }
            string downloadFilePath, viewFilePath;
            if (!PrepareFolders(sourceFile, out downloadFilePath, out viewFilePath)) return false;

            // ToLower makes the check case-insensitive, so A.DOC passes, while .docx and any
            // unlisted extension return false.
            string extType = Path.GetExtension(sourceFile).ToLower();
            if (!(extType == ".doc" || extType == ".ppt" || extType == ".pdf" || extType == ".xls"
                || extType == ".html" || extType == ".htm" || extType == ".txt"))
                return false;

            // The converter names its output after the input's base name, so for report.doc the
            // final check looks for report.html in the view folder.
            viewFilePath = Path.ChangeExtension(viewFilePath, ".html");
            if (File.Exists(viewFilePath))
            {
                // A stale output is removed first so the later existence check cannot pass on an
                // old file.
                CommonMethod.DeleteFile(viewFilePath, DeleteFilePathType.PhysicsPath);
            }
            File.Copy(sourceFile, downloadFilePath, true);

            //PrepareFolders用'\\'拼接路径，soffice需要本平台的分隔符
            string viewFolder = Path.GetDirectoryName(viewFilePath.Replace('\\', Path.DirectorySeparatorChar));
            ProcessStartInfo startInfo = new ProcessStartInfo(converterExePath, string.Format("--headless --convert-to html --outdir \"{0}\" \"{1}\"",
                viewFolder, downloadFilePath.Replace('\\', Path.DirectorySeparatorChar)));
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = false;
            try
            {
                using (Process p = Process.Start(startInfo))
                {
                    p.WaitForExit();
                }
                if (!File.Exists(viewFilePath)) return false;
                // The copy in the download path stays; only the original goes.
                CommonMethod.DeleteFile(sourceFile, DeleteFilePathType.PhysicsPath);
                return true;
            }
            catch (Exception e)
            {
                Log4netHelper.Error("ConvertToHtml", e);
                return false;
            }
        }
    }
}
