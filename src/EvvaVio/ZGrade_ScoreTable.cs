/*
 * Builds a score-table sheet in the inherited workbook m_HSWorkbook from an XML file and writes it
 * to the output path. Export reads Root/LimitAtElementGroupLevel to pick one of two layouts. It
 * then writes the header rows, a column-name row and one content row per Root/Rows child, and
 * places up to three pictures whose paths come from the XML. Rows are made through the CreateRow
 * override, and the row counter nCurrentRow is the only position state. The cell styles used are
 * inherited.
 */
using System;

using System.Xml;

using System.IO;

using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace EvvaVio
{
    /// <summary>
    /// 打分系统当Root/LimitAtElementGroupLevel==1时，导出Excel表格为：
    /// Title + 序号 + 满分 + 得分
    /// Root/Title = 标题
    /// Root/Template = [样卷]
    /// Root/Config = [评分标准]
    /// Root/TotalScore = 满分
    /// Root/RealScore = 得分
    /// Root/Columns/Column = 列头
    /// Root/Columns/Column/Width = 该列宽度
    /// Root/Rows/Row = 所有行
    /// Root/Rows/Row/[c0][c1][c2]... = [c0]第一列，[c1]第二列，[c2]第三列
    /// </summary>
    public class ZGrade_ScoreTable : ZBasicExcel
    {
        /// <summary>
        /// Makes the row with 20 unstyled cells, indices 0 to 19, whatever m_nColumnCount is. Any
        /// column written later must be below 20, because NPOI's GetCell returns null for cells
        /// never created.
        /// </summary>
        protected override IRow CreateRow(int i_nRow)
        {
            IRow row = m_Sheet.CreateRow(i_nRow);
            for (int i = 0; i < 20; i++)
            {
                row.CreateCell(i);
            }
            return row;
        }

        /// <summary>
        /// An empty output path skips both Initialize and the final write. The new sheet is then
        /// only added to whatever m_HSWorkbook already holds in memory.
        /// </summary>
        public virtual void Export(string i_sXMLPath, string i_sOutputPath)
        {
            if (i_sOutputPath.Length != 0)
            {
                Initialize();
            } 

            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(i_sXMLPath);

            // Sheet
            XmlNode sheetNode = xDoc.SelectSingleNode("Root/Sheet");
            // The sheet is created fresh and named from the text of Root/Sheet, not looked up.
            m_Sheet = m_HSWorkbook.CreateSheet(sheetNode.InnerText);

            XmlNode config_LimitLevelNode = xDoc.SelectSingleNode("Root/LimitAtElementGroupLevel");
            int nLimitLevel = 0;
            // A missing number or non-numeric text leaves nLimitLevel at 0, which selects the full
            // layout.
            int.TryParse(config_LimitLevelNode.InnerText, out nLimitLevel);

            // bCompact true gives the compact layout: title, a sequence column, a footer total
            // and pictures below the table. false gives labelled header rows at the top, error
            // highlighting and pictures to the right.
            bool bCompact = nLimitLevel == 1;

            // Title
            int nCurrentRow = 0;
            if (bCompact)
            {
                XmlNode titleNode = xDoc.SelectSingleNode("Root/Title");
                IRow titleNamesRow = CreateRow(nCurrentRow++);
                // The title is merged across A to D of row 0.
                m_Sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, 3));
                ICell titleCell = titleNamesRow.GetCell(0);
                titleCell.SetCellValue(titleNode.InnerText);
                titleCell.CellStyle = m_TitleStyle;
            }

            if (!bCompact)
            {
                // In the full layout, each header row has its label in column A and its value in
                // column D. Rows 0 to 4 hold template, config, full score, real score and time, in
                // that order.
                XmlNode templNode = xDoc.SelectSingleNode("Root/Template");
                IRow templateNamesRow = CreateRow(nCurrentRow++);
                templateNamesRow.GetCell(0).SetCellValue("[样卷]");
                templateNamesRow.GetCell(0).CellStyle = m_ColumnStyle;
                templateNamesRow.GetCell(3).SetCellValue(templNode.InnerText);
                templateNamesRow.GetCell(3).CellStyle = m_LeftTopAlignmentStyle;
            }

            if (!bCompact)
            {
                XmlNode configNode = xDoc.SelectSingleNode("Root/Config");
                IRow configNamesRow = CreateRow(nCurrentRow++);
                configNamesRow.GetCell(0).SetCellValue("[评分标准]");
                configNamesRow.GetCell(0).CellStyle = m_ColumnStyle;
                configNamesRow.GetCell(3).SetCellValue(configNode.InnerText);
                configNamesRow.GetCell(3).CellStyle = m_LeftTopAlignmentStyle;
            }
            
            if (!bCompact)
            {
                XmlNode fullNode = xDoc.SelectSingleNode("Root/TotalScore");
                IRow fullScoreRow = CreateRow(nCurrentRow++);
                fullScoreRow.GetCell(0).SetCellValue("满分");
                fullScoreRow.GetCell(0).CellStyle = m_ColumnStyle;
                // double.Parse uses the current culture and throws on empty or non-numeric text,
                // which ends the export before any file is written.
                fullScoreRow.GetCell(3).SetCellValue(double.Parse(fullNode.InnerText));
                fullScoreRow.GetCell(3).CellStyle = m_LeftTopAlignmentStyle;
            }

            if (!bCompact)
            {
                XmlNode realScoreNode = xDoc.SelectSingleNode("Root/RealScore");
                IRow realScoreRow = CreateRow(nCurrentRow++);
                realScoreRow.GetCell(0).SetCellValue("得分");
                realScoreRow.GetCell(0).CellStyle = m_ColumnStyle;
                realScoreRow.GetCell(3).SetCellValue(double.Parse(realScoreNode.InnerText));
                realScoreRow.GetCell(3).CellStyle = m_LeftTopAlignmentStyle;
            }

            if (!bCompact)
            {
                IRow timeRow = CreateRow(nCurrentRow++);
                timeRow.GetCell(0).SetCellValue("[时间日期]");
                timeRow.GetCell(0).CellStyle = m_ColumnStyle;
                ICell gTimeCell = timeRow.GetCell(3);
                // The timestamp is stored as text in the current culture's format, not as an Excel
                // date value.
                DateTime time = DateTime.Now;
                gTimeCell.SetCellValue(time.ToString());
                timeRow.GetCell(3).CellStyle = m_LeftTopAlignmentStyle;
            }

            if (bCompact)
            {
                IRow blankRow = CreateRow(nCurrentRow++);
                // In the compact layout this is row 1, so the column-name row follows at row 2.
                blankRow.GetCell(3).SetCellValue("密码编号:(学生名称)");
                blankRow.GetCell(3).CellStyle = m_LeftTopAlignmentStyle;
            }

            if (!bCompact)
            {
                // Pads the header block so that the column-name row falls at zero-based row 15,
                // after rows 0 to 13 and one blank row, whatever headers came before. i and
                // nCurrentRow start equal and advance together.
                for (int i = nCurrentRow; i < 14; i++)
                {
                    CreateRow(nCurrentRow++);
                }
            }

            if (!bCompact)
            {
                CreateRow(nCurrentRow++);
            }


            // Columns Name
            m_nColumnCount = 0;
            XmlNodeList gColumnList = xDoc.SelectSingleNode("Root/Columns").ChildNodes;
            if (gColumnList != null)
            {
                // m_nColumnCount holds the XML column count even in the compact layout, where the
                // extra 序号 column shifts the other columns one place to the right.
                m_nColumnCount = gColumnList.Count;

                IRow gColumnNamesRow = CreateRow(nCurrentRow++);
                // Row height is in twips (1/20 point), so 300 is 15 points.
                gColumnNamesRow.Height = 300;
                int nCellIndex = 0;
                if (bCompact)
                {
                    gColumnNamesRow.GetCell(0).SetCellValue("序号");
                    gColumnNamesRow.GetCell(0).CellStyle = m_ColumnStyle;
                    nCellIndex = 1;
                }
                try
                {
                    foreach (XmlNode gColumnNode in gColumnList)
                    {
                        string sColumnName = gColumnNode.SelectSingleNode("Name").InnerText;
                        int nWidth = int.Parse(gColumnNode.SelectSingleNode("Width").InnerText);

                        // SetColumnWidth takes units of 1/256 of a character width, so a Width of
                        // 12 gives 3072.
                        m_Sheet.SetColumnWidth(nCellIndex, nWidth * 256);

                        gColumnNamesRow.GetCell(nCellIndex).SetCellValue(sColumnName);
                        gColumnNamesRow.GetCell(nCellIndex).CellStyle = m_ColumnStyle;
                        nCellIndex++;
                        // The loop stops once nCellIndex reaches the column count. In the compact
                        // layout with four XML columns, 序号 takes A and the first three columns
                        // take B to D, so the fourth is never written. In the full layout every
                        // column fits.
                        if (nCellIndex == m_nColumnCount)
                        {
                            break;
                        }
                    }
                }
                catch (System.Exception exp)
                {
                    throw;
                }
            }


            XmlNode gRowListNode = xDoc.SelectSingleNode("Root/Rows");
            if (gRowListNode != null)
            {
                XmlNodeList gRowList = gRowListNode.ChildNodes;
                if (gRowList != null)
                {
                    int nOffset = 0;
                    if (bCompact)
                    {
                        nOffset = 1;
                    }

                    int nSeq = 1;
                    foreach (XmlNode gRowNode in gRowList)
                    {
                        IRow gContentRow = CreateRow(nCurrentRow++);
                        if (bCompact)
                        {
                            gContentRow.GetCell(0).SetCellValue(nSeq);
                            ++nSeq;
                        }

                        double val = 0.0;
                        double val1 = 0.0;
                        for (int i = 0; i < m_nColumnCount; i++)
                        {
                            // Mirrors the header loop: in the compact layout only c0 to c(n-2) are
                            // read, into columns B onward, so each value stays under its header.
                            if (i + nOffset == m_nColumnCount)
                            {
                                break;
                            }
                            string sColumnName = "c" + i.ToString();
                            // Each value is looked up by element name, so the order of elements
                            // inside a row does not matter. A missing cN leaves that cell empty.
                            XmlNode gNode = gRowNode.SelectSingleNode(sColumnName);
                            if (gNode != null)
                            {
                                string sColumnVal = gNode.InnerText;
                                double dblVal = 0.0;

                                bool bIsDouble = double.TryParse(sColumnVal, out dblVal);
                                // c1 and c2 are kept as numbers for the error check below; missing
                                // or unparsable values count as 0.
                                if (i == 1)
                                {
                                    val = dblVal;
                                }
                                else if (i == 2)
                                {
                                    val1 = dblVal;
                                }

                                // Numeric text becomes a number cell that Excel can compute with;
                                // anything else is stored as text.
                                if (bIsDouble == true)
                                {
                                    gContentRow.GetCell(i + nOffset).SetCellValue(dblVal);
                                }
                                else
                                {
                                    gContentRow.GetCell(i + nOffset).SetCellValue(sColumnVal);
                                }
                            }
                        }

                        if (!bCompact)
                        {
                            for (int i = 0; i < m_nColumnCount; i++)
                            {
                                // The whole row gets the error style when c2 is less than c1; for
                                // example, c1 = 5 and c2 = 3 is flagged, while equal values are
                                // normal. Compact-layout content rows get no style at all.
                                if (val1 < val)
                                {
                                    gContentRow.GetCell(i).CellStyle = m_LeftTopAlignmentStyle_Error;
                                }
                                else
                                {
                                    gContentRow.GetCell(i).CellStyle = m_LeftTopAlignmentStyle;
                                }

                            }
                        }
                    }
                }
            }

            if (bCompact)
            {
                // One blank row separates the last content row from the footer.
                CreateRow(nCurrentRow++);
                IRow rowFooter = CreateRow(nCurrentRow++);
                // caption
                rowFooter.GetCell(1).SetCellValue("总分");
                rowFooter.GetCell(1).CellStyle = m_LeftTopAlignmentStyle;

                //总分
                XmlNode fullNode = xDoc.SelectSingleNode("Root/TotalScore");
                // The footer puts the full score in C and the real score in D, parsed with the
                // same double.Parse as the full layout.
                rowFooter.GetCell(2).SetCellValue(double.Parse(fullNode.InnerText));
                rowFooter.GetCell(2).CellStyle = m_LeftTopAlignmentStyle;

                //得分
                XmlNode realScoreNode = xDoc.SelectSingleNode("Root/RealScore");
                rowFooter.GetCell(3).SetCellValue(double.Parse(realScoreNode.InnerText));
                rowFooter.GetCell(3).CellStyle = m_LeftTopAlignmentStyle;

                // The row after the footer is created but nCurrentRow is not advanced, so the
                // compact-layout pictures anchor on that row.
                CreateRow(nCurrentRow);
            }



            
            // All three pictures are scaled to the same target size in pixels.
            double dPicWidth = 264.5;
            double dPicHeight = 248;

            // sample image
            string templateImagePath = xDoc.SelectSingleNode("Root/Tempate_Image").InnerText;
            // A path that names no existing file is skipped without error, so any of the three
            // pictures may be absent.
            if (File.Exists(templateImagePath))
            {
                if (bCompact)
                {
                    // Compact layout: the pictures sit below the footer on row nCurrentRow, at
                    // columns A, C and D.
                    InsertPicture(m_Sheet, nCurrentRow, 0, dPicWidth, dPicHeight, templateImagePath);
                }
                else
                {
                    // Full layout: the pictures anchor at row 0, at columns F, L and R, six
                    // columns apart and to the right of the header values in D.
                    InsertPicture(m_Sheet, 0, 5, dPicWidth, dPicHeight, templateImagePath);
                }
            }

            // Only Error sample
            string onlyErrorImagePath = xDoc.SelectSingleNode("Root/OnlyError_Image").InnerText;
            if (File.Exists(onlyErrorImagePath))
            {
                if (bCompact)
                {
                    InsertPicture(m_Sheet, nCurrentRow, 2, dPicWidth, dPicHeight, onlyErrorImagePath);
                }
                else
                {
                    InsertPicture(m_Sheet, 0, 11, dPicWidth, dPicHeight, onlyErrorImagePath);
                }
            }

            // Answer Sample
            string answerImagePath = xDoc.SelectSingleNode("Root/Paper_Image").InnerText;
            if (File.Exists(answerImagePath))
            {
                if (bCompact)
                {
                    InsertPicture(m_Sheet, nCurrentRow, 3, dPicWidth, dPicHeight, answerImagePath);
                }
                else
                {
                    InsertPicture(m_Sheet, 0, 17, dPicWidth, dPicHeight, answerImagePath);
                }
            }



            // The write happens only when a path was given, matching the Initialize call at the
            // start.
            if (i_sOutputPath.Length != 0)
            {
                using (FileStream gFileStream = new FileStream(i_sOutputPath, FileMode.Create, FileAccess.ReadWrite))
                {
                    m_HSWorkbook.Write(gFileStream);
                }
            }

        }
    }
}
