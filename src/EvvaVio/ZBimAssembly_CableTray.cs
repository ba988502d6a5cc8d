/*
 * Turns an XML list of cable tray items into an .xls sheet. Row 0 holds a merged title, row 1 a
 * header built from column definitions, and each later row holds one item, grouped by category.
 * Each category's name goes in column 1 and an optional image in column 2, and both are merged
 * down a block of at least 16 rows. Export runs Initialize, walks the Root children to create the
 * sheet and header, adds the title and item blocks, sets an auto-filter and saves the workbook to
 * the output path.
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
    public class ZBimAssembly_CableTray : ZBasicExcel
    {
        /// <summary>
        /// Sheet must come before Columns under Root, because the header row is created on m_Sheet
        /// as soon as Columns is read. Item rows use columns 0 to 9, and CreateRow makes cells only
        /// up to the number of Columns entries, so ten entries are needed for every value to land.
        /// </summary>
        public void Export(string i_sXMLPath, string i_sOutputPath)
        {
            base.Initialize();

            XmlDocument XmlData = new XmlDocument();
            // With no resolver, loading does not fetch DTDs or other external resources that the
            // file refers to.
            XmlData.XmlResolver = null;
            XmlData.Load(i_sXMLPath);

            XmlNode RootNode = XmlData.SelectSingleNode("Root");
            
            // Starts at zero and becomes the number of Columns children. That number then fixes
            // the cell count of every later row and the width of the merged title.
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
                            // Width counts characters and SetColumnWidth takes units of 1/256 of a
                            // character, so a Width of 20 becomes 5120.
                            int nColWidth = int.Parse(subnode.SelectSingleNode("Width").InnerText);

                            m_Sheet.SetColumnWidth(nColumnIndex, nColWidth * 256);

                            row.GetCell(nColumnIndex).SetCellValue(ColName);
                            row.GetCell(nColumnIndex).CellStyle = m_ColumnStyle;
                            
                            nColumnIndex++;
                        }
                    }
                }
            }

            // The title is handled after the loop so that its merge spans the final column count.
            XmlNode TitleNode = XmlData.SelectSingleNode("Root/Title");
            if (TitleNode != null)
            {
                CreateTitle(TitleNode.InnerText);
            }

            // Row 0 holds the title and row 1 the header, so data starts at row 2. nIndex numbers
            // items across all categories without resetting.
            int nRow = 2;
            int nIndex = 0;

            XmlNode ProductNode = XmlData.SelectSingleNode("Root/Products");
            if(ProductNode != null)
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

                                string ItemCode = itemNode.SelectSingleNode("Code").InnerText;
                                row.GetCell(3).SetCellValue(ItemCode);

                                // Each optional field is wrapped in try, so a missing element
                                // (SelectSingleNode returns null) or a value that fails to parse
                                // leaves that cell empty without stopping the export.
                                try
                                {
                                    string Type = itemNode.SelectSingleNode("Type").InnerText;
                                    // Removes the unit suffix, so "100 mm" is stored as the text
                                    // "100".
                                    Type = Type.Replace(" mm", "");
                                    row.GetCell(4).SetCellValue(Type);
                                }
                                catch { }

                                try
                                {
                                    string Length1 = itemNode.SelectSingleNode("Length1").InnerText;
                                    if (Length1.Length > 0)
                                    {
                                        Length1 = Length1.Replace(" mm", "");
                                        // "2500 mm" becomes the number 2500. If parsing throws,
                                        // the style line is skipped too, so the cell stays blank
                                        // and unstyled.
                                        row.GetCell(5).SetCellValue(double.Parse(Length1));
                                        row.GetCell(5).CellStyle = m_LeftCenterAlignmentStyle;
                                    }
                                }
                                catch { }

                                try
                                {
                                    string Length2 = itemNode.SelectSingleNode("Length2").InnerText;
                                    if (Length2.Length > 0)
                                    {
                                        Length2 = Length2.Replace(" mm", "");
                                        row.GetCell(6).SetCellValue(double.Parse(Length2));
                                        row.GetCell(6).CellStyle = m_LeftCenterAlignmentStyle;
                                    }
                                }
                                catch { }

                                try
                                {
                                    string Count = itemNode.SelectSingleNode("Count").InnerText;
                                    if (Count.Length > 0)
                                    {
                                        row.GetCell(7).SetCellValue(int.Parse(Count));
                                        row.GetCell(7).CellStyle = m_LeftCenterAlignmentStyle;
                                    }
                                }
                                catch { }

                                try
                                {
                                    string Description = itemNode.SelectSingleNode("Description").InnerText;
                                    if (Description.Length > 0)
                                    {
                                        // Description goes in column 9; this exporter never writes
                                        // column 8.
                                        row.GetCell(9).SetCellValue(Description);
                                        row.GetCell(9).CellStyle = m_LeftCenterAlignmentStyle;
                                    }
                                }
                                catch { }
                             
                            }
                        }

                        // An empty Items list leaves no row at nMergeStartRow, so it is created here.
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
                            // nMergeStartRow + 16, which matches the minimum block height.
                            IClientAnchor anchor = drawing.CreateAnchor(5, 20, 994, 0, 2, nMergeStartRow, 2, nMergeStartRow+16);
                            drawing.CreatePicture(anchor, pictureIdx);
                        }

                        // Each category block is at least 16 rows tall so the image fits. A
                        // category that starts at row 2 with 3 items ends with nRow at 5, is
                        // padded to 18, and its merges cover rows 2 to 17. The padding rows are
                        // never created.
                        if (nRow - nMergeStartRow < 16)
                        {
                            nRow = nMergeStartRow+16;
                        }
                        // Columns 1 and 2 are merged separately down the block, so the name and
                        // the image each sit in one tall cell; nRow - 1 is the block's last row.
                        m_Sheet.AddMergedRegion(new CellRangeAddress(nMergeStartRow, nRow - 1, 1, 1)); //create row category-path area
                        m_Sheet.AddMergedRegion(new CellRangeAddress(nMergeStartRow, nRow - 1, 2, 2)); //create row category-image area
                    }
                }
            }

            //generate spread sheet for table data and excel save
            m_Sheet.SetAutoFilter(new CellRangeAddress(1, nRow - 1, 1, 9));

            // Write the output
            using (FileStream stream = new FileStream(i_sOutputPath, FileMode.Create, FileAccess.ReadWrite))
            {
                // The auto-filter set just before spans header row 1 to the last block row over
                // columns 1 to 9. FileMode.Create overwrites any existing file at the output path.
                m_HSWorkbook.Write(stream);
            }
        }
    }
}
