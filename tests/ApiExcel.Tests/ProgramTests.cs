/*
 * Tests the parameter text handling shared by the exports. A '?' in the text is turned back into a
 * space before paths are used. A malformed hanger parameter fails with FormatException or
 * IndexOutOfRangeException.
 */
using System;
using Xunit;

namespace ApiExcel.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void QuestionMarkInTheText_ReachesTheExportAsASpace()
        {
            using (Workspace ws = new Workspace())
            {
                // The file name contains a space, so the path has one as well.
                string sXml = ws.Xml("in put.xml", "<Sheet>S</Sheet>");
                Assert.Contains(" ", sXml);

                // Every space is replaced by '?', and the export must restore them to find both
                // files.
                Program.ExportSkeletonBOM((sXml + "^" + ws.PathOf("out put.xls")).Replace(' ', '?'));

                Assert.NotNull(Workspace.Read(ws.PathOf("out put.xls")).GetSheet("S"));
            }
        }

        [Theory]
        [InlineData("out.xlsx^in.xml^t.xlsx^1^one^1^1", typeof(FormatException))]
        [InlineData("out.xlsx^in.xml^t.xlsx^1^1^1", typeof(IndexOutOfRangeException))]
        public void ExportHangerBOM_RejectsABadParameterText(string i_sParameter, Type i_ExceptionType)
        {
            Assert.Throws(i_ExceptionType, () => Program.ExportHangerBOM(i_sParameter));
        }
    }
}
