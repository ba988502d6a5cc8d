/*
 * Fills sheets of an .xlsx template with item rows and price and weight formulas read from an XML
 * file, then saves the result to a new path. Export loads the template into the inherited
 * m_XSWorkbook and builds three shared cell styles. It then calls up to three sheet fillers,
 * chosen by flags equal to 1, and writes the whole workbook. Each filler points the inherited
 * m_Sheet at one named template sheet, sets m_nColumnCount, loads the XML again and adds rows
 * through the CreateRow override. Totals are Excel formulas whose cell references are built from
 * the running row counter.
 */
using System;

using System.Xml;

using System.Windows.Forms;

using System.IO;

using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.HPSF;
using NPOI.POIFS.FileSystem;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using BorderStyle = NPOI.SS.UserModel.BorderStyle;

namespace EvvaVio
{
    /// <summary>
    /// Everything it writes goes into m_XSWorkbook. The three styles below are created only by
    /// Export, so the public Export_* methods depend on Export having run first.
    /// </summary>
    public class ZExportHangerBOM : ZBasicExcel
    {
        /// <summary>
        /// Centered, thin-bordered 10-point style that CreateRow puts on every new cell; later
        /// assignments replace it cell by cell.
        /// </summary>
        protected ICellStyle m_NormalStyle;
        /// <summary>
        /// Header-row style with a solid fill and a bold light-yellow font; its fill color depends
        /// on i_nIsAkalm.
        /// </summary>
        protected ICellStyle m_BackgrndStyle;
        /// <summary>
        /// Left-aligned variant, used for hanger title text and item names.
        /// </summary>
        protected ICellStyle m_LeftNormalStyle;

        /// <summary>
        /// Each flag is compared with 1, so any other value, including 0, skips that sheet. The
        /// fillers run in a fixed order (unit, total, product), and each one resets the shared
        /// m_Sheet and m_nColumnCount before it creates rows.
        /// </summary>
        public void Export(string i_sXMLPath, string i_sOutputPath, string i_sTemplatePath, int i_nExportUnit, int i_nExportTotal, int i_nExportProduct, int i_nIsAkalm)
        {
            // The template is only read, and closed once loaded. If the XSSFWorkbook load fails,
            // the message is shown and the error is passed on to the caller.
            FileStream gTemplateFileStream = new FileStream(i_sTemplatePath, FileMode.Open, FileAccess.Read); 
            try
            {
                m_XSWorkbook = new XSSFWorkbook(gTemplateFileStream);
            }
            catch (Exception exp)
            {
                 MessageBox.Show(exp.Message);
                 throw;
            }
            finally
            {
                gTemplateFileStream.Close();
            }
            
            // ColumnNames Style
            IFont gFont = m_XSWorkbook.CreateFont();
            // Both fonts are 10 point. Only the header style uses the bold light-yellow one, so
            // its text shows against the filled background.
            gFont.FontHeightInPoints = 10;
            gFont.Boldweight = (short) NPOI.SS.UserModel.FontBoldWeight.Normal;
            IFont gBoldFont = m_XSWorkbook.CreateFont();
            gBoldFont.FontHeightInPoints = 10;
            gBoldFont.Boldweight = (short)NPOI.SS.UserModel.FontBoldWeight.Bold;
            gBoldFont.Color = IndexedColors.LightYellow.Index;

            m_NormalStyle = m_XSWorkbook.CreateCellStyle();
            m_NormalStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            m_NormalStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            m_NormalStyle.BorderBottom = BorderStyle.Thin;
            m_NormalStyle.BorderTop = BorderStyle.Thin;
            m_NormalStyle.BorderLeft = BorderStyle.Thin;
            m_NormalStyle.BorderRight = BorderStyle.Thin;
            m_NormalStyle.SetFont(gFont);
            
            m_BackgrndStyle = m_XSWorkbook.CreateCellStyle();
            m_BackgrndStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            m_BackgrndStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            // i_nIsAkalm equal to 1 gives a red header fill; any other value gives dark green.
            if (i_nIsAkalm == 1)
            {
                m_BackgrndStyle.FillForegroundColor = IndexedColors.Red.Index;
            }
            else
            {
                m_BackgrndStyle.FillForegroundColor = IndexedColors.DarkGreen.Index;
            }
            
            // Excel draws FillForegroundColor only when a fill pattern is set, so SolidForeground
            // is what makes the header color visible.
            m_BackgrndStyle.FillPattern = FillPattern.SolidForeground;
            m_BackgrndStyle.BorderBottom = BorderStyle.Thin;
            m_BackgrndStyle.BorderTop = BorderStyle.Thin;
            m_BackgrndStyle.BorderLeft = BorderStyle.Thin;
            m_BackgrndStyle.BorderRight = BorderStyle.Thin;
            m_BackgrndStyle.SetFont(gBoldFont);

            m_LeftNormalStyle = m_XSWorkbook.CreateCellStyle();
            m_LeftNormalStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;
            m_LeftNormalStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            m_LeftNormalStyle.BorderBottom = BorderStyle.Thin;
            m_LeftNormalStyle.BorderTop = BorderStyle.Thin;
            m_LeftNormalStyle.BorderLeft = BorderStyle.Thin;
            m_LeftNormalStyle.BorderRight = BorderStyle.Thin;
            m_LeftNormalStyle.SetFont(gFont);
            
            // Each sheet is filled inside its own try. An error in one, such as a missing XML
            // element or sheet, is passed on to the caller and no output file is written.
            if (i_nExportUnit == 1)
            {
                try
                {
                    Export_UnitPrice(i_sXMLPath);
                }
                catch (System.Exception exp)
                {
                    throw;
                }
            }

            if(i_nExportTotal == 1)
            {
                try
                {
                    Export_TotalPrice(i_sXMLPath);
                }
                catch (System.Exception exp)
                {
                    throw;
                }
            }
            if (i_nExportProduct == 1)
            {
                try
                {
                    Export_TotalProduct(i_sXMLPath);
                }
                catch (System.Exception exp)
                {
                    throw;
                }
            }

            // FileMode.Create overwrites an existing output file.
            using (FileStream gFileStream = new FileStream(i_sOutputPath, FileMode.Create, FileAccess.ReadWrite))
            {
                // The whole workbook is written as it is held in memory, so template sheets that
                // no flag selected are saved unchanged.
                m_XSWorkbook.Write(gFileStream);
            }
        }

