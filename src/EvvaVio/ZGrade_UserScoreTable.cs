/*
 * Builds a per-candidate sheet from an XML file, then runs a ZGrade_ScoreTable export for every
 * paper's score file. Export reads Sheet and Columns in one pass and adds an optional title. It
 * writes one row per paper with name, total score, real score and path. It then walks the papers
 * again to hand each ScorePath to a ZGrade_ScoreTable given this object's workbook and styles, and
 * finally writes the workbook once.
 */
using System;
using System.Windows.Forms;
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
    public class ZGrade_UserScoreTable : ZBasicExcel
    {
        public virtual void Export(string i_sXMLPath, string i_sOutputPath)
		{
			Initialize();
			
			XmlDocument XmlDoc = new XmlDocument();
			XmlDoc.XmlResolver = null;
			XmlDoc.Load(i_sXMLPath);
			XmlNode rootNode = XmlDoc.SelectSingleNode("Root");
	
			m_nColumnCount = 0;
			// Sheet and Columns are handled in document order in one loop, so Sheet must come
			// before Columns; otherwise m_Sheet is not set when widths are applied. m_nColumnCount
			// is set to the column node count before the header row is created.
			foreach(XmlNode Node in rootNode.ChildNodes)
			{
				if(Node.Name == "Sheet")
				{
					m_Sheet = m_HSWorkbook.CreateSheet(Node.InnerText);
				}
				else if(Node.Name == "Columns")
				{
					XmlNodeList columnsList = Node.ChildNodes;
					if(columnsList != null)
					{
						m_nColumnCount = columnsList.Count;

						IRow headRow = CreateRow(1);
						headRow.Height = 300;

						int index = 0;
				
						foreach (XmlNode currentNode in columnsList)
						{
							string NodeName = currentNode.SelectSingleNode("Name").InnerText;
							
							//设置列宽
							int nWidth = int.Parse(currentNode.SelectSingleNode("Width").InnerText);
							m_Sheet.SetColumnWidth(index, nWidth * 256);
							//填充列名
							headRow.GetCell(index).SetCellValue(NodeName);		
							headRow.GetCell(index).CellStyle = m_ColumnStyle;
							index++;					
						}
					}
				}
			}
				
			XmlNode titleNode = XmlDoc.SelectSingleNode("Root/Title");
			if(titleNode != null)
			{
				CreateTitle(titleNode.InnerText);
			}

			//数据
			int nStartRowIndex = 2;
			XmlNode xmlPapersNode =  XmlDoc.SelectSingleNode("Root/Papers");
			if(xmlPapersNode != null)
			{
				XmlNodeList candidateList = xmlPapersNode.ChildNodes;
				if(candidateList != null)
				{
					foreach (XmlNode currentNode in candidateList)
					{
						//第1列填充姓名
						IRow dataRow = CreateRow(nStartRowIndex++);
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
						
						//第4列填充文件地址
                        string sScorePath = currentNode.SelectSingleNode("Path").InnerText;
                        // Path fills column 3 as text. It is a different child from the ScorePath
                        // read in the second pass.
                        dataRow.GetCell(3).SetCellValue(sScorePath);	
					}
				}
			}

            xmlPapersNode = XmlDoc.SelectSingleNode("Root/Papers");
            if (xmlPapersNode != null)
            {
                XmlNodeList candidateList = xmlPapersNode.ChildNodes;
                if (candidateList != null)
                {
                    foreach (XmlNode currentNode in candidateList)
                    {
                        // '?' becomes a space, the same convention Program uses for its packed
                        // parameter.
                        string sScorePath = currentNode.SelectSingleNode("ScorePath").InnerText.Replace('?', ' ');

                        // A new ZGrade_ScoreTable is made for each paper. It gets this workbook
                        // through both SetWorkBook and the field, a null sheet, a column count of
                        // 10 and this object's styles before its Export runs.
                        ZGrade_ScoreTable  ScoreTable = new ZGrade_ScoreTable();
                        ScoreTable.SetWorkBook(m_HSWorkbook);
                        ScoreTable.m_HSWorkbook = m_HSWorkbook;
                        ScoreTable.m_Sheet = null;
                        ScoreTable.m_nColumnCount = 10;
                        ScoreTable.m_ColumnStyle = m_ColumnStyle;
                        ScoreTable.m_TitleStyle = m_TitleStyle;
                        ScoreTable.m_LeftTopAlignmentStyle = m_LeftTopAlignmentStyle;
                        ScoreTable.m_LeftTopAlignmentStyle_Error = m_LeftTopAlignmentStyle_Error;
                        ScoreTable.m_LeftCenterAlignmentStyle = m_LeftCenterAlignmentStyle;
                        ScoreTable.Export(sScorePath, "");
                    }
                }
            }

			//保存文件
			using (FileStream outstream = new System.IO.FileStream(i_sOutputPath, FileMode.Create, FileAccess.ReadWrite))
			{
				// The single Write happens after every paper's ScoreTable export has run with the
				// shared workbook.
				m_HSWorkbook.Write(outstream);
			}
		}
    }
}
