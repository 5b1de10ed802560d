using System;
using System.IO;
using Xunit;

namespace OfficeDocs.Tests
{
    /// <summary>
    /// The Open button's conversion: each way it fails comes back as its own result, never as an exception
    /// </summary>
    public class OfficeToXpsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public OfficeToXpsTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Converts the file as Button_Click does, with the XPS file beside it
        /// </summary>
        private ConversionResult Convert(string sourceFilePath)
        {
            string xpsFilePath = sourceFilePath + ".xps";
            return OfficeToXps.ConvertToXps(sourceFilePath, ref xpsFilePath).Result;
        }

        private string CreateFile(string name)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllText(path, "not an Office document");
            return path;
        }

        [Fact]
        public void MissingSourceFileIsNotFound()
        {
            Assert.Equal(ConversionResult.SourceFileNotFound, Convert(Path.Combine(_folder, "missing.docx")));
        }

        [Fact]
        public void FileOfAnotherTypeIsRefused()
        {
            Assert.Equal(ConversionResult.UnsupportedFileType, Convert(CreateFile("notes.txt")));
        }

        [Fact]
        public void WithoutOfficeTheConversionFails()
        {
            Assert.Equal(ConversionResult.OfficeFailed, Convert(CreateFile("report.docx")));
        }
    }
}
