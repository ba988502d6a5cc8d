/*
 * Tests for Program.GradeUserScore. The summary sheet of papers is written first. Then each
 * paper's ScorePath XML becomes its own sheet, named by that XML's Sheet element and laid out by
 * its own level.
 */
using NPOI.SS.UserModel;
using Xunit;
using static ApiExcel.Tests.Workspace;

namespace ApiExcel.Tests
{
    public class GradeUserScoreTests
    {
        [Fact]
        public void GradeUserScore_WritesTheSummaryFirst_ThenEachPapersScoreTableAsASheet()
        {
            using (Workspace ws = new Workspace())
            {
                // ScorePath holds the path of a complete score XML. Paper A uses level 0
                // (detailed) and paper B uses level 1 (compact).
                string sXml = ws.Xml("user.xml", "<Sheet>汇总</Sheet><Title>成绩</Title>" + Columns("姓名", "总分", "实得分", "文件") + "<Papers>" +
                    "<Paper><Name>张三</Name><TotalScore>100</TotalScore><RealScore>85</RealScore><Path>a.dwg</Path><ScorePath>" + GradeScoreTests.ScoreXml(ws, "A", 0) + "</ScorePath></Paper>" +
                    "<Paper><Name>李四</Name><TotalScore>100</TotalScore><RealScore>70</RealScore><Path>b.dwg</Path><ScorePath>" + GradeScoreTests.ScoreXml(ws, "B", 1) + "</ScorePath></Paper></Papers>");

                Assert.Equal(1, Program.GradeUserScore(sXml + "^" + ws.PathOf("out.xls")));

                IWorkbook workbook = Read(ws.PathOf("out.xls"));
                // One summary plus two paper sheets gives 3.
                Assert.Equal(3, workbook.NumberOfSheets);
                ISheet summary = workbook.GetSheetAt(0);
                Assert.Equal("汇总", summary.SheetName);
                Assert.Equal("成绩", Cell(summary, 0, 0).StringCellValue);
                Assert.Equal("张三", Cell(summary, 2, 0).StringCellValue);
                Assert.Equal(70, Cell(summary, 3, 2).NumericCellValue);
                Assert.Equal("b.dwg", Cell(summary, 3, 3).StringCellValue);
                Assert.Equal("A", workbook.GetSheetAt(1).SheetName);
                // The detailed header is on row 15, while the compact sheet (336) has its
                // numbering header on row 2.
                Assert.Equal("评分项", Cell(workbook.GetSheetAt(1), 15, 0).StringCellValue);
                ISheet compact = workbook.GetSheetAt(2);
                Assert.Equal("B", compact.SheetName);
                Assert.Equal("序号", Cell(compact, 2, 0).StringCellValue);
                // The compact table's title keeps the bold 20 pt title style of a standalone export.
                Assert.Equal(20, Cell(compact, 0, 0).CellStyle.GetFont(workbook).FontHeightInPoints);
            }
        }
    }
}
