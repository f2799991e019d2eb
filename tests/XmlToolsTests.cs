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
        // A list with no entries, its four columns in the order the service reads them.
        internal static DataSet NewList()
        {
            DataSet list = new DataSet("JalrirexData");
            DataTable table = list.Tables.Add("File");
            table.Columns.Add("Path");
            table.Columns.Add("Name");
            table.Columns.Add("Count");
            table.Columns.Add("Time");
            return list;
        }

        [Fact]
        public void ReadReturnsTheSetWrittenBesideTheExecutable()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalrirexData.xml");
            File.Delete(file);
            DataSet written = NewList();
            written.Tables[0].Rows.Add("/srv/a.conf", "a.conf", "3", "2026-01-02T03:04:05");

            XmlTools.Instance.WriteXmlFile(written);
            DataSet read = XmlTools.Instance.ReadXmlaFile();

            Assert.True(File.Exists(file));
            Assert.NotSame(written, read);
            Assert.Equal(new object[] { "/srv/a.conf", "a.conf", "3", "2026-01-02T03:04:05" }, read.Tables[0].Rows[0].ItemArray);
        }
    }
}