        /// <summary>
        /// Creates the row at a zero-based index on the current m_Sheet, with cells 0 to
        /// m_nColumnCount-1, each styled m_NormalStyle. Callers must set m_Sheet and m_nColumnCount
        /// first. NPOI's GetCell returns null for a cell that was never created, so every column a
        /// filler writes must be below its count.
        /// </summary>
        protected override IRow CreateRow(int i_nRow)
        {
            IRow gRow = m_Sheet.CreateRow(i_nRow);
            for (int i = 0; i < m_nColumnCount; i++)
            {
                ICell gCell = gRow.CreateCell(i);
                gCell.CellStyle = m_NormalStyle;
            }
            
            return gRow;
        }

        /// <summary>
        /// Writes one block per child of Root/DetailViews onto sheet 支架单价, starting at zero-based
        /// row 6 (Excel row 7). Each block is a merged title row, a filled header row, one row per
        /// item, a subtotal row and a blank spacer. If DetailViews is missing, the sheet is left as
        /// the template had it.
        /// </summary>
        public void Export_UnitPrice(string i_sXMLPath)
        {
            int gStartRow = 6;
            m_Sheet = m_XSWorkbook.GetSheet("支架单价");

            XmlDocument gXMLDoc = new XmlDocument();
            // A null XmlResolver stops the loader from fetching external DTDs or entities that the
            // XML refers to; the other two fillers load the file the same way.
            gXMLDoc.XmlResolver = null;
            gXMLDoc.Load(i_sXMLPath);

            XmlNode gRootNode = gXMLDoc.SelectSingleNode("Root")["DetailViews"];
            if (gRootNode == null)
            {
                return;
            }

            // Twelve columns, A to L, match the twelve header labels below. CreateRow must see
            // this count before the first row is made.
            m_nColumnCount = 12;

            int nCurrentRow = gStartRow;
            foreach (XmlNode gHangerNode in gRootNode.ChildNodes)
            {
                IRow gTitleRow = CreateRow(nCurrentRow++);
                string sHangerID = gHangerNode["Name"].InnerText;
                gTitleRow.GetCell(0).SetCellValue("支架编号 : " + sHangerID);
                gTitleRow.GetCell(0).CellStyle = m_LeftNormalStyle;
                // Merges the title across A to G of the row just created; nCurrentRow has already
                // advanced past it, hence the -1.
                m_Sheet.AddMergedRegion(new CellRangeAddress(nCurrentRow - 1, nCurrentRow - 1, 0, 6));
                


                IRow gColumnRow = CreateRow(nCurrentRow++);
                gColumnRow.GetCell(0).SetCellValue("行号");
                gColumnRow.GetCell(1).SetCellValue("品号");
                gColumnRow.GetCell(2).SetCellValue("品名");
                gColumnRow.GetCell(3).SetCellValue("数量");
                gColumnRow.GetCell(4).SetCellValue("单价");
                gColumnRow.GetCell(5).SetCellValue("支架编号");
                gColumnRow.GetCell(6).SetCellValue("销售价");
                gColumnRow.GetCell(7).SetCellValue("支架编号");
                gColumnRow.GetCell(8).SetCellValue("套数");
                gColumnRow.GetCell(9).SetCellValue("套*零件数");
                gColumnRow.GetCell(10).SetCellValue("单位重量(kg)");
                gColumnRow.GetCell(11).SetCellValue("重量(kg)");
                for (int i = 0; i < m_nColumnCount; i++)
                {
                    // Replaces the normal style on all twelve header cells with the filled header
                    // style.
                    gColumnRow.GetCell(i).CellStyle = m_BackgrndStyle;
                }

                // 构件
                XmlNodeList gItemList = gHangerNode["Items"].ChildNodes;
                if (gItemList != null)
                {
                    int nRow = 1;
                    // nStartRow is the zero-based index of the first item row. Used as a 1-based
                    // Excel number, it names the row above it, the header row. For example,
                    // with title at index 6 and header at 7, the first item is at index 8, which
                    // is Excel row 9, and nStartRow is 8, so the sum starts at G8, the header row.
                    int nStartRow = nCurrentRow;
                    foreach (XmlNode gItemNode in gItemList)
                    {
                        // Children without a 品号 element get no row and no sequence number, so the
                        // numbering has no gaps over the rows actually written.
                        if (gItemNode.SelectSingleNode("品号") != null)
                        {
                            IRow gNumberRow = CreateRow(nCurrentRow++);
                            // Sequence text has at least two digits: 1 gives "01", 9 gives "09",
                            // and 10 and above are written as they are.
                            if (nRow < 10)
                            {
                                gNumberRow.GetCell(0).SetCellValue("0" + nRow.ToString());
                            }
                            else
                            {
                                gNumberRow.GetCell(0).SetCellValue(nRow.ToString());
                            }
                            nRow++;
                            gNumberRow.GetCell(1).SetCellValue(gItemNode.SelectSingleNode("品号").InnerText);
                            gNumberRow.GetCell(2).SetCellValue(gItemNode.SelectSingleNode("品名").InnerText);

                            gNumberRow.GetCell(2).CellStyle = m_LeftNormalStyle;

                            SetCellDoubleValue(gNumberRow.GetCell(3), gItemNode, "数量");
                            SetCellDoubleValue(gNumberRow.GetCell(4), gItemNode, "单价");
                            ICell gPriceCell = gNumberRow.GetCell(6);
                            gPriceCell.SetCellType(CellType.Formula);
                            // After the increment, nCurrentRow equals this row's 1-based Excel
                            // number. The row at index 8 gets D9*E9, so column G holds column D
                            // times column E of the same row.
                            string sFormula = "D" + nCurrentRow.ToString() + "*E" + nCurrentRow.ToString();
                            gPriceCell.SetCellFormula(sFormula);

                            // Columns H to J repeat the hanger ID and copy 套数 and 套零件数 as text,
                            // not as numbers.
                            gNumberRow.GetCell(7).SetCellValue(sHangerID);
                            gNumberRow.GetCell(8).SetCellValue(gItemNode.SelectSingleNode("套数").InnerText);
                            gNumberRow.GetCell(9).SetCellValue(gItemNode.SelectSingleNode("套零件数").InnerText);
                            SetCellDoubleValue(gNumberRow.GetCell(10), gItemNode, "单位重量");
                            SetCellDoubleValue(gNumberRow.GetCell(11), gItemNode, "重量");

                        }
                    }

                    // 计算小计
                    IRow gSum_Count_Row = CreateRow(nCurrentRow++);
                    gSum_Count_Row.GetCell(1).SetCellValue("小计:");
                    gSum_Count_Row.GetCell(5).SetCellValue(sHangerID);
                    m_Sheet.AddMergedRegion(new CellRangeAddress(nCurrentRow - 1, nCurrentRow - 1, 1, 4));
                    ICell gPriceCell2 = gSum_Count_Row.GetCell(6);
                    gPriceCell2.SetCellType(CellType.Formula);
                    // nCurrentRow-1 is the subtotal row's index, which is also the Excel number of
                    // the last item row. Items at indices 8 and 9 (Excel rows 9 and 10) put the
                    // subtotal at index 10 and give SUM(G8:G10). With no items the range is G8:G8,
                    // the header cell alone, whose text SUM ignores, so the subtotal is 0.
                    string sFormula2 = "SUM(G" + nStartRow.ToString() + ":G" + (nCurrentRow - 1).ToString() + ")";
                    gPriceCell2.SetCellFormula(sFormula2);

                    ICell gWeightCell2 = gSum_Count_Row.GetCell(11);
                    gWeightCell2.SetCellType(CellType.Formula);
                    // The same range over column L gives the weight subtotal.
                    string sFormula3 = "SUM(L" + nStartRow.ToString() + ":L" + (nCurrentRow - 1).ToString() + ")";
                    gWeightCell2.SetCellFormula(sFormula3);

                    // 创建换行.
                    CreateRow(nCurrentRow++);
                }
            }
        }

