/*
 * Exercises file conversion and share uploads in real temp folders. Conversion must leave the
 * output under View and the source copy under Download beside the source, then delete the source.
 * The SWF test needs a converter path other than the test config's, so it runs FileConvert in a
 * separate AppDomain whose settings name a stub printer found on PATH. The HTML test uses the
 * default domain's settings.
 */
using System;
using System.IO;
using System.Linq;
using Cobweb.CommonUtility.Files;
using Xunit;

namespace Cobweb.CommonUtility.Tests
{
    public class FileTests
    {
        static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cobweb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Runs FileConvert in an AppDomain of its own whose config file holds FlashPrinterPath.
        /// </summary>
        public class ConverterInDomain : MarshalByRefObject
        {
            /// <summary>
            /// The instance lives in the new domain, so this call reads that domain's
            /// FlashPrinterPath setting.
            /// </summary>
            public bool Convert(string source, EFileConvetType type)
            {
                return FileConvert.Convert(source, type);
            }

            public static ConverterInDomain Create(string flashPrinterPath)
            {
                return InDomain.Create<ConverterInDomain>("FlashPrinterPath", flashPrinterPath);
            }
        }

        [Fact]
        public void ConvertToSwfRunsTheFlashPrinter()
        {
            // stubs/ is first on PATH (tests/run.sh).
            string printer = Environment.GetEnvironmentVariable("PATH").Split(':').Select(dir => Path.Combine(dir, "FlashPrinter")).First(File.Exists);
            ConverterInDomain converter = ConverterInDomain.Create(printer);
            string folder = NewFolder();
            string source = Path.Combine(folder, "report.txt");
            File.WriteAllText(source, "report");

            Assert.True(converter.Convert(source, EFileConvetType.Swf));
            Assert.True(File.Exists(Path.Combine(folder, "View", "report.swf")));
            Assert.Equal("report", File.ReadAllText(Path.Combine(folder, "Download", "report.txt")));
            Assert.False(File.Exists(source));
            string upper = Path.Combine(folder, "PLAN.TXT");
            File.WriteAllText(upper, "plan");
            // An upper-case extension is accepted, and the output keeps the base name's case with
            // a lower-case .swf extension.
            Assert.True(converter.Convert(upper, EFileConvetType.Swf));
            Assert.Equal("plan", File.ReadAllText(Path.Combine(folder, "View", "PLAN.swf")));

            string other = Path.Combine(folder, "image.png");
            File.WriteAllText(other, "png");
            // The png is refused with false, yet the same file with a missing printer throws, so
            // the printer check runs before the extension check.
            Assert.False(converter.Convert(other, EFileConvetType.Swf));
            Assert.ThrowsAny<Exception>(() => ConverterInDomain.Create(Path.Combine(folder, "none.exe")).Convert(other, EFileConvetType.Swf));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ConvertToHtmlRunsLibreOffice()
        {
            string folder = NewFolder();
            string source = Path.Combine(folder, "notes.txt");
            File.WriteAllText(source, "converted text");

            Assert.True(FileConvert.Convert(source, EFileConvetType.Html));
            Assert.Contains("converted text", File.ReadAllText(Path.Combine(folder, "View", "notes.html")));
            Assert.True(File.Exists(Path.Combine(folder, "Download", "notes.txt")));
            Assert.False(File.Exists(source));
            string other = Path.Combine(folder, "image.png");
            File.WriteAllText(other, "png");
            Assert.False(FileConvert.Convert(other, EFileConvetType.Html));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void UploadToShareFolderWritesIntoTheShare()
        {
            string share = NewFolder();
            // Turns the absolute temp path into a backslash path with no leading separator, the
            // share-folder form UploadToShareFolder takes.
            string shareFolder = share.TrimStart('/').Replace('/', '\\');
            string source = Path.Combine(share, "in.txt");
            File.WriteAllText(source, "upload");
            string message;
            try
            {
                // The space is dropped from the target name, so the file lands as outfile.txt and
                // message stays null.
                Assert.True(FileUploader.UploadToShareFolder(source, "cobwebshare", shareFolder, "out file.txt", out message));
                Assert.Null(message);
                Assert.Equal("upload", File.ReadAllText(Path.Combine(share, "outfile.txt")));
                Assert.Equal("upload", FileUploader.LoadTxtFile(Path.Combine(share, "outfile.txt")));
            }
            finally
            {
                Directory.Delete(share, true);
                // The code's own folder check makes the share's folder under /<server>.
                if (Directory.Exists("/cobwebshare")) Directory.Delete("/cobwebshare", true);
            }
        }

        [Fact]
        public void UploadToShareFolderRefusesBadInput()
        {
            string folder = NewFolder();
            string txt = Path.Combine(folder, "in.txt");
            File.WriteAllText(txt, "x");
            string exe = Path.Combine(folder, "in.exe");
            File.WriteAllText(exe, "x");
            string big = Path.Combine(folder, "big.txt");
            // Two MiB of zeros, which the size check refuses.
            File.WriteAllBytes(big, new byte[2 * 1024 * 1024]);
            string message;

            // Each case breaks one rule and keeps the others valid, so each message comes from a
            // single check. The cases are an .exe type, the size, an empty server, a server with a
            // space, and a name climbing out with ..\ parts.
            Assert.False(FileUploader.UploadToShareFolder(exe, "srv", "share", null, out message));
            Assert.Equal("不支持的文件类型", message);
            Assert.False(FileUploader.UploadToShareFolder(big, "srv", "share", null, out message));
            Assert.Equal("文件大小超出了上传的最大值！", message);
            Assert.False(FileUploader.UploadToShareFolder(txt, "", "share", null, out message));
            Assert.Equal("系统没有设置上传的服务器的IP地址和目录！", message);
            Assert.False(FileUploader.UploadToShareFolder(txt, "srv x", "share", null, out message));
            Assert.Equal("上传的服务器的IP地址不正确！", message);
            Assert.False(FileUploader.UploadToShareFolder(txt, "srv", "share", "..\\..\\x.txt", out message));
            Assert.Equal("文件名不正确！", message);
            Directory.Delete(folder, true);
        }
    }
}
