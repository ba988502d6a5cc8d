/*
 * Tests for Program.ExportHangerBOM. Its parameter text is output path, XML path, template path
 * and four flags, all joined by '^'. The first three flags choose which template sheets are
 * filled: unit prices, total prices and the parts list. The fourth selects the header fill colour.
 * Each test copies the shipped HangerBOM.xlsx template, exports, reads the workbook back and
 * checks texts, numbers and the 1-based formulas the export writes.
 */
using System;
using System.IO;
using System.Xml;
using NPOI.SS.UserModel;
using Xunit;
using static ApiExcel.Tests.Workspace;

namespace ApiExcel.Tests
{
    public class HangerBOMTests
    {
        /// <summary>
        /// Passing null for i_sNumber leaves out the 品号 element entirely. Sets (3), parts per set
        /// (6) and weight (7.2) are fixed.
        /// </summary>
        private static string Part(string i_sNumber, string i_sName, string i_sCount, string i_sPrice, string i_sUnitWeight)
        {
            return "<Item>" + (i_sNumber == null ? "" : "<品号>" + i_sNumber + "</品号>") + "<品名>" + i_sName + "</品名><数量>" + i_sCount +
                "</数量><单价>" + i_sPrice + "</单价><套数>3</套数><套零件数>6</套零件数><单位重量>" + i_sUnitWeight + "</单位重量><重量>7.2</重量></Item>";
        }

        /// <summary>
        /// The detail items vary per test, but ProductItems are always P001 ×6 and P002 ×12. The
        /// parts-list sheet reads those, not the detail counts.
        /// </summary>
        private static string HangerXml(Workspace i_ws, string i_sDetailItems)
        {
            return i_ws.Xml("hanger.xml", "<DetailViews><View><Name>ZJ-01</Name><Items>" + i_sDetailItems + "</Items></View></DetailViews>" +
                "<TotalPrices><Rigid><Item><Name>刚性</Name><Price>120</Price><Count>3</Count></Item></Rigid>" +
                "<Seismic><Item><Name>抗震</Name><Price>260</Price><Count>2</Count></Item></Seismic></TotalPrices>" +
                "<ProductItems><Items>" + Part("P001", "槽钢", "6", "15.5", "1.2") + Part("P002", "螺栓", "12", "0.8", "0.1") + "</Items></ProductItems>");
        }

        /// <summary>
        /// Runs ExportHangerBOM on a copy of the shipped template and reads the workbook back.
        /// </summary>
        private static IWorkbook Export(Workspace i_ws, string i_sXml, string i_sFlags)
        {
            // The template is copied from the test output's Templates folder into the workspace,
            // and the copy's path is passed.
            string sTemplate = i_ws.PathOf("template.xlsx");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", "HangerBOM.xlsx"), sTemplate);
            // The flags text itself contains '^', so together with the three paths it forms seven
            // '^'-separated fields. Any exception from the export passes through before the read.
            Assert.Equal(1, Program.ExportHangerBOM(i_ws.PathOf("out.xlsx") + "^" + i_sXml + "^" + sTemplate + "^" + i_sFlags));
            return Read(i_ws.PathOf("out.xlsx"));
        }

        private static string Formula(ISheet i_Sheet, int i_nRow, int i_nColumn)
        {
            return Cell(i_Sheet, i_nRow, i_nColumn).CellFormula;
        }

        [Fact]
        public void ExportHangerBOM_FillsTheThreeTemplateSheets()
        {
            using (Workspace ws = new Workspace())
            {
                IWorkbook workbook = Export(ws, HangerXml(ws, Part("P001", "槽钢", "2", "15.5", "1.2") + Part("P002", "螺栓", "4", "0.8", "0.1")), "1^1^1^1");

                ISheet unit = workbook.GetSheet("支架单价");
                // The view label is on row 6 and the column header on row 7. Items start on row 8
                // and are numbered as two-digit text.
                Assert.Equal("支架编号 : ZJ-01", Cell(unit, 6, 0).StringCellValue);
                Assert.Equal("品号", Cell(unit, 7, 1).StringCellValue);
                Assert.Equal("01", Cell(unit, 8, 0).StringCellValue);
                Assert.Equal("P001", Cell(unit, 8, 1).StringCellValue);
                Assert.Equal(15.5, Cell(unit, 8, 4).NumericCellValue);
                Assert.Equal("ZJ-01", Cell(unit, 8, 7).StringCellValue);
                Assert.Equal("02", Cell(unit, 9, 0).StringCellValue);
                Assert.Equal("小计:", Cell(unit, 10, 1).StringCellValue);
                // Formulas use 1-based rows: item row 8 gives D9*E9. The subtotal one row past the
                // last item sums from the header row, G8, through the last item, G10.
                Assert.Equal("D9*E9", Formula(unit, 8, 6));
                Assert.Equal("D10*E10", Formula(unit, 9, 6));
                Assert.Equal("SUM(G8:G10)", Formula(unit, 10, 6));
                Assert.Equal("SUM(L8:L10)", Formula(unit, 10, 11));

                ISheet total = workbook.GetSheet("支架总价");
                Assert.Equal("刚性", Cell(total, 9, 2).StringCellValue);
                Assert.Equal("抗震", Cell(total, 10, 2).StringCellValue);
                // Total-price items sit on rows 9 and 10, and their sum on row 11 covers 1-based
                // F9:F11.
                Assert.Equal("D11*E11", Formula(total, 10, 5));
                Assert.Equal("SUM(F9:F11)", Formula(total, 11, 5));

                ISheet product = workbook.GetSheet("支架料单");
                // Count 12 comes from ProductItems, not from the detail count of 4.
                Assert.Equal("螺栓", Cell(product, 9, 2).StringCellValue);
                Assert.Equal(12, Cell(product, 9, 3).NumericCellValue);
                Assert.Equal("总计:", Cell(product, 10, 1).StringCellValue);
                Assert.Equal("D10*G10", Formula(product, 9, 7));
                // The two parts rows are 8 and 9, so the 总计 row 10 sums 1-based rows 9–10.
                Assert.Equal("SUM(F9:F10)", Formula(product, 10, 5));
                Assert.Equal("SUM(H9:H10)", Formula(product, 10, 7));
            }
        }

