/*
 * Writes a bill-of-materials sheet from an XML file, then writes the workbook to the output path.
 * The Sheet and Columns nodes give the sheet name and a header row with widths. From row 2 on,
 * each child of Root/Items becomes one data row of 序号, 名称, 类型 and 数量. Sheet must precede Columns
 * in the XML because both are handled in one document-order loop.
 */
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
    public class ZSkeletonBOM : ZBasicExcel
    {
		public virtual void Export(string i_sXMLPath, string i_sOutputPath)
		{
			Initialize();
			
			XmlDocument XmlDoc = new XmlDocument();
			XmlDoc.XmlResolver = null;
			XmlDoc.Load(i_sXMLPath);
			XmlNode rootNode = XmlDoc.SelectSingleNode("Root");

			m_nColumnCount = 0;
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

			//数据
			int nStartRowIndex = 2;
			XmlNode xmlItemsNode =  XmlDoc.SelectSingleNode("Root/Items");
			if(xmlItemsNode != null)
			{
				XmlNodeList candidateList = xmlItemsNode.ChildNodes;
				if(candidateList != null)
				{
					foreach (XmlNode currentNode in candidateList)
					{
						IRow dataRow = CreateRow(nStartRowIndex++);
						//第1列填充序号
						string sId = currentNode.SelectSingleNode("序号").InnerText;
						int nId = 0;
						// Integer text becomes a numeric cell and anything else stays text; for
						// example "3" is stored as 3, while "3a" or "2.5" stays a string.
						if (int.TryParse(sId,out nId))
						{
                            dataRow.GetCell(0).SetCellValue(nId);		
						}
						else
						{
                            dataRow.GetCell(0).SetCellValue(sId);		
						}

                        dataRow.GetCell(0).CellStyle = m_LeftTopAlignmentStyle;

						//第2列填充名称
                        string sName = currentNode.SelectSingleNode("名称").InnerText;
                        dataRow.GetCell(1).SetCellValue(sName);		
						dataRow.GetCell(1).CellStyle = m_LeftTopAlignmentStyle;

                        //第3列填充类型
                        string sType = currentNode.SelectSingleNode("类型").InnerText;
                        dataRow.GetCell(2).SetCellValue(sType);		
						dataRow.GetCell(2).CellStyle = m_LeftTopAlignmentStyle;

                        //第4列填充数量
						string sNum = currentNode.SelectSingleNode("数量").InnerText;

						int nNum = 0;
						// Quantity follows the same rule: "12" gives a number and "12 pcs" a
						// string. An Items child lacking any of the four nodes throws
						// NullReferenceException.
						if (int.TryParse(sNum,out nNum))
						{
                            dataRow.GetCell(3).SetCellValue(nNum);		
						}
						else
						{
                            dataRow.GetCell(3).SetCellValue(sNum);		
						}
					}
				}
			}

			//保存文件
			using (FileStream outstream = new System.IO.FileStream(i_sOutputPath, FileMode.Create, FileAccess.ReadWrite))
			{
				// FileMode.Create replaces any existing file at the output path.
				m_HSWorkbook.Write(outstream);
			}
		}
    }
}
