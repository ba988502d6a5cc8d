/*
 * Tests for Program.ExportSkeletonBOM. Each Item element holds child elements named after the
 * columns. With no title the column header lands on row 1 and the items follow from row 2.
 * Whole-number text becomes a numeric cell, while any other text, such as "1a" or "2.5", is kept
 * as a string.
 */
using NPOI.SS.UserModel;
using Xunit;
using static ApiExcel.Tests.Workspace;

namespace ApiExcel.Tests
{
    public class SkeletonBOMTests
    {
        [Fact]
        public void ExportSkeletonBOM_WritesHeaderAndItems()
        {
            using (Workspace ws = new Workspace())
            {
                // The item's element names match the column names.
                string sXml = ws.Xml("skeleton.xml", "<Sheet>骨架</Sheet>" + Columns("序号", "名称", "类型", "数量") +
                    "<Items><Item><序号>1</序号><名称>立柱</名称><类型>H型钢</类型><数量>4</数量></Item>" +
                    "<Item><序号>2</序号><名称>横梁</名称><类型>槽钢</类型><数量>6</数量></Item></Items>");

                Assert.Equal(1, Program.ExportSkeletonBOM(sXml + "^" + ws.PathOf("out.xls")));

                ISheet sheet = Read(ws.PathOf("out.xls")).GetSheet("骨架");
                Assert.Equal("数量", Cell(sheet, 1, 3).StringCellValue);
                Assert.Equal(1, Cell(sheet, 2, 0).NumericCellValue);
                Assert.Equal("立柱", Cell(sheet, 2, 1).StringCellValue);
                Assert.Equal("槽钢", Cell(sheet, 3, 2).StringCellValue);
                // "6" is a whole number, so it is stored as the number 6.
                Assert.Equal(6, Cell(sheet, 3, 3).NumericCellValue);
            }
        }

        [Fact]
        public void ExportSkeletonBOM_KeepsTextThatIsNotAWholeNumber()
        {
            using (Workspace ws = new Workspace())
            {
                string sXml = ws.Xml("skeleton.xml", "<Sheet>骨架</Sheet>" + Columns("序号", "名称", "类型", "数量") +
                    "<Items><Item><序号>1a</序号><名称>立柱</名称><类型>H型钢</类型><数量>2.5</数量></Item></Items>");

                Program.ExportSkeletonBOM(sXml + "^" + ws.PathOf("out.xls"));

                ISheet sheet = Read(ws.PathOf("out.xls")).GetSheet("骨架");
                Assert.Equal("1a", Cell(sheet, 2, 0).StringCellValue);
                // "2.5" is not a whole number, so it stays text instead of becoming 2.5.
                Assert.Equal("2.5", Cell(sheet, 2, 3).StringCellValue);
            }
        }
    }
}
