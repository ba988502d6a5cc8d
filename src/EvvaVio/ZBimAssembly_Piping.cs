/*
 * Exports an XML list of piping items to an .xls sheet. Row 0 holds the title, row 1 a header
 * built from column definitions, and later rows hold items grouped in category blocks of at least
 * 16 rows. Each block has its category name merged in column 1 and an optional image merged in
 * column 2. Item fields run to column 10, and most of them are required elements. Export calls
 * Initialize, builds the sheet from the Root children in document order, adds an auto-filter and
 * writes the file.
 */
using System;
using System.Xml;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.Util;
using System.IO;

namespace EvvaVio
{
    // Inheritance concept using "ZBasicExcel" class
    public class ZBimAssembly_Piping : ZBasicExcel
    {
        /// <summary>
        /// Writes the title into row 0, merged across columns 0 to m_nColumnCount - 1, so it must
        /// run after the column count is set. Height 600 in twentieths of a point gives 30 points.
        /// The 20-point centred style is built on each call.
        /// </summary>
        public override void CreateTitle(string i_sTitle)
        {
            IRow RowTitle = CreateRow(0);    //create first row
            RowTitle.Height = 600;
            m_Sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, m_nColumnCount - 1)); //create row title area
            ICell cell0 = RowTitle.GetCell(0);
            cell0.SetCellValue(i_sTitle);    //create title name
            ICellStyle TitleStyle = m_HSWorkbook.CreateCellStyle();
            TitleStyle.Alignment = HorizontalAlignment.Center;
            TitleStyle.VerticalAlignment = VerticalAlignment.Center;
            IFont Font = m_HSWorkbook.CreateFont();
            Font.FontHeight = 400;
            TitleStyle.SetFont(Font);
            cell0.CellStyle = TitleStyle;   //set style
        }
        /// <summary>
        /// Sheet must come before Columns under Root, because the header row is created on m_Sheet
        /// when Columns is read. Item rows use columns 0 to 10 and cells exist only up to the
        /// Columns count, so eleven entries are needed. With fewer, GetCell returns null and the
        /// first write past the end throws.
        /// </summary>
        public virtual void Export(string i_sXMLPath, string i_sOutputPath)
        {
            base.Initialize();

            XmlDocument XmlData = new XmlDocument();
            // With no resolver, loading does not fetch DTDs or other external resources that the
            // file names.
            XmlData.XmlResolver = null;
            XmlData.Load(i_sXMLPath);

            XmlNode RootNode = XmlData.SelectSingleNode("Root");

            // Starts at zero and becomes the number of Columns children. That number sets the cell
            // count of every later row and the width of the title merge.
            m_nColumnCount = 0;
            // Reading First Level Child Node
            foreach (XmlNode node in RootNode.ChildNodes)
            {
                if (node.Name == "Sheet")
                {
                    // Each Sheet element creates a new sheet and makes it current, so later rows
                    // go to the last sheet created.
                    m_Sheet = m_HSWorkbook.CreateSheet(node.InnerText);
                }
                else if (node.Name == "Columns")
                {
                    XmlNodeList sub_nodes = node.ChildNodes;
                    if (sub_nodes != null)
                    {
                        m_nColumnCount = sub_nodes.Count;

                        IRow row = CreateRow(1);
                        row.Height = 300;
                        int nColumnIndex = 0;
                        foreach (XmlNode subnode in sub_nodes)
                        {
                            string ColName = subnode.SelectSingleNode("Name").InnerText;
                            // Width is in characters and SetColumnWidth takes 1/256 of a
                            // character, so a Width of 15 becomes 3840.
                            int nColWidth = int.Parse(subnode.SelectSingleNode("Width").InnerText);

                            m_Sheet.SetColumnWidth(nColumnIndex, nColWidth * 256);

                            row.GetCell(nColumnIndex).SetCellValue(ColName);
                            row.GetCell(nColumnIndex).CellStyle = m_ColumnStyle;

                            nColumnIndex++;
                        }
                    }
                }
            }

            // The title is created after the loop so that its merge uses the final column count.
            XmlNode TitleNode = XmlData.SelectSingleNode("Root/Title");
            if (TitleNode != null)
            {
                CreateTitle(TitleNode.InnerText);
            }

            // Data starts below the title (row 0) and the header (row 1). nIndex keeps counting
            // across categories.
            int nRow = 2;
            int nIndex = 0;

            XmlNode ProductNode = XmlData.SelectSingleNode("Root/Products");
            if (ProductNode != null)
            {
                XmlNodeList categoryNodes = ProductNode.ChildNodes;
                if (categoryNodes != null)
                {
                    foreach (XmlNode categoryNode in categoryNodes)
                    {
                        string sCategory = categoryNode.SelectSingleNode("Name").InnerText;

                        int nMergeStartRow = nRow;
                        XmlNodeList itemNodes = categoryNode.SelectSingleNode("Items").ChildNodes;
                        if (itemNodes != null)
                        {
                            foreach (XmlNode itemNode in itemNodes)
                            {
                                IRow row = CreateRow(nRow++);

                                row.GetCell(0).SetCellValue(nIndex++);
                                row.GetCell(0).CellStyle = m_LeftCenterAlignmentStyle;

                                // Code, SubSystem, Type, Length1, Unit, Count, Link and
                                // Description must all exist on each item. SelectSingleNode
                                // returns null for a missing one, and reading InnerText then
                                // throws, which ends the export before any file is written.
                                string Code = itemNode.SelectSingleNode("Code").InnerText;
                                row.GetCell(3).SetCellValue(Code);

                                string SubSystem = itemNode.SelectSingleNode("SubSystem").InnerText;
                                row.GetCell(4).SetCellValue(SubSystem);

                                string Type = itemNode.SelectSingleNode("Type").InnerText;
                                // After " mm" is removed, Type is stored as a number when it
                                // parses, so "100 mm" becomes 100. Otherwise it is stored as text,
                                // such as "DN100".
                                Type = Type.Replace(" mm", "");
                                double dType = 0;
                                if (double.TryParse(Type, out dType))
                                {
                                    row.GetCell(5).SetCellValue(dType);
                                }
                                else
                                {
                                    row.GetCell(5).SetCellValue(Type);
                                }
                                row.GetCell(5).CellStyle = m_LeftCenterAlignmentStyle;

                                string Length1 = itemNode.SelectSingleNode("Length1").InnerText;
                                // An empty Length1 leaves cell 6 blank and unstyled. A value that
                                // fails to parse also leaves it blank but still styled, because
                                // only the parse sits inside try.
                                if (Length1.Length > 0)
                                {
                                    Length1 = Length1.Replace(" mm", "");
                                    try
                                    {
                                        row.GetCell(6).SetCellValue(double.Parse(Length1));
                                    }
                                    catch { }
                                    row.GetCell(6).CellStyle = m_LeftCenterAlignmentStyle;
                                }

                                string Unit = itemNode.SelectSingleNode("Unit").InnerText;
                                row.GetCell(7).SetCellValue(Unit);

                                string Count = itemNode.SelectSingleNode("Count").InnerText;
                                if (Count.Length > 0)
                                {
                                    // int.Parse is not inside try here, so a Count such as "2.5"
                                    // throws and ends the export.
                                    row.GetCell(8).SetCellValue(int.Parse(Count));
                                    row.GetCell(8).CellStyle = m_LeftCenterAlignmentStyle;
                                }

                                // Link and Description are written only when non-empty, so empty
                                // ones leave columns 9 and 10 blank and unstyled.
                                string Link = itemNode.SelectSingleNode("Link").InnerText;
                                if (Link.Length > 0)
                                {
                                    row.GetCell(9).SetCellValue(Link);
                                    row.GetCell(9).CellStyle = m_LeftCenterAlignmentStyle;
                                }

                                string Description = itemNode.SelectSingleNode("Description").InnerText;
                                if (Description.Length > 0)
                                {
                                    row.GetCell(10).SetCellValue(Description);
                                    row.GetCell(10).CellStyle = m_LeftCenterAlignmentStyle;
                                }

                            }
                        }

                        // With no items the row is missing, so it is created here.
                        ICell cell = (this.m_Sheet.GetRow(nMergeStartRow) ?? CreateRow(nMergeStartRow)).GetCell(1);
                        cell.SetCellValue(sCategory);
                        cell.CellStyle = m_LeftTopAlignmentStyle;   //set style

                        // A missing Path element throws here. A path that names no existing file
                        // only skips the image.
                        string BitmapFilePath = categoryNode.SelectSingleNode("Path").InnerText;
                        if (File.Exists(BitmapFilePath))
                        {
                            byte[] bytes = System.IO.File.ReadAllBytes(BitmapFilePath);
                            int pictureIdx = this.m_HSWorkbook.AddPicture(bytes, PictureType.JPEG);
                            IDrawing drawing = m_Sheet.CreateDrawingPatriarch();
                            // HSSF anchor offsets are in 1/1024 of a column width and 1/256 of a
                            // row height. The image therefore spans column 2 from offset 5 to 994,
                            // and runs from row nMergeStartRow (offset 20) to the top of row
                            // nMergeStartRow + 16.
                            IClientAnchor anchor = drawing.CreateAnchor(5, 20, 994, 0, 2, nMergeStartRow, 2, nMergeStartRow + 16);
                            drawing.CreatePicture(anchor, pictureIdx);
                        }

                        // Pads each block to 16 rows for the image. Four items starting at row 20
                        // end with nRow at 24, which is raised to 36, so the merges cover rows 20
                        // to 35. The padding rows are not created.
                        if (nRow - nMergeStartRow < 16)
                        {
                            nRow = nMergeStartRow + 16;
                        }
                        // Column 1 (name) and column 2 (image) are merged separately over the
                        // whole block.
                        m_Sheet.AddMergedRegion(new CellRangeAddress(nMergeStartRow, nRow - 1, 1, 1)); //create row category-path area
                        m_Sheet.AddMergedRegion(new CellRangeAddress(nMergeStartRow, nRow - 1, 2, 2)); //create row category-image area
                    }
                }
            }

            //generate spread sheet for table data and excel save
            m_Sheet.SetAutoFilter(new CellRangeAddress(1, nRow - 1, 1, 10));

            // Write the output
            using (FileStream stream = new FileStream(i_sOutputPath, FileMode.Create, FileAccess.ReadWrite))
            {
                // The preceding auto-filter covers header row 1 through the last block row over
                // columns 1 to 10. FileMode.Create overwrites any existing output file.
                m_HSWorkbook.Write(stream);
            }
        }
    }
}