        /// <summary>
        /// Lists the children of the Rigid, Soft, Seismic, Seismic4 and Fixing groups under
        /// Root/TotalPrices, in that fixed order with no gaps, on sheet 支架总价. Rows start at
        /// zero-based row 9 (Excel row 10), and one unlabelled total row follows. A missing group
        /// is skipped, and a missing TotalPrices element leaves the sheet untouched.
        /// </summary>
        public void Export_TotalPrice(string i_sXMLPath)
        {
            int gStartRow = 9;
            m_Sheet = m_XSWorkbook.GetSheet("支架总价");

            XmlDocument gXMLDoc = new XmlDocument();
            gXMLDoc.XmlResolver = null;
            gXMLDoc.Load(i_sXMLPath);

            XmlNode gRootNode = gXMLDoc.SelectSingleNode("Root")["TotalPrices"];
            if (gRootNode == null)
            {
                return;
            }

            // Six columns, A to F. Only C to F are filled; A and B keep the bordered, empty normal
            // style.
            m_nColumnCount = 6;

            int nCurrentRow = gStartRow;
            XmlNode gRigid_Node = gRootNode["Rigid"];
            if (gRigid_Node != null)
            {
                XmlNodeList gItemList = gRigid_Node.ChildNodes;
                if (gItemList != null)
                {
                    foreach (XmlNode gItemNode in gItemList)
                    {
                        // Each item puts its Name in C, Price in D and Count in E, and F = D*E on
                        // its own Excel row; index 9 gets D10*E10.
                        IRow gNumberRow = CreateRow(nCurrentRow++);

                        gNumberRow.GetCell(2).SetCellValue(gItemNode["Name"].InnerText);
                        SetCellDoubleValue(gNumberRow.GetCell(3), gItemNode, "Price");
                        SetCellDoubleValue(gNumberRow.GetCell(4), gItemNode, "Count");
                        ICell gPriceCell = gNumberRow.GetCell(5);
                        gPriceCell.SetCellType(CellType.Formula);
                        string sFormula = "D" + nCurrentRow.ToString() + "*E" + nCurrentRow.ToString();
                        gPriceCell.SetCellFormula(sFormula);
                    }
                }
            }

            // Same row layout as the Rigid group; rows continue from where the previous group
            // stopped.
            XmlNode gSoft_Node = gRootNode["Soft"];
            if (gSoft_Node != null)
            {
                XmlNodeList gItemList = gSoft_Node.ChildNodes;
                if (gItemList != null)
                {
                    foreach (XmlNode gItemNode in gItemList)
                    {
                        IRow gNumberRow = CreateRow(nCurrentRow++);

                        gNumberRow.GetCell(2).SetCellValue(gItemNode["Name"].InnerText);
                        SetCellDoubleValue(gNumberRow.GetCell(3), gItemNode, "Price");
                        SetCellDoubleValue(gNumberRow.GetCell(4), gItemNode, "Count");
                        ICell gPriceCell = gNumberRow.GetCell(5);
                        gPriceCell.SetCellType(CellType.Formula);
                        string sFormula = "D" + nCurrentRow.ToString() + "*E" + nCurrentRow.ToString(); 
                        gPriceCell.SetCellFormula(sFormula);
                    }
                }
            }

            // Same layout again, still continuing the row counter.
            XmlNode gSeismic_Node = gRootNode["Seismic"];
            if (gSeismic_Node != null)
            {
                XmlNodeList gItemList = gSeismic_Node.ChildNodes;
                if (gItemList != null)
                {
                    foreach (XmlNode gItemNode in gItemList)
                    {
                        IRow gNumberRow = CreateRow(nCurrentRow++);

                        gNumberRow.GetCell(2).SetCellValue(gItemNode["Name"].InnerText);
                        SetCellDoubleValue(gNumberRow.GetCell(3), gItemNode, "Price");
                        SetCellDoubleValue(gNumberRow.GetCell(4), gItemNode, "Count");
                        ICell gPriceCell = gNumberRow.GetCell(5);
                        gPriceCell.SetCellType(CellType.Formula);
                        string sFormula = "D" + nCurrentRow.ToString() + "*E" + nCurrentRow.ToString();
                        gPriceCell.SetCellFormula(sFormula);
                    }
                }
            }

            // Same layout again, still continuing the row counter.
            XmlNode gSeismic4_Node = gRootNode["Seismic4"];
            if (gSeismic4_Node != null)
            {
                XmlNodeList gItemList = gSeismic4_Node.ChildNodes;
                if (gItemList != null)
                {
                    foreach (XmlNode gItemNode in gItemList)
                    {
                        IRow gNumberRow = CreateRow(nCurrentRow++);

                        gNumberRow.GetCell(2).SetCellValue(gItemNode["Name"].InnerText);
                        SetCellDoubleValue(gNumberRow.GetCell(3), gItemNode, "Price");
                        SetCellDoubleValue(gNumberRow.GetCell(4), gItemNode, "Count");
                        ICell gPriceCell = gNumberRow.GetCell(5);
                        gPriceCell.SetCellType(CellType.Formula);
                        string sFormula = "D" + nCurrentRow.ToString() + "*E" + nCurrentRow.ToString(); 
                        gPriceCell.SetCellFormula(sFormula);
                    }
                }
            }

            // Last group in the fixed order; the total row comes right after its rows.
            XmlNode gFixing_Node = gRootNode["Fixing"];
            if (gFixing_Node != null)
            {
                XmlNodeList gItemList = gFixing_Node.ChildNodes;
                if (gItemList != null)
                {
                    foreach (XmlNode gItemNode in gItemList)
                    {
                        IRow gNumberRow = CreateRow(nCurrentRow++);

                        gNumberRow.GetCell(2).SetCellValue(gItemNode["Name"].InnerText);
                        SetCellDoubleValue(gNumberRow.GetCell(3), gItemNode, "Price");
                        SetCellDoubleValue(gNumberRow.GetCell(4), gItemNode, "Count");
                        ICell gPriceCell = gNumberRow.GetCell(5);
                        gPriceCell.SetCellType(CellType.Formula);
                        string sFormula = "D" + nCurrentRow.ToString() + "*E" + nCurrentRow.ToString();
                        gPriceCell.SetCellFormula(sFormula);
                    }
                }
            }
            
            IRow gTotalRow = CreateRow(nCurrentRow++);
            ICell gTotalPriceCell = gTotalRow.GetCell(5);
            gTotalPriceCell.SetCellType(CellType.Formula);
            // The range always starts at F9, the Excel row just above the first data row, and ends
            // at the last data row. Three items at indices 9 to 11 put the total at index 12 and
            // give SUM(F9:F12). With no items at all it becomes SUM(F9:F9).
            string sFormula2 = "SUM(F9:F" + (nCurrentRow - 1).ToString() + ")";
            gTotalPriceCell.SetCellFormula(sFormula2);
        }

