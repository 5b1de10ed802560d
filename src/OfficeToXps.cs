using System;
using System.IO;

namespace OfficeDocs
{
    /// <summary>
    /// How a conversion to XPS ended
    /// </summary>
    public enum ConversionResult
    {
        OK,
        SourceFileNotFound,
        UnsupportedFileType,
        OfficeFailed
    }

    /// <summary>
    /// What ConvertToXps hands back to its caller
    /// </summary>
    public class OfficeToXpsConversionResult
    {
        public OfficeToXpsConversionResult(ConversionResult result)
        {
            Result = result;
        }

        public ConversionResult Result { get; }
    }

    /// <summary>
    /// Has the installed Microsoft Office write a Word, Excel or PowerPoint file as XPS, through
    /// late-bound COM automation
    /// </summary>
    public static class OfficeToXps
    {
        private const int WdExportFormatXPS = 18;
        private const int WdDoNotSaveChanges = 0;
        private const int XlTypeXPS = 1;
        private const int PpSaveAsXPS = 33;
        private const int MsoTrue = -1;
        private const int MsoFalse = 0;

        /// <summary>
        /// Writes the source document as XPS at the given path; never throws
        /// </summary>
        /// <param name="sourceFilePath">a .doc, .docx, .xls, .xlsx, .ppt or .pptx file</param>
        /// <param name="resultFilePath">where the XPS file is written</param>
        /// <returns>OK, or the way the conversion failed</returns>
        public static OfficeToXpsConversionResult ConvertToXps(string sourceFilePath, ref string resultFilePath)
        {
            if (!File.Exists(sourceFilePath))
            {
                return new OfficeToXpsConversionResult(ConversionResult.SourceFileNotFound);
            }

            switch (Path.GetExtension(sourceFilePath).ToLowerInvariant())
            {
                case ".doc":
                case ".docx":
                    return ConvertWith("Word.Application", WordToXps, sourceFilePath, resultFilePath);
                case ".xls":
                case ".xlsx":
                    return ConvertWith("Excel.Application", ExcelToXps, sourceFilePath, resultFilePath);
                case ".ppt":
                case ".pptx":
                    return ConvertWith("PowerPoint.Application", PowerPointToXps, sourceFilePath, resultFilePath);
                default:
                    return new OfficeToXpsConversionResult(ConversionResult.UnsupportedFileType);
            }
        }

        /// <summary>
        /// Starts the Office application, lets it export the file and quits it whatever happens
        /// </summary>
        /// <param name="progId">the application's COM ProgID</param>
        /// <param name="export">opens, exports and closes the file in that application</param>
        /// <param name="sourceFilePath"></param>
        /// <param name="xpsFilePath"></param>
        /// <returns>OK, or OfficeFailed when Office could not be started or could not open or export the file</returns>
        private static OfficeToXpsConversionResult ConvertWith(string progId, Action<dynamic, string, string> export,
                                                               string sourceFilePath, string xpsFilePath)
        {
            try
            {
                dynamic application = Activator.CreateInstance(Type.GetTypeFromProgID(progId, true));
                try
                {
                    export(application, sourceFilePath, xpsFilePath);
                }
                finally
                {
                    application.Quit();
                }
                return new OfficeToXpsConversionResult(ConversionResult.OK);
            }
            catch (Exception)
            {
                return new OfficeToXpsConversionResult(ConversionResult.OfficeFailed);
            }
        }

        /// <summary>
        /// Word: Documents.Open(FileName, ConfirmConversions, ReadOnly), then ExportAsFixedFormat
        /// </summary>
        private static void WordToXps(dynamic word, string sourceFilePath, string xpsFilePath)
        {
            dynamic document = word.Documents.Open(sourceFilePath, false, true);
            try
            {
                document.ExportAsFixedFormat(xpsFilePath, WdExportFormatXPS);
            }
            finally
            {
                document.Close(WdDoNotSaveChanges);
            }
        }

        /// <summary>
        /// Excel: Workbooks.Open(Filename, UpdateLinks, ReadOnly), then ExportAsFixedFormat
        /// </summary>
        private static void ExcelToXps(dynamic excel, string sourceFilePath, string xpsFilePath)
        {
            dynamic workbook = excel.Workbooks.Open(sourceFilePath, 0, true);
            try
            {
                workbook.ExportAsFixedFormat(XlTypeXPS, xpsFilePath);
            }
            finally
            {
                workbook.Close(false);
            }
        }

        /// <summary>
        /// PowerPoint: Presentations.Open(FileName, ReadOnly, Untitled, WithWindow), then SaveAs;
        /// PowerPoint refuses Visible = false, so the presentation is opened without a window
        /// </summary>
        private static void PowerPointToXps(dynamic powerPoint, string sourceFilePath, string xpsFilePath)
        {
            dynamic presentation = powerPoint.Presentations.Open(sourceFilePath, MsoTrue, MsoFalse, MsoFalse);
            try
            {
                presentation.SaveAs(xpsFilePath, PpSaveAsXPS);
            }
            finally
            {
                presentation.Close();
            }
        }
    }
}
