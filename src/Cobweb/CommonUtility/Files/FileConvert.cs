/*
 * Converts a document to SWF by running an external printer executable whose path comes from the
 * FlashPrinterPath app setting. Convert dispatches on the requested type. ConvertToSwf first has
 * PrepareFolders create Download and View folders beside the source file. It then copies the
 * source into Download, deletes any earlier output, runs the tool, and counts the presence of the
 * .swf in View as success. On success the source file is deleted, so the copy in Download is what
 * remains of the input. Most failures are logged and reported as false, but a missing executable
 * throws.
 */
using System;
using System.IO;
using Cobweb.CommonUtility.Logger;
using System.Diagnostics;


namespace Cobweb.CommonUtility.Files
{
    public partial class FileConvert
    {

        /// <summary>
        /// 文件转换，根据指定的转换类型调用相应的方法完成转换
        /// </summary>
        /// <param name="sourceFile">文件路径（绝对路径）</param>
        /// <param name="convertType">待转换的文件类型</param>
        /// <returns></returns>
        public static bool Convert(string sourceFile, EFileConvetType convertType)
        {
            // Any type without a case here, including values outside the enum, falls through and
            // returns false.
            switch (convertType)
            {
                case EFileConvetType.Swf:
                    return ConvertToSwf(sourceFile);
                case EFileConvetType.Html:
                    return ConvertToHtml(sourceFile);
            }

            return false;
        }

        /// <summary>
        /// 初始化转换用到的一些路径
        /// 1.下载目录：将原始的文件存放在该目录。需要保证该目录的权限。该路径保存到原文件目录的Download子目录
        /// 2.展现目录：存放转换后的文件。该路径保存到原文件目录的View子目录
        /// </summary>
        /// <returns></returns>
        private static bool PrepareFolders(string sourceFile, out string downloadFilePath,out string viewFilePath)
        {
            // The out values start empty so the failure path still hands back defined strings;
            // only a successful run fills them.
            downloadFilePath = "";
            viewFilePath = "";

            string fileNamePrefix = "";
            string fileName = Path.GetFileName(sourceFile);
            int index = fileName.IndexOf('$');
            if (index > 0)
                fileNamePrefix = fileName.Substring(0, index);
            FileInfo fileInfo = new FileInfo(sourceFile);
            string realFileName = fileInfo.Name;

            // Both folders sit beside the source. For C:\docs\a.doc this gives C:\docs\Download\
            // and C:\docs\View\, and the out paths become C:\docs\Download\a.doc and
            // C:\docs\View\a.doc.
            string downloadPath = fileInfo.Directory.FullName + "\\Download\\";
            string viewPath = fileInfo.Directory.FullName + "\\View\\";
            try
            {
                // Only folder creation is guarded; if building the FileInfo or reading its
                // Directory above fails, the exception reaches the caller instead of returning
                // false.
                if (!Directory.Exists(downloadPath)) Directory.CreateDirectory(downloadPath);
                if (!Directory.Exists(viewPath)) Directory.CreateDirectory(viewPath);
                downloadFilePath = downloadPath + realFileName;
                viewFilePath = viewPath + realFileName;
                return true;
            }
            catch (Exception e)
            {
                Log4netHelper.Error("PrepareFolders", e);
                return false;
            }
        }

        /// <summary>
        /// 实现文件到SWF的转换
        /// </summary>
        /// <param name="sourceFile">文件路径（绝对路径）</param>
        /// <returns>转换能否成功</returns>
        public static bool ConvertToSwf(string sourceFile)
        {
            //运用外部工具转换为swf
            string flashPrinterExePath = CommonMethod.GetAppSettingsValue("FlashPrinterPath");

            // A missing or unset executable raises an exception instead of returning false, so
            // callers must handle both outcomes.
            if (!File.Exists(flashPrinterExePath))
            {
                throw new Exception("参数配置错误:exe文件不存在,不能进行文件转换.");
            }
            string downloadFilePath = "";
            string viewFilePath = "";
            if (!PrepareFolders(sourceFile, out  downloadFilePath, out viewFilePath)) return false;

            // The check ignores case because the extension is lowercased. Any other extension,
            // such as .docx or .xlsx, returns false without copying or running anything, though
            // PrepareFolders has already created the folders.
            string extType = Path.GetExtension(sourceFile).ToLower();
            //目前支持4种文档格式
            if (extType == ".doc" || extType == ".ppt" || extType == ".pdf" || extType == ".xls"
                || extType == ".html" || extType == ".htm" || extType == ".txt")
            {
                // Continuing the earlier example, C:\docs\View\a.doc becomes C:\docs\View\a.swf.
                viewFilePath = Path.ChangeExtension(viewFilePath, ".swf");

                //如果先前的转换过一次文件,删除以前的文件
                if (File.Exists(viewFilePath))
                {
                    // Removing the old output first matters because success is judged only by
                    // whether the .swf exists after the tool runs.
                    CommonMethod.DeleteFile(viewFilePath, DeleteFilePathType.PhysicsPath);
                }
 
                //复制待转换的文件到Download目录
                File.Copy(sourceFile, downloadFilePath, true);

                Process p = new Process();
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.FileName = flashPrinterExePath;
                //相对路径与绝对路径的区别已在exe里识别.
                p.StartInfo.Arguments = string.Format("{0} \"{1}\" -o \"{2}\"", flashPrinterExePath, sourceFile, viewFilePath);
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                
                try
                {
                    // The call blocks here until the tool process has exited; only then is its
                    // output checked.
                    p.Start();
                    while (!p.HasExited)
                    {
                    }
                    if (File.Exists(viewFilePath))
                    {
                        // The source is deleted only once output appears, leaving the Download
                        // copy made earlier as the kept input.
                        CommonMethod.DeleteFile(sourceFile, DeleteFilePathType.PhysicsPath);
                        return true;
                    }
                    else
                        return false;


                }
                catch (Exception e)
                {
                    Log4netHelper.Error("ConvertToSwf", e);
                    return false;

                }
                finally
                {
                    // Close runs on every path out of the try, releasing the Process object's
                    // resources.
                    p.Close();
                }
            }
            else
                return false;
            
        }
    }
}
