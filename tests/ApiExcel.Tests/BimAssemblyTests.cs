/*
 * Tests for Program.Cabletray and Program.Piping. Each test writes product XML into a temporary
 * Workspace and passes "xml path^output path" as the parameter text. It then reads the .xls back
 * with NPOI and checks cells, merged regions and picture anchors. Category builds one Product
 * element, and TrayXml or PipingXml wrap products with the sheet name, title and column list. The
 * expected layout gives each category a 16-row block from row 2, with its name and picture merged
 * down columns B and C. A missing piping field aborts the export without writing a file.
 */
using System;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using Xunit;
using static ApiExcel.Tests.Workspace;

namespace ApiExcel.Tests
{
    public class BimAssemblyTests
    {
        /// <summary>
        /// Items are concatenated exactly as given, so no items gives an empty Items element. An
        /// empty path means the category gets no picture.
        /// </summary>
        private static string Category(string i_sName, string i_sPath, params string[] i_aItems)
        {
            return "<Product><Name>" + i_sName + "</Name><Path>" + i_sPath + "</Path><Items>" + string.Concat(i_aItems) + "</Items></Product>";
        }

        /// <summary>
        /// The ten column names fix the cell indices the tests read, from 0 (序号) to 9 (描述). Returns
        /// the path of the written tray.xml.
        /// </summary>
        private static string TrayXml(Workspace i_ws, string i_sProducts)
        {
            return i_ws.Xml("tray.xml", "<Sheet>桥架</Sheet><Title>桥架BOM</Title>" +
                Columns("序号", "类别", "图片", "编码", "规格", "长度1", "长度2", "数量", "备注", "描述") + "<Products>" + i_sProducts + "</Products>");
        }

        [Fact]
        public void Cabletray_GivesEachCategory16MergedRowsWithItsPicture()
        {
            using (Workspace ws = new Workspace())
            {
                // The first category has a picture and two items with mixed "mm" and bare numbers.
                // The second has no picture, and its lengths and description are empty.
                string sXml = TrayXml(ws, Category("直通", ws.Jpeg("p.jpg"),
                        "<Item><Code>CT-01</Code><Type>200 mm</Type><Length1>3000 mm</Length1><Length2>100 mm</Length2><Count>4</Count><Description>槽式</Description></Item>",
                        "<Item><Code>CT-02</Code><Type>300 mm</Type><Length1>2000</Length1><Length2>150</Length2><Count>2</Count><Description>托盘</Description></Item>") +
                    Category("弯通", "", "<Item><Code>CT-03</Code><Type>100 mm</Type><Length1></Length1><Length2></Length2><Count>1</Count><Description></Description></Item>"));

                // A return value of 1 marks a finished export.
                Assert.Equal(1, Program.Cabletray(sXml + "^" + ws.PathOf("out.xls")));

                ISheet sheet = Read(ws.PathOf("out.xls")).GetSheet("桥架");
                Assert.Equal("桥架BOM", Cell(sheet, 0, 0).StringCellValue);
                Assert.Equal("描述", Cell(sheet, 1, 9).StringCellValue);
                Assert.Equal("直通", Cell(sheet, 2, 1).StringCellValue);
                Assert.Equal("CT-01", Cell(sheet, 2, 3).StringCellValue);
                // The " mm" suffix is removed from Type, but the value stays a text cell, while
                // Length1 "3000 mm" becomes the number 3000.
                Assert.Equal("200", Cell(sheet, 2, 4).StringCellValue);
                Assert.Equal(3000, Cell(sheet, 2, 5).NumericCellValue);
                Assert.Equal(100, Cell(sheet, 2, 6).NumericCellValue);
                Assert.Equal(4, Cell(sheet, 2, 7).NumericCellValue);
                Assert.Equal("槽式", Cell(sheet, 2, 9).StringCellValue);
                Assert.Equal(1, Cell(sheet, 3, 0).NumericCellValue);
                Assert.Equal("CT-02", Cell(sheet, 3, 3).StringCellValue);
                // The second block starts 16 rows after the first: 2 + 16 = 18.
                Assert.Equal("弯通", Cell(sheet, 18, 1).StringCellValue);
                Assert.Equal(2, Cell(sheet, 18, 0).NumericCellValue);
                // The title spans all ten columns. B and C are merged per block over 1-based rows
                // 3–18 and 19–34, that is 0-based 2+16k to 17+16k.
                Assert.Equal(new[] { "A1:J1", "B3:B18", "C3:C18", "B19:B34", "C19:C34" }, Merged(sheet));
                // There is only one anchor, because the second category's empty path adds no
                // picture. It spans the first block from row 2 to row 18 in column C.
                Assert.Equal(new[] { "2:2:18" }, GradeScoreTests.PictureAnchors(sheet).Select(a => a.Row1 + ":" + a.Col1 + ":" + a.Row2));
            }
        }

