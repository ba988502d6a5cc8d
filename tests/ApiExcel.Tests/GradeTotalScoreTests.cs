/*
 * Tests for Program.GradeTotalScore. The output has one row per paper with fixed score columns,
 * plus optional environment, custom and element-group columns. The first test shows a two-row
 * header in which plain columns are merged vertically and the group column spans its sub-columns.
 * The second test has no title and only the fixed columns, and its data starts on row 2.
 */
using System.Linq;
using NPOI.SS.UserModel;
using Xunit;
using static ApiExcel.Tests.Workspace;

namespace ApiExcel.Tests
{
    public class GradeTotalScoreTests
    {
        /// <summary>
        /// Env, Custom and the two group scores (30, 25) are fixed. Only the name and the real
        /// score differ per paper.
        /// </summary>
        private static string Paper(string i_sName, int i_nReal)
        {
            return "<Paper><Name>" + i_sName + "</Name><TotalScore>100</TotalScore><RealScore>" + i_nReal +
                "</RealScore><Env>10</Env><Custom>20</Custom><Groups><G>30</G><G>25</G></Groups></Paper>";
        }

        private static string Tail(string i_sImage)
        {
            // Two papers follow each other, so the second lands one row below the first.
            return "<Papers>" + Paper("张三", 90) + Paper("李四", 75) + "</Papers><Template>样卷A</Template><Config>标准B</Config><Image>" + i_sImage + "</Image>";
        }

        [Fact]
        public void GradeTotalScore_WritesEnvCustomAndGroupColumns_UnderATwoRowHeader()
        {
            using (Workspace ws = new Workspace())
            {
                // The Replace call inserts a Groups list into the 图元组 column, which makes that
                // column a header with two sub-columns.
                string sXml = ws.Xml("total.xml", "<Sheet>T</Sheet><Title>统计</Title>" +
                    Columns("姓名", "总分", "实得分", "环境得分", "主观得分", "图元组").Replace("<Name>图元组</Name>", "<Name>图元组</Name><Groups><G>尺寸</G><G>标注</G></Groups>") +
                    Tail(ws.Jpeg("p.jpg")));

                Assert.Equal(1, Program.GradeTotalScore(sXml + "^" + ws.PathOf("out.xls")));

                ISheet sheet = Read(ws.PathOf("out.xls")).GetSheet("T");
                Assert.Equal("统计", Cell(sheet, 0, 0).StringCellValue);
                Assert.Equal("图元组", Cell(sheet, 1, 5).StringCellValue);
                Assert.Equal("尺寸", Cell(sheet, 2, 5).StringCellValue);
                Assert.Equal("标注", Cell(sheet, 2, 6).StringCellValue);
                string[] aMerged = Merged(sheet);
                // Columns without sub-headers are merged over both header rows (1-based rows 2–3).
                // 图元组 is merged across its two groups instead (F2:G2).
                Assert.Contains("A2:A3", aMerged);
                Assert.Contains("E2:E3", aMerged);
                Assert.Contains("F2:G2", aMerged);
                // The first data row is 3, and columns 1 to 6 read total, real, Env, Custom and
                // the two group scores.
                Assert.Equal(new double[] { 100, 90, 10, 20, 30, 25 }, Enumerable.Range(1, 6).Select(i => Cell(sheet, 3, i).NumericCellValue));
                Assert.Equal("李四", Cell(sheet, 4, 0).StringCellValue);
                Assert.Equal(75, Cell(sheet, 4, 2).NumericCellValue);
                Assert.Single(GradeScoreTests.PictureAnchors(sheet));
            }
        }

        [Fact]
        public void GradeTotalScore_WithoutOptionalHeaders_WritesOnlyTheFixedColumnsFromRow2()
        {
            using (Workspace ws = new Workspace())
            {
                string sXml = ws.Xml("total.xml", "<Sheet>T</Sheet>" + Columns("姓名", "总分", "实得分") + Tail(""));

                Program.GradeTotalScore(sXml + "^" + ws.PathOf("out.xls"));

                ISheet sheet = Read(ws.PathOf("out.xls")).GetSheet("T");
                Assert.Equal("张三", Cell(sheet, 2, 0).StringCellValue);
                Assert.Equal(90, Cell(sheet, 2, 2).NumericCellValue);
                Assert.Equal("李四", Cell(sheet, 3, 0).StringCellValue);
                // Column 3 has no cell, so GetCell returns null instead of a blank cell.
                Assert.Null(Cell(sheet, 2, 3));
            }
        }
    }
}
