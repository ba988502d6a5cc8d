/*
 * Exposes static entry points that each take one packed string, turn '?' into spaces, split it on
 * '^' and pass the pieces to one EvvaVio exporter's Export method. Each method then returns 1. An
 * exception from parsing or exporting propagates to the caller instead of a return value.
 */
using System;
using System.Windows.Forms;
using NPOI;
using NPOI.SS;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;

namespace ApiExcel
{
    public class Program
    {
        //通用评分表
        public static int GradeScore(string i_sParameter)
        {
            // Fields are positional: 0 is the XML source and 1 the output path. For example
            // "in?data.xml^out.xls" becomes ["in data.xml", "out.xls"]. With no '^' only one field
            // exists, and aParameter[1] throws IndexOutOfRangeException. Extra fields are ignored.
            // The methods below repeat the same parsing.
            string[] aParameter = i_sParameter.Replace('?', ' ').Split(new char[] { '^' });
            EvvaVio.ZGrade_ScoreTable Grade_ScoreTable = new EvvaVio.ZGrade_ScoreTable();
            Grade_ScoreTable.Export(aParameter[0], aParameter[1]);
            return 1;
        }

        //分段总分统计表
        public static int GradeTotalScore(string i_sParameter)
        {
            string[] aParameter = i_sParameter.Replace('?', ' ').Split(new char[] { '^' });
            EvvaVio.ZGrade_TotalScoreTable Grade_TotalScoreTable = new EvvaVio.ZGrade_TotalScoreTable();
            Grade_TotalScoreTable.Export(aParameter[0], aParameter[1]);
            return 1;
        }

        public static int GradeUserScore(string i_sParameter)
        {
            string[] aParameter = i_sParameter.Replace('?', ' ').Split(new char[] { '^' });
            EvvaVio.ZGrade_UserScoreTable Grade_UserScoreTable = new EvvaVio.ZGrade_UserScoreTable();
            Grade_UserScoreTable.Export(aParameter[0], aParameter[1]);
            return 1;
        }

        //桥架BOM
        public static int Cabletray(string i_sParameter)
        {
            string[] aParameter = i_sParameter.Replace('?', ' ').Split(new char[] { '^' });
            EvvaVio.ZBimAssembly_CableTray CableTray = new EvvaVio.ZBimAssembly_CableTray();
            CableTray.Export(aParameter[0], aParameter[1]);
            return 1;
        }

        //管道BOM
        public static int Piping(string i_sParameter)
        {
            string[] aParameter = i_sParameter.Replace('?', ' ').Split(new char[] { '^' });
            EvvaVio.ZBimAssembly_Piping Piping = new EvvaVio.ZBimAssembly_Piping();
            Piping.Export(aParameter[0], aParameter[1]);
            return 1;
        }
        //骨架BOM表
        public static int ExportSkeletonBOM(string i_sParameter)
        {
            string[] aParameter = i_sParameter.Replace('?', ' ').Split(new char[] { '^' });
            EvvaVio.ZSkeletonBOM SkeletonBOM = new EvvaVio.ZSkeletonBOM();
            SkeletonBOM.Export(aParameter[0], aParameter[1]);
            return 1;
        }


        /// <summary>
        /// 导出吊架/支架BOM表
        /// </summary>
        public static int ExportHangerBOM(string i_sParameter)
        {
            string[] aParameter = i_sParameter.Replace('?', ' ').Split(new char[] { '^' });
            EvvaVio.ZExportHangerBOM Hanger_BOM = new EvvaVio.ZExportHangerBOM();
            // This method needs at least seven fields. Fields 3 to 6 must be integer text, since
            // int.Parse throws FormatException otherwise; for example "1" gives 1.
            int nExportUnit = int.Parse(aParameter[3]);
            int nExportTotal = int.Parse(aParameter[4]);
            int nExportProduct = int.Parse(aParameter[5]);
            int nIsAkalm = int.Parse(aParameter[6]);

            // Unlike the other exporters, field 1 is passed before field 0, followed by field 2
            // and the four parsed integers.
            Hanger_BOM.Export(aParameter[1], aParameter[0], aParameter[2], nExportUnit, nExportTotal, nExportProduct, nIsAkalm);
            return 1;
        }
        
    }
}
