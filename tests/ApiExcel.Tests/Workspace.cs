/*
 * Test scaffolding for the export tests. Each Workspace is a fresh folder, named by a GUID under
 * the temp directory, and it is deleted recursively on Dispose. Xml, Jpeg and PathOf produce files
 * and paths inside it. The static helpers build column XML and read workbooks back.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;

namespace ApiExcel.Tests
{
    /// <summary>
    /// A temporary folder for one test's XML, pictures and workbooks.
    /// </summary>
    public sealed class Workspace : IDisposable
    {
        /// <summary>
        /// The "ApiExcel Tests" folder name contains a space, so every path a test passes has one.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "ApiExcel Tests", Guid.NewGuid().ToString("N"));

        public Workspace()
        {
            Directory.CreateDirectory(Dir);
        }

        public string PathOf(string i_sName)
        {
            return Path.Combine(Dir, i_sName);
        }

        public string Xml(string i_sName, string i_sRootContent)
        {
            string sPath = PathOf(i_sName);
            // Content is wrapped in a Root element with a UTF-8 declaration, and the returned path
            // points to the written file.
            File.WriteAllText(sPath, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Root>" + i_sRootContent + "</Root>");
            return sPath;
        }

        public string Jpeg(string i_sName)
        {
            string sPath = PathOf(i_sName);
            // The picture is a blank 48×32 bitmap saved as JPEG, which is enough for the exports
            // to embed it.
            using (Bitmap bitmap = new Bitmap(48, 32))
            {
                bitmap.Save(sPath, ImageFormat.Jpeg);
            }
            return sPath;
        }

        /// <summary>
        /// A Columns element with one Column of width 10 per name.
        /// </summary>
        public static string Columns(params string[] i_aNames)
        {
            string sColumns = "";
            foreach (string sName in i_aNames)
            {
                // The same width of 10 is used for every column.
                sColumns += "<Column><Name>" + sName + "</Name><Width>10</Width></Column>";
            }
            return "<Columns>" + sColumns + "</Columns>";
        }

        public static IWorkbook Read(string i_sPath)
        {
            using (FileStream stream = File.OpenRead(i_sPath))
            {
                // WorkbookFactory chooses .xls or .xlsx from the content. The stream is closed
                // once the workbook is loaded into memory.
                return WorkbookFactory.Create(stream);
            }
        }

        public static ICell Cell(ISheet i_Sheet, int i_nRow, int i_nColumn)
        {
            // A missing row throws NullReferenceException, while a missing cell on an existing row
            // returns null.
            return i_Sheet.GetRow(i_nRow).GetCell(i_nColumn);
        }

        public static string[] Merged(ISheet i_Sheet)
        {
            // Regions are returned in the sheet's order as A1-style strings such as "B3:B18".
            return Enumerable.Range(0, i_Sheet.NumMergedRegions).Select(i => i_Sheet.GetMergedRegion(i).FormatAsString()).ToArray();
        }

        public void Dispose()
        {
            // The true argument deletes the folder with all test files and outputs.
            Directory.Delete(Dir, true);
        }
    }
}
