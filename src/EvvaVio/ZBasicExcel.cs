/*
 * Builds .xls (HSSF) report sheets with NPOI from one workbook, one current sheet and a set of
 * shared cell styles. Initialize must run first: it creates the workbook and fills in any style
 * field that is still null. A subclass then sets m_Sheet and m_nColumnCount. CreateRow and
 * CreateTitle then lay out rows whose cells exist up to that count, and InsertPicture and
 * SetCellDoubleValue fill single cells.
 */
using System;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.Util;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;

namespace EvvaVio
{
    // All common artifacts of NPOI functionalities will be here
    public class ZBasicExcel
    {
        /// <summary>
        /// Sets how many cells CreateRow makes in each row and how wide the merged title is.
        /// Subclasses overwrite it with the number of column definitions they read, and GetCell
        /// past this count returns null.
        /// </summary>
        public int m_nColumnCount = 10;

        /// <summary>
        /// Every style, font, picture and sheet in this class is created in this workbook, and each
        /// call to Initialize replaces it with a new one.
        /// </summary>
        public HSSFWorkbook  m_HSWorkbook;
        public XSSFWorkbook  m_XSWorkbook;
        /// <summary>
        /// CreateRow and CreateTitle write into this sheet, so it must be assigned before either of
        /// them runs.
        /// </summary>
        public ISheet        m_Sheet;
        public ICellStyle    m_ColumnStyle;
        public ICellStyle    m_TitleStyle;
        public ICellStyle    m_LeftTopAlignmentStyle;
        public ICellStyle    m_LeftTopAlignmentStyle_Error;
        public ICellStyle    m_LeftCenterAlignmentStyle;

        /// <summary>
        /// Creates a new workbook, then builds each style only if its field is still null. Font
        /// heights are in twentieths of a point, so 200 gives a 10-point bold header font and 400
        /// gives a 20-point title font.
        /// </summary>
        public virtual void Initialize()
        {
            m_HSWorkbook = new HSSFWorkbook();

            //STYLE SETTING
            if (this.m_ColumnStyle == null)
            {
                // Create Styles
                // Create Column Style Format
                this.m_ColumnStyle = m_HSWorkbook.CreateCellStyle();
                this.m_ColumnStyle.Alignment = HorizontalAlignment.Center;
                this.m_ColumnStyle.VerticalAlignment = VerticalAlignment.Center;
                // The fill colour only shows because FillPattern is set to solid foreground on the
                // next line.
                this.m_ColumnStyle.FillForegroundColor = IndexedColors.LightGreen.Index;
                this.m_ColumnStyle.FillPattern = FillPattern.SolidForeground;
                IFont ColFont = m_HSWorkbook.CreateFont();
                ColFont.FontHeight = 200;
                ColFont.Boldweight = (short)FontBoldWeight.Bold;
                this.m_ColumnStyle.SetFont(ColFont);
            }
            if (m_TitleStyle == null)
            {
                // Create Title Style Format
                m_TitleStyle = m_HSWorkbook.CreateCellStyle();
                m_TitleStyle.Alignment = HorizontalAlignment.Center;
                m_TitleStyle.VerticalAlignment = VerticalAlignment.Center;
                IFont TitleFont = m_HSWorkbook.CreateFont();
                TitleFont.FontHeight = 400;
                TitleFont.Boldweight = (short)FontBoldWeight.Bold;
                m_TitleStyle.SetFont(TitleFont);
            }
            if (this.m_LeftCenterAlignmentStyle == null)
            {
                this.m_LeftCenterAlignmentStyle = m_HSWorkbook.CreateCellStyle();
                this.m_LeftCenterAlignmentStyle.Alignment = HorizontalAlignment.Left;
                this.m_LeftCenterAlignmentStyle.VerticalAlignment = VerticalAlignment.Center;
            }
            if (this.m_LeftTopAlignmentStyle == null)
            {
                this.m_LeftTopAlignmentStyle = m_HSWorkbook.CreateCellStyle();
                this.m_LeftTopAlignmentStyle.Alignment = HorizontalAlignment.Left;
                this.m_LeftTopAlignmentStyle.VerticalAlignment = VerticalAlignment.Top;
                // Wrapping plus top alignment makes long text run over several lines from the
                // cell's top edge.
                this.m_LeftTopAlignmentStyle.WrapText = true;
            }
            if (this.m_LeftTopAlignmentStyle_Error == null)
            {
                this.m_LeftTopAlignmentStyle_Error = m_HSWorkbook.CreateCellStyle();
                this.m_LeftTopAlignmentStyle_Error.Alignment = HorizontalAlignment.Left;
                this.m_LeftTopAlignmentStyle_Error.VerticalAlignment = VerticalAlignment.Top;
                this.m_LeftTopAlignmentStyle_Error.FillForegroundColor = IndexedColors.LightOrange.Index;
                this.m_LeftTopAlignmentStyle_Error.FillPattern = FillPattern.SolidForeground;
                this.m_LeftTopAlignmentStyle_Error.WrapText = true;
            }
        }

