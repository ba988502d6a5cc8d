/*
 * Builds a score-statistics sheet from an XML file and writes the workbook to the output path. The
 * sheet gets a name, a one- or two-row column header, an optional title and one row per paper.
 * Below the papers come labelled blocks for the template name, an optional picture, the grading
 * standard and the export time. Export drives the steps, and CreateSheet runs before CreateColumns
 * because the header code writes into m_Sheet. GetColumnCount, called from CreateColumns, sets the
 * column count, the optional-column flags and the group list that Export later reads to place each
 * paper's scores.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.IO;
using NPOI;
using NPOI.SS;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;

namespace EvvaVio
{
	/// <summary>
	/// 分段总分统计表
	/// </summary>
    public class ZGrade_TotalScoreTable : ZBasicExcel
    {
        /// <summary>
        /// Group names from the first Columns node's Groups element, in document order. Each
        /// becomes one header cell in row 2, starting at m_nStartEGGroupIndex.
        /// </summary>
        private List<string> m_aElementGroup = new List<string>(); //附加项列表

        /// <summary>
        /// These flags are set by GetColumnCount when a column named 环境得分, 主观得分 or 图元组 appears.
        /// Export reads Env, Custom and Groups from each paper only when the matching flag is set,
        /// and a group column also moves the data down one row.
        /// </summary>
        private bool m_bExportEnv;
        private bool m_bExportCustom;
        private bool m_bExportElementGroup;

        /// <summary>
        /// Header index of the first group column, equal to the number of columns counted before
        /// the 图元组 column. Example: columns 姓名, 总分, 实得分 and 环境得分, then 图元组 with groups A and B,
        /// give 4 here and a column count of 6.
        /// </summary>
        private int m_nStartEGGroupIndex;

        /// <summary>
        /// Creates a sheet for each Sheet child of Root; when there are several, m_Sheet ends up as
        /// the last one.
        /// </summary>
        private void CreateSheet(XmlNode i_xnRoot)
        {
            foreach (XmlNode Node in i_xnRoot.ChildNodes)
            {
                if (Node.Name == "Sheet")
                {
                    m_Sheet = m_HSWorkbook.CreateSheet(Node.InnerText);
                }
            }
        }

        /// <summary>
        /// Counts table columns from the first Columns node only, returning right after it. Every
        /// column adds one, except 图元组 with a Groups element, which adds one per group child
        /// instead; an empty Groups therefore adds none. A column without a Name child makes
        /// InnerText throw NullReferenceException.
        /// </summary>
        private void GetColumnCount(XmlNode i_xnRoot)
        {
            m_nColumnCount = 0;
            //列
            foreach (XmlNode Node in i_xnRoot.ChildNodes)
            {
                if (Node.Name == "Columns")
                {
                    XmlNodeList columnsList = Node.ChildNodes;
                    if (columnsList != null)
                    {
                        foreach (XmlNode currentNode in columnsList)
                        {
                            string NodeName = currentNode.SelectSingleNode("Name").InnerText;

                            if (NodeName == "环境得分")
                            {
                                m_bExportEnv = true;
                                m_nColumnCount++;
                            }
                            else if (NodeName == "主观得分")
                            {
                                m_bExportCustom = true;
                                m_nColumnCount++;
                            }
                            else if (NodeName == "图元组")
                            {
                                m_bExportElementGroup = true;
                                XmlNode groupsNode = currentNode.SelectSingleNode("Groups");
                                if (groupsNode == null)
                                {
                                    m_nColumnCount++;
                                }
                                else
                                {
                                    XmlNodeList groupsList = groupsNode.ChildNodes;
                                    if (groupsList != null)
                                    {
                                        m_nStartEGGroupIndex = m_nColumnCount;

                                        foreach (XmlNode groupNode in groupsList)
                                        {
                                            string elementGroupName = groupNode.InnerText;
                                            m_aElementGroup.Add(elementGroupName);
                                            m_nColumnCount++;
                                        }
                                    }
                                    else
                                    {
                                        m_nColumnCount++;
                                    }
                                }
                            }
                            else
                            {
                                m_nColumnCount++;
                            }
                        }
                        return;
                    }
                }
            }
        }

        private void CreateColumns(XmlNode i_xnRoot)
        {
            //创建列
            GetColumnCount(i_xnRoot);
            foreach (XmlNode Node in i_xnRoot.ChildNodes)
            {
                if (Node.Name == "Columns")
                {
                    XmlNodeList columnsList = Node.ChildNodes;
                    if (columnsList != null)
                    {
                        // Row 1 gets one header cell per column node at consecutive indexes, so
                        // the 图元组 header lands on m_nStartEGGroupIndex.
                        IRow headRow = CreateRow(1);
                        headRow.Height = 300;

                        int index = 0;

                        foreach (XmlNode currentNode in columnsList)
                        {
                            string NodeName = currentNode.SelectSingleNode("Name").InnerText;

                            //设置列宽
                            int nWidth = int.Parse(currentNode.SelectSingleNode("Width").InnerText);
                            // Column width is in 1/256 of a character, so a Width of 12 gives
                            // 3072, twelve characters wide. A missing or non-integer Width throws.
                            m_Sheet.SetColumnWidth(index, nWidth * 256);
                            //填充列名
                            headRow.GetCell(index).SetCellValue(NodeName);
                            headRow.GetCell(index).CellStyle = m_ColumnStyle;
                            index++;
                        }
                    }
                }
            }

            // With groups, row 2 holds their names under the 图元组 header. Each of those columns is
            // fixed at 3840, fifteen characters, replacing the width set above for that index.
            if (m_aElementGroup.Count > 0)
            {
                IRow headRow = CreateRow(2);
                headRow.Height = 300;
                int nIndex = m_nStartEGGroupIndex;
                foreach (string elementGroupName in m_aElementGroup)
                {
                    m_Sheet.SetColumnWidth(nIndex, 3840);
                    headRow.GetCell(nIndex).SetCellValue(elementGroupName);
                    headRow.GetCell(nIndex).CellStyle = m_ColumnStyle;
                    nIndex++;
                }

                // Columns before the groups span rows 1 and 2 vertically, and the group header
                // spans its group columns across row 1. With a start of 4 and two groups, columns
                // 0 to 3 are merged down and columns 4 to 5 are merged across.
                for (int index = 0; index < m_nStartEGGroupIndex; index++)
                {
                    m_Sheet.AddMergedRegion(new CellRangeAddress(1, 2, index, index));
                }

                m_Sheet.AddMergedRegion(new CellRangeAddress(1, 1, m_nStartEGGroupIndex, m_nStartEGGroupIndex + m_aElementGroup.Count - 1));
            }
        }

        /// <summary>
        /// Adds the file named by each Image child as a JPEG picture; a path that does not exist is
        /// skipped without error.
        /// </summary>
        private void CreateImage(XmlNode i_xnRoot, int i_nStaRow)
        {
            foreach (XmlNode Node in i_xnRoot.ChildNodes)
            {
                if (Node.Name == "Image")
                {
                    string sPath = Node.InnerText;
                    if (File.Exists(sPath))
                    {
                        byte[] bytes = System.IO.File.ReadAllBytes(sPath);
                        int pictureIdx = m_HSWorkbook.AddPicture(bytes, PictureType.JPEG);

                        //设置第一张图
                        IDrawing patriarch = m_Sheet.CreateDrawingPatriarch();
                        // The anchor runs from column 1, row i_nStaRow to column 5, row i_nStaRow
                        // + 21, with small offsets inside those cells. Column 0, where the label
                        // and value rows write, stays uncovered.
                        IClientAnchor anchor = patriarch.CreateAnchor(5, 20, 1000, 100, 1, i_nStaRow, 5, i_nStaRow + 21);
                        patriarch.CreatePicture(anchor, pictureIdx);
                    }
                }
            }
        }

        public virtual void Export(string i_sXMLPath, string i_sOutputPath)
        {
            Initialize();

            XmlDocument XmlDoc = new XmlDocument();
            // A null resolver stops Load from fetching external resources such as a referenced
            // DTD.
            XmlDoc.XmlResolver = null;
            XmlDoc.Load(i_sXMLPath);
            XmlNode rootNode = XmlDoc.SelectSingleNode("Root");

            CreateSheet(rootNode);
            CreateColumns(rootNode);

            XmlNode titleNode = XmlDoc.SelectSingleNode("Root/Title");
            if (titleNode != null)
            {
                CreateTitle(titleNode.InnerText);
            }

            //数据
            int nStartRowIndex = 2;
            // Data starts at row 2 after the one-row header, or at row 3 when a 图元组 column makes
            // the header two rows.
            if(m_bExportElementGroup)
            {
                nStartRowIndex = 3;
            }
            XmlNode xmlPapersNode = XmlDoc.SelectSingleNode("Root/Papers");
            if (xmlPapersNode != null)
            {
                XmlNodeList candidateList = xmlPapersNode.ChildNodes;
                if (candidateList != null)
                {
                    foreach (XmlNode currentNode in candidateList)
                    {
                        //第1列填充姓名
                        IRow dataRow = CreateRow(nStartRowIndex++);
                        // Each paper needs Name, TotalScore and RealScore children. The scores are
                        // parsed with double.Parse under the current culture and throw
                        // FormatException on text such as an empty value.
                        string candidateName = currentNode.SelectSingleNode("Name").InnerText;
                        dataRow.GetCell(0).SetCellValue(candidateName);
                        dataRow.GetCell(0).CellStyle = m_LeftTopAlignmentStyle;

                        //第2列填充总分
                        string sTotalScore = currentNode.SelectSingleNode("TotalScore").InnerText;
                        dataRow.GetCell(1).SetCellValue(double.Parse(sTotalScore));
                        dataRow.GetCell(1).CellStyle = m_LeftTopAlignmentStyle;

                        //第3列填充实得分
                        string sRealScore = currentNode.SelectSingleNode("RealScore").InnerText;
                        dataRow.GetCell(2).SetCellValue(double.Parse(sRealScore));
                        dataRow.GetCell(2).CellStyle = m_LeftTopAlignmentStyle;
                        // Cells after column 2 are filled in a fixed order: environment,
                        // subjective, then groups, whatever order the Columns node lists them in.
                        int nStaCol = 3;
                        if (m_bExportEnv)
                        {
                            //填充环境得分
                            string sEnv = currentNode.SelectSingleNode("Env").InnerText;
                            dataRow.GetCell(nStaCol).SetCellValue(double.Parse(sEnv));
                            dataRow.GetCell(nStaCol).CellStyle = m_LeftTopAlignmentStyle;
                            nStaCol++;
                        }
                        
                        if (m_bExportCustom)
                        {
                            //填充主观得分
                            string sCustom = currentNode.SelectSingleNode("Custom").InnerText;
                            dataRow.GetCell(nStaCol).SetCellValue(double.Parse(sCustom));
                            dataRow.GetCell(nStaCol).CellStyle = m_LeftTopAlignmentStyle;
                            nStaCol++;
                        }

                        if(m_bExportElementGroup)
                        {
                            XmlNode groupsNode = currentNode.SelectSingleNode("Groups");
                            if (groupsNode != null)
                            {
                                XmlNodeList groupsList = groupsNode.ChildNodes;
                                if (groupsList != null)
                                {
                                    // Group scores are written in the paper's document order and
                                    // are not matched to header names, so each paper's Groups must
                                    // follow the header's group order.
                                    foreach (XmlNode groupNode in groupsList)
                                    {
                                        string sElementGroupScore = groupNode.InnerText;
                                        dataRow.GetCell(nStaCol).SetCellValue(double.Parse(sElementGroupScore));
                                        dataRow.GetCell(nStaCol).CellStyle = m_LeftTopAlignmentStyle;
                                        nStaCol++;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Five empty rows follow the data. With two papers and no groups, the data takes rows
            // 2 and 3 and these take rows 4 to 8. The template label and text then take rows 9 and
            // 10 and a blank row takes 11, and the picture and standard label both start at row
            // 12.
            for (int nRow = 0; nRow < 5; nRow++)
            {
                CreateRow(nStartRowIndex++);
            }

            // Template and Config are required: unlike Title, a missing node gives null here and
            // InnerText throws.
            XmlNode templateNode = XmlDoc.SelectSingleNode("Root/Template");
            IRow templateRow1 = CreateRow(nStartRowIndex++);
            templateRow1.GetCell(0).SetCellValue("[样卷名称]");
            templateRow1.GetCell(0).CellStyle = m_ColumnStyle;

            IRow templateRow2 = CreateRow(nStartRowIndex++);
            templateRow2.GetCell(0).SetCellValue(templateNode.InnerText);
            templateRow2.GetCell(0).CellStyle = m_LeftTopAlignmentStyle;
            // The merge spans the table's columns, 0 to m_nColumnCount - 1.
            m_Sheet.AddMergedRegion(new CellRangeAddress(nStartRowIndex - 1, nStartRowIndex - 1, 0, m_nColumnCount - 1));

            CreateRow(nStartRowIndex++);

            // The picture is anchored at the index the next created row takes, so it begins beside
            // the [评分标准] label.
            CreateImage(rootNode, nStartRowIndex);

            XmlNode configNode = XmlDoc.SelectSingleNode("Root/Config");
            IRow configRow1 = CreateRow(nStartRowIndex++);
            configRow1.GetCell(0).SetCellValue("[评分标准]");
            configRow1.GetCell(0).CellStyle = m_ColumnStyle;

            IRow configRow2 = CreateRow(nStartRowIndex++);
            configRow2.GetCell(0).SetCellValue(configNode.InnerText);
            configRow2.GetCell(0).CellStyle = m_LeftTopAlignmentStyle;

            CreateRow(nStartRowIndex++);

            IRow timeRow1 = CreateRow(nStartRowIndex++);
            timeRow1.GetCell(0).SetCellValue("[时间日期]");
            timeRow1.GetCell(0).CellStyle = m_ColumnStyle;

            IRow timeRow2 = CreateRow(nStartRowIndex++);
            // The export time uses the current culture's default date and time format.
            timeRow2.GetCell(0).SetCellValue(System.DateTime.Now.ToString());
            timeRow2.GetCell(0).CellStyle = m_LeftTopAlignmentStyle;

            //保存文件
            using (FileStream outstream = new System.IO.FileStream(i_sOutputPath, FileMode.Create, FileAccess.ReadWrite))
            {
                // FileMode.Create overwrites any existing file at the output path.
                m_HSWorkbook.Write(outstream);
            }
        }
    }
}
