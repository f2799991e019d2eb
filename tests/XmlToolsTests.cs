using System;
using System.Data;
using System.IO;
using QuavaRa;
using Xunit;

namespace EvteRa.Tests
{
    // Every test here reads or writes the one JalrirexData.xml beside the test host, so none runs
    // beside another.
    [Collection("JalrirexData")]
    public class XmlToolsTests
    {
        [Fact]
        public void ReadReturnsTheSetWrittenBesideTheExecutable()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalrirexData.xml");
            File.Delete(file);
            DataSet written = new DataSet("JalrirexData");
            DataTable table = written.Tables.Add("File");
            table.Columns.Add("Path");
            table.Columns.Add("Name");
            table.Columns.Add("Count");
            table.Columns.Add("Time");
            table.Rows.Add("/srv/a.conf", "a.conf", "3", "2026-01-02T03:04:05");

            XmlTools.Instance.WriteXmlFile(written);
            DataSet read = XmlTools.Instance.ReadXmlaFile();

            Assert.True(File.Exists(file));
            Assert.NotSame(written, read);
            Assert.Equal(new object[] { "/srv/a.conf", "a.conf", "3", "2026-01-02T03:04:05" }, read.Tables[0].Rows[0].ItemArray);
        }
    }
}