        [Fact]
        public void Cabletray_ItemWithoutType_LeavesThatCellBlankAndGoesOn()
        {
            using (Workspace ws = new Workspace())
            {
                // The item has no Type element at all, and its Length2 is empty.
                string sXml = TrayXml(ws, Category("直通", "", "<Item><Code>CT-01</Code><Length1>10 mm</Length1><Length2></Length2><Count>4</Count><Description>d</Description></Item>"));

                Program.Cabletray(sXml + "^" + ws.PathOf("out.xls"));

                ISheet sheet = Read(ws.PathOf("out.xls")).GetSheet("桥架");
                // A missing Type leaves a blank cell instead of throwing, and the rest of the row
                // is still written.
                Assert.Equal(CellType.Blank, Cell(sheet, 2, 4).CellType);
                Assert.Equal(10, Cell(sheet, 2, 5).NumericCellValue);
                Assert.Equal(4, Cell(sheet, 2, 7).NumericCellValue);
                Assert.Equal("d", Cell(sheet, 2, 9).StringCellValue);
            }
        }

        /// <summary>
        /// Builds one 管道 category with a picture and eleven columns, so an empty i_aItems gives a
        /// category with no items.
        /// </summary>
        private static string PipingXml(Workspace i_ws, params string[] i_aItems)
        {
            return i_ws.Xml("piping.xml", "<Sheet>管道</Sheet><Title>管道BOM</Title>" +
                Columns("序号", "类别", "图片", "编码", "子系统", "规格", "长度", "单位", "数量", "链接", "描述") +
                "<Products>" + Category("管道", i_ws.Jpeg("p.jpg"), i_aItems) + "</Products>");
        }

        [Fact]
        public void Piping_WritesEachItemsFields()
        {
            using (Workspace ws = new Workspace())
            {
                // Type is "100 mm" in the first item and "DN50" in the second, which covers both
                // the number and the text outcome.
                string sXml = PipingXml(ws,
                    "<Item><Code>PP-01</Code><SubSystem>给水</SubSystem><Type>100 mm</Type><Length1>6000 mm</Length1><Unit>m</Unit><Count>3</Count><Link>L1</Link><Description>钢管</Description></Item>",
                    "<Item><Code>PP-02</Code><SubSystem>排水</SubSystem><Type>DN50</Type><Length1>4000</Length1><Unit>m</Unit><Count>5</Count><Link></Link><Description>PVC</Description></Item>");

                Assert.Equal(1, Program.Piping(sXml + "^" + ws.PathOf("out.xls")));

                ISheet sheet = Read(ws.PathOf("out.xls")).GetSheet("管道");
                Assert.Equal("管道BOM", Cell(sheet, 0, 0).StringCellValue);
                Assert.Equal("管道", Cell(sheet, 2, 1).StringCellValue);
                Assert.Equal("给水", Cell(sheet, 2, 4).StringCellValue);
                // Unlike the tray export, the piping Type column holds the number 100 once " mm"
                // is gone, while "DN50" (128) stays text.
                Assert.Equal(100, Cell(sheet, 2, 5).NumericCellValue);
                Assert.Equal(6000, Cell(sheet, 2, 6).NumericCellValue);
                Assert.Equal("m", Cell(sheet, 2, 7).StringCellValue);
                Assert.Equal(3, Cell(sheet, 2, 8).NumericCellValue);
                Assert.Equal("L1", Cell(sheet, 2, 9).StringCellValue);
                Assert.Equal("钢管", Cell(sheet, 2, 10).StringCellValue);
                Assert.Equal("DN50", Cell(sheet, 3, 5).StringCellValue);
                // An empty Link element gives a blank cell.
                Assert.Equal(CellType.Blank, Cell(sheet, 3, 9).CellType);
                // The title merge widens to A1:K1 for the eleven columns.
                Assert.Equal(new[] { "A1:K1", "B3:B18", "C3:C18" }, Merged(sheet));
                Assert.Single(GradeScoreTests.PictureAnchors(sheet));
            }
        }

        [Fact]
        public void CategoryWithoutItems_StillGetsItsNameAndBlock()
        {
            using (Workspace ws = new Workspace())
            {
                // An item-less category still gets its name and its 16-row B and C merges.
                Assert.Equal(1, Program.Cabletray(TrayXml(ws, Category("空", "")) + "^" + ws.PathOf("tray.xls")));
                Assert.Equal(1, Program.Piping(PipingXml(ws) + "^" + ws.PathOf("piping.xls")));

                ISheet tray = Read(ws.PathOf("tray.xls")).GetSheet("桥架");
                Assert.Equal("空", Cell(tray, 2, 1).StringCellValue);
                Assert.Equal(new[] { "A1:J1", "B3:B18", "C3:C18" }, Merged(tray));
                Assert.Equal("管道", Cell(Read(ws.PathOf("piping.xls")).GetSheet("管道"), 2, 1).StringCellValue);
            }
        }

        [Fact]
        public void Piping_ItemWithoutAField_StopsTheExport()
        {
            using (Workspace ws = new Workspace())
            {
                // This item has no Unit element.
                string sXml = PipingXml(ws, "<Item><Code>PP-01</Code><SubSystem>给水</SubSystem><Type>100</Type><Length1>6000</Length1><Count>3</Count><Link></Link><Description></Description></Item>");

                // The missing Unit raises a NullReferenceException. The assert after it shows
                // out.xls is never created, so no partial workbook is left behind.
                Assert.Throws<NullReferenceException>(() => Program.Piping(sXml + "^" + ws.PathOf("out.xls")));
                Assert.False(File.Exists(ws.PathOf("out.xls")));
            }
        }
    }
}