        /// <summary>
        /// Writes every child of Root/ProductItems/Items on sheet 支架料单, starting at zero-based row
        /// 8 (Excel row 9), then one total row. Unlike Export_UnitPrice, no child is filtered out.
        /// </summary>
        public void Export_TotalProduct(string i_sXMLPath)
        {
            int gStartRow = 8;
            m_Sheet = m_XSWorkbook.GetSheet("支架料单");

            XmlDocument gXMLDoc = new XmlDocument();
            gXMLDoc.XmlResolver = null;
            gXMLDoc.Load(i_sXMLPath);

            XmlNode gRootNode = gXMLDoc.SelectSingleNode("Root")["ProductItems"];
            if (gRootNode == null)
            {
                return;
            }

            // Eight columns, A to H; the highest index written below is 7.
            m_nColumnCount = 8;

            int nCurrentRow = gStartRow;

            // Only the children of the Items element are read; other children of ProductItems are
            // ignored.
            XmlNodeList gItemList = gRootNode["Items"].ChildNodes;
            if (gItemList != null)
            {
                int nRow = 1;
                foreach (XmlNode gItemNode in gItemList)
                {
                    IRow gNumberRow = CreateRow(nCurrentRow++);

                    if (nRow < 10)
                    {
                        gNumberRow.GetCell(0).SetCellValue("0" + nRow.ToString());
                    }
                    else
                    {
                        gNumberRow.GetCell(0).SetCellValue(nRow.ToString());
                    }
                    nRow++;
                    gNumberRow.GetCell(1).SetCellValue(gItemNode.SelectSingleNode("品号").InnerText);
                    gNumberRow.GetCell(2).SetCellValue(gItemNode.SelectSingleNode("品名").InnerText);
                    gNumberRow.GetCell(2).CellStyle = m_LeftNormalStyle;

                    SetCellDoubleValue(gNumberRow.GetCell(3), gItemNode, "数量");
                    SetCellDoubleValue(gNumberRow.GetCell(4), gItemNode, "单价");
                    ICell gPriceCell = gNumberRow.GetCell(5);
                    gPriceCell.SetCellType(CellType.Formula);
                    // F = D*E and H = D*G, both built from this row's Excel number, so index 8
                    // gives D9*E9 and D9*G9.
                    string sFormula = "D" + nCurrentRow.ToString() + "*E" + nCurrentRow.ToString(); 
                    gPriceCell.SetCellFormula(sFormula);

                    SetCellDoubleValue(gNumberRow.GetCell(6), gItemNode, "单位重量");
                    ICell gWeightCell = gNumberRow.GetCell(7);
                    gWeightCell.SetCellType(CellType.Formula);
                    sFormula = "D" + nCurrentRow.ToString() + "*G" + nCurrentRow.ToString();
                    gWeightCell.SetCellFormula(sFormula);
                }
            }

            IRow gTotalRow = CreateRow(nCurrentRow++);
            gTotalRow.GetCell(1).SetCellValue("总计:");
            ICell gPriceCell2 = gTotalRow.GetCell(5);
            gPriceCell2.SetCellType(CellType.Formula);
            // Here the fixed start F9 is the first data row itself, because index 8 is Excel row
            // 9. Items at indices 8 to 10 put the total at index 11 and give SUM(F9:F11) and
            // SUM(H9:H11).
            string sFormula2 = "SUM(F9:F" + (nCurrentRow - 1).ToString() + ")";
            gPriceCell2.SetCellFormula(sFormula2);

            ICell gWeightCell2 = gTotalRow.GetCell(7);
            gWeightCell2.SetCellType(CellType.Formula);
            sFormula2 = "SUM(H9:H" + (nCurrentRow - 1).ToString() + ")";
            gWeightCell2.SetCellFormula(sFormula2);
        }
    }
}
