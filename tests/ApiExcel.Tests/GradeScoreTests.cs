/*
 * Tests for Program.GradeScore. The LimitAtElementGroupLevel value selects the layout. Level 0 is
 * detailed: labelled header rows, a table header on row 15, light-orange rows where points were
 * lost, and three pictures to the right. Level 1 is compact: a merged title, a numbering column, a
 * total footer and pictures below the table. ScoreXml and PictureAnchors are public because the
 * other grading test classes reuse them.
 */
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;
using static ApiExcel.Tests.Workspace;

namespace ApiExcel.Tests
{
    public class GradeScoreTests
    {
        /// <summary>
        /// A score table XML: four columns, two rows (the second lost points), three pictures.
        /// </summary>
        public static string ScoreXml(Workspace i_ws, string i_sName, int i_nLevel)
        {
            // One blank JPEG serves for all three picture elements.
            string sImage = i_ws.Jpeg(i_sName + ".jpg");
            // i_nLevel goes into LimitAtElementGroupLevel and so chooses the layout. The second
            // row scores 35 of 50 to trigger the lost-points fill.
            return i_ws.Xml(i_sName + ".xml", "<Sheet>" + i_sName + "</Sheet><LimitAtElementGroupLevel>" + i_nLevel +
                "</LimitAtElementGroupLevel><Title>评分表</Title><Template>样卷A</Template><Config>标准B</Config>" +
                "<TotalScore>100</TotalScore><RealScore>85</RealScore>" + Columns("评分项", "满分", "得分", "说明") +
                "<Rows><Row><c0>尺寸</c0><c1>50</c1><c2>50</c2><c3>对</c3></Row><Row><c0>标注</c0><c1>50</c1><c2>35</c2><c3>缺</c3></Row></Rows>" +
                "<Tempate_Image>" + sImage + "</Tempate_Image><OnlyError_Image>" + sImage + "</OnlyError_Image><Paper_Image>" + sImage + "</Paper_Image>");
        }

        /// <summary>
        /// Returns the anchors of the sheet's pictures in drawing order. It assumes an .xls sheet,
        /// because it casts to HSSFPatriarch and HSSFClientAnchor.
        /// </summary>
        public static HSSFClientAnchor[] PictureAnchors(ISheet i_Sheet)
        {
            return ((HSSFPatriarch)i_Sheet.DrawingPatriarch).Children.OfType<HSSFPicture>().Select(p => (HSSFClientAnchor)p.Anchor).ToArray();
        }

        [Fact]
        public void GradeScore_DetailedLayout_LabelsHeaderRows_MarksLostPoints_PicturesToTheRight()
        {
            using (Workspace ws = new Workspace())
            {
                Assert.Equal(1, Program.GradeScore(ScoreXml(ws, "S", 0) + "^" + ws.PathOf("out.xls")));

                ISheet sheet = Read(ws.PathOf("out.xls")).GetSheet("S");
                Assert.Equal("[样卷]", Cell(sheet, 0, 0).StringCellValue);
                Assert.Equal("样卷A", Cell(sheet, 0, 3).StringCellValue);
                Assert.Equal("[评分标准]", Cell(sheet, 1, 0).StringCellValue);
                // Total and real score go into column D of rows 2 and 3.
                Assert.Equal(100, Cell(sheet, 2, 3).NumericCellValue);
                Assert.Equal(85, Cell(sheet, 3, 3).NumericCellValue);
                // The column header is on row 15, with the two data rows following on 16 and 17.
                Assert.Equal(new[] { "评分项", "满分", "得分", "说明" }, Enumerable.Range(0, 4).Select(i => Cell(sheet, 15, i).StringCellValue));
                Assert.Equal("尺寸", Cell(sheet, 16, 0).StringCellValue);
                Assert.Equal(35, Cell(sheet, 17, 2).NumericCellValue);
                Assert.Equal(FillPattern.NoFill, Cell(sheet, 16, 0).CellStyle.FillPattern);
                // The full-score row 16 has no fill, while row 17 (35 of 50) gets the light-orange
                // fill.
                Assert.Equal(IndexedColors.LightOrange.Index, Cell(sheet, 17, 0).CellStyle.FillForegroundColor);
                // All pictures sit on row 0, six columns apart: 5, 11, 17.
                Assert.Equal(new[] { "0:5", "0:11", "0:17" }, PictureAnchors(sheet).Select(a => a.Row1 + ":" + a.Col1));
            }
        }

        [Fact]
        public void GradeScore_CompactLayout_NumbersRows_AddsTotalFooter_PicturesBelow()
        {
            using (Workspace ws = new Workspace())
            {
                Program.GradeScore(ScoreXml(ws, "S", 1) + "^" + ws.PathOf("out.xls"));

                ISheet sheet = Read(ws.PathOf("out.xls")).GetSheet("S");
                Assert.Equal("评分表", Cell(sheet, 0, 0).StringCellValue);
                Assert.Equal("A1:D1", sheet.GetMergedRegion(0).FormatAsString());
                // The compact header starts with a numbering column, which pushes the XML columns
                // one place to the right.
                Assert.Equal(new[] { "序号", "评分项", "满分", "得分" }, Enumerable.Range(0, 4).Select(i => Cell(sheet, 2, i).StringCellValue));
                Assert.Equal(1, Cell(sheet, 3, 0).NumericCellValue);
                Assert.Equal("尺寸", Cell(sheet, 3, 1).StringCellValue);
                Assert.Equal(2, Cell(sheet, 4, 0).NumericCellValue);
                Assert.Equal(35, Cell(sheet, 4, 3).NumericCellValue);
                // The compact layout does not colour the lost-points row.
                Assert.Equal(FillPattern.NoFill, Cell(sheet, 4, 0).CellStyle.FillPattern);
                // The footer on row 6 puts 总分 in column B, the total 100 in C and the real score
                // 85 in D.
                Assert.Equal("总分", Cell(sheet, 6, 1).StringCellValue);
                Assert.Equal(100, Cell(sheet, 6, 2).NumericCellValue);
                Assert.Equal(85, Cell(sheet, 6, 3).NumericCellValue);
                // Pictures go below the footer on row 7, in columns 0, 2 and 3.
                Assert.Equal(new[] { "7:0", "7:2", "7:3" }, PictureAnchors(sheet).Select(a => a.Row1 + ":" + a.Col1));
            }
        }
    }
}
