/*
 * Checks the LoadBankUI.Utility helpers on fixed inputs: ISO-8601 weeks at year edges through two
 * routines, a DataTable written as an Excel XML workbook and read back by XPath, DataTable schema
 * comparisons, and the subnet addresses listed for discovery. Each test builds its own inputs and
 * shares no state.
 */
using System;
using System.Data;
using System.Net;
using System.Xml;
using LoadBankUI.Utility;
using Xunit;

namespace LoadBankUI.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void IsoWeekAtTheYearsEdgesBelongsToTheNeighbouringYear()
        {
            // 2021-01-03 is a Sunday in ISO week 53 of 2020.
            ISO8601.Get_ISO8601_WeekOfYear(new DateTime(2021, 1, 3), out int year, out int week);
            Assert.Equal(2020, year);
            Assert.Equal(53, week);
            ISO8601.DirtyISO(new DateTime(2021, 1, 3), out year, out week);
            Assert.Equal((2020, 53), (year, week));
            // Mondays 31 December 2018 and 2012 are in week 1 of the next year.
            ISO8601.DirtyISO(new DateTime(2018, 12, 31), out year, out week);
            Assert.Equal((2019, 1), (year, week));
            ISO8601.DirtyISO(new DateTime(2012, 12, 31), out year, out week);
            Assert.Equal((2013, 1), (year, week));
        }

        [Fact]
        public void ExcelXmlIsAWorkbookWithTypedCells()
        {
            var dt = new DataTable("Readings");
            dt.Columns.Add("When", typeof(DateTime));
            dt.Columns.Add("KW", typeof(double));
            dt.Columns.Add("Note", typeof(string));
            dt.Rows.Add(new DateTime(2024, 3, 5, 14, 3, 7), double.NaN, "Bank A & B");
            // Only two values are given, so Note stays DBNull in this row.
            dt.Rows.Add(new DateTime(2024, 3, 5, 14, 3, 9), 12.5);

            var doc = new XmlDocument();
            doc.LoadXml(ExcelXML.CreateWholeXML("tester", DateTime.Now, dt));
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
            Assert.Equal("Readings", doc.SelectSingleNode("//ss:Worksheet/@ss:Name", ns).Value);
            var data = doc.SelectNodes("//ss:Row/ss:Cell/ss:Data", ns);
            // Header (3 cells), a date, an empty NaN cell and a note, a date and a number.
            Assert.Equal(7, data.Count);
            // The indexes run: header 0 to 2, first date 3, note 4, second date 5, number 6; the
            // NaN cell and the null note add no Data node.
            Assert.Equal("2024-03-05T14:03:07", data[3].InnerText);
            Assert.Equal("DateTime", data[3].Attributes["ss:Type"].Value);
            // LoadXml would reject a bare ampersand, so the writer escaped it, and InnerText gives
            // it back unescaped.
            Assert.Equal("Bank A & B", data[4].InnerText);
            Assert.Equal("Number", data[6].Attributes["ss:Type"].Value);
        }

        [Fact]
        public void SchemaCompareWantsSameNamesAndTypes()
        {
            var a = new DataTable();
            a.Columns.Add("Name", typeof(string));
            var b = a.Clone();
            b.Columns.Add("KW", typeof(double));
            var c = new DataTable();
            c.Columns.Add("Name", typeof(int));

            // b is a's clone plus KW, so a fits inside b but the two are not equal; c differs from
            // a only in the type of Name.
            Assert.True(a.IsSubsetOf(b));
            Assert.True(b.IsSuperSet(a));
            Assert.False(b.SchemaEquals(a));
            Assert.False(a.SchemaEquals(c));
            Assert.True(a.SchemaEquals(a.Clone()));
        }

        [Fact]
        public void SubnetListLeavesOutBaseBroadcastAndOwnAddress()
        {
            // A .248 mask puts .5 in the block .0 to .7; leaving out .0, .7 and .5 leaves these
            // five.
            var list = DiscoverIPs.MakeIPAddressList(IPAddress.Parse("127.0.0.5"), IPAddress.Parse("255.255.255.248"));
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2", "127.0.0.3", "127.0.0.4", "127.0.0.6" }, list.ConvertAll(ip => ip.ToString()));
            // For a /24 mask the count asserted is 255, not the block's 256 addresses.
            Assert.Equal(255u, DiscoverIPs.NumAddressesFromNetMask(IPAddress.Parse("255.255.255.0")));
        }
    }
}