        [Fact]
        public void ExportHangerBOM_XmlThatFailsToParse_IsPassedOnAndWritesNothing()
        {
            using (Workspace ws = new Workspace())
            {
                File.WriteAllText(ws.PathOf("bad.xml"), "<Root><DetailViews>");

                // The unclosed XML raises XmlException, which propagates before any output file is
                // created.
                Assert.Throws<XmlException>(() => Export(ws, ws.PathOf("bad.xml"), "1^1^1^1"));
                Assert.False(File.Exists(ws.PathOf("out.xlsx")));
            }
        }

        [Fact]
        public void ExportHangerBOM_FillsOnlyTheSheetsWhoseFlagIs1()
        {
            using (Workspace ws = new Workspace())
            {
                // Only a flag equal to "1" fills its sheet, so both "0" and "2" skip it.
                IWorkbook workbook = Export(ws, HangerXml(ws, Part("P001", "槽钢", "2", "15.5", "1.2")), "0^1^2^1");

                // Zero rows on a skipped sheet shows that all its content comes from the export,
                // not from the template.
                Assert.Equal(0, workbook.GetSheet("支架单价").PhysicalNumberOfRows);
                Assert.Equal("刚性", Cell(workbook.GetSheet("支架总价"), 9, 2).StringCellValue);
                Assert.Equal(0, workbook.GetSheet("支架料单").PhysicalNumberOfRows);
            }
        }

        [Theory]
        [InlineData("1", 10)]   // IndexedColors.Red
        [InlineData("2", 58)]   // IndexedColors.DarkGreen
        public void ExportHangerBOM_HeaderFillFollowsIsAkalm_AndTextIs10Pt(string i_sIsAkalm, short i_nFill)
        {
            using (Workspace ws = new Workspace())
            {
                // Only the unit-price sheet is filled here. The fourth flag alone decides the
                // header fill.
                IWorkbook workbook = Export(ws, HangerXml(ws, Part("P001", "槽钢", "2", "15.5", "1.2")), "1^0^0^" + i_sIsAkalm);

                ISheet unit = workbook.GetSheet("支架单价");
                Assert.Equal(i_nFill, Cell(unit, 7, 0).CellStyle.FillForegroundColor);
                Assert.Equal(10, Cell(unit, 7, 0).CellStyle.GetFont(workbook).FontHeightInPoints);
                Assert.Equal(10, Cell(unit, 6, 0).CellStyle.GetFont(workbook).FontHeightInPoints);
                // The 10 pt size applies to the view label, the column header and the data cells
                // alike.
                Assert.Equal(10, Cell(unit, 8, 1).CellStyle.GetFont(workbook).FontHeightInPoints);
            }
        }

        [Fact]
        public void ExportHangerBOM_LeavesItemsWithoutPartNumberOutOfTheUnitPrices()
        {
            using (Workspace ws = new Workspace())
            {
                // The middle item has no 品号, so it should not take a row.
                IWorkbook workbook = Export(ws, HangerXml(ws, Part("P001", "槽钢", "2", "15.5", "1.2") + Part(null, "说明", "9", "9", "9") + Part("P002", "螺栓", "4", "0.8", "0.1")), "1^0^0^1");

                ISheet unit = workbook.GetSheet("支架单价");
                // P002 moves up to row 9 and is numbered 02. Its formulas are the same as in the
                // two-item export.
                Assert.Equal("P002", Cell(unit, 9, 1).StringCellValue);
                Assert.Equal("02", Cell(unit, 9, 0).StringCellValue);
                Assert.Equal("小计:", Cell(unit, 10, 1).StringCellValue);
                Assert.Equal("D10*E10", Formula(unit, 9, 6));
                Assert.Equal("SUM(G8:G10)", Formula(unit, 10, 6));
            }
        }
    }
}