        /// <summary>
        /// Creates row i_nRow on m_Sheet with cells 0 to m_nColumnCount - 1 already in place, so
        /// callers can use GetCell on those indexes without null checks. When the count is 0, the
        /// row has no cells.
        /// </summary>
        protected virtual IRow CreateRow(int i_nRow)
        {
            IRow Row = this.m_Sheet.CreateRow(i_nRow);
            for (int j = 0; j < m_nColumnCount; j++)
            {
                Row.CreateCell(j);
            }

            return Row;
        }

        /// <summary>
        /// Reads the image file, adds it to m_HSWorkbook as JPEG data and anchors it at cell
        /// (i_nRow, i_nColumn) on i_Sheet. The row must already exist and hold that cell, because
        /// the row height is read through it.
        /// </summary>
        public void InsertPicture(ISheet i_Sheet, int i_nRow, int i_nColumn, double i_dStandardWidth, double i_dStandardHeight, string i_sImageName)
        {
            byte[] bytes = System.IO.File.ReadAllBytes(i_sImageName);
            int pictureIdx = this.m_HSWorkbook.AddPicture(bytes, PictureType.JPEG);

            IDrawing     drawing = i_Sheet.CreateDrawingPatriarch();
            IClientAnchor anchor = i_Sheet.Workbook.GetCreationHelper().CreateClientAnchor();

            ICell cell = i_Sheet.GetRow(i_nRow).GetCell(i_nColumn);

            anchor.Col1 = i_nColumn;
            anchor.Row1 = i_nRow;

            // Each scale factor is the requested size divided by the cell size in pixels. For a
            // 64-pixel column and a 15-point row (15 / 72 * 96 = 20 pixels), a request of 128 by
            // 60 gives factors of 2 and 3, which are passed to Resize.
            double dCellWidth_pixel = i_Sheet.GetColumnWidthInPixels(i_nColumn);    // 96 pixels per inch
            double dCellHeight_pixel = cell.Row.HeightInPoints / 72 * 96;           // 72 points per inch
            double dScaleXPerWidth = i_dStandardWidth / dCellWidth_pixel; 
            double dScaleYPerHeight = i_dStandardHeight / dCellHeight_pixel;

            IPicture pict = drawing.CreatePicture(anchor, pictureIdx);
            pict.Resize(dScaleXPerWidth, dScaleYPerHeight);
        }

        public virtual void SetWorkBook(HSSFWorkbook i_wk)
        {
            m_HSWorkbook = i_wk;
        }

        public virtual void SetWorkBook(XSSFWorkbook i_wk)
        {
            m_XSWorkbook = i_wk;
        }

        /// <summary>
        /// Writes i_sTitle into row 0, merged across columns 0 to m_nColumnCount - 1, so the column
        /// count must be set first. Height 600 is in twentieths of a point, which is 30 points. The
        /// cell gets a centred 20-point style that is built on each call.
        /// </summary>
        public virtual void CreateTitle(string i_sTitle)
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
        /// Writes the text of child element i_sName as a number when double.TryParse accepts it, so
        /// "12.5" becomes 12.5, and as text otherwise, such as "n/a". The child element must exist,
        /// or reading InnerText throws.
        /// </summary>
        public void SetCellDoubleValue(ICell i_cell, XmlNode i_node, string i_sName)
        {
            string sValue = i_node.SelectSingleNode(i_sName).InnerText;
            double dValue = 0;
            if (double.TryParse(sValue, out dValue))
            {
                i_cell.SetCellType(CellType.Numeric);
                i_cell.SetCellValue(dValue);
            }
            else
            {
                i_cell.SetCellType(CellType.String);
                i_cell.SetCellValue(sValue);
            }
        }
    }
}
