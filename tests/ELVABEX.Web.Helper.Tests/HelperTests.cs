/*
 * Tests static helpers that need no request context: two encryption round trips, script-character
 * stripping, OS naming from a user agent, and object-to-JSON, XML and text output. They also cover
 * DataTable and list conversion, HTML template reading and Eastern time conversion. Row is the
 * plain two-property type fed to the converters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using ELVABEX.Web.Helper.Helper;
using Xunit;

namespace ELVABEX.Web.Helper.Tests
{
    public class Row
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class HelperTests
    {
        [Fact]
        public void BothCiphersRoundTripAndBlankGivesEmpty()
        {
            string des = Common.Encrypt("secret text");
            Assert.NotEqual("secret text", des);
            Assert.Equal("secret text", Common.Decrypt(des));

            string tripleDes = Cryptography.EncryptString("secret text");
            Assert.NotEqual("secret text", tripleDes);
            Assert.Equal("secret text", Cryptography.DecryptString(tripleDes));
            // A whitespace-only input is expected to encrypt to an empty string, and an empty
            // input to decrypt to one, rather than throw.
            Assert.Equal("", Cryptography.EncryptString(" "));
            Assert.Equal("", Cryptography.DecryptString(""));

            // 20000 concurrent round trips, each on a distinct text, fail if any result belongs to
            // another call.
            Parallel.For(0, 20000, i => Assert.Equal("text " + i, Cryptography.DecryptString(Cryptography.EncryptString("text " + i))));
        }

        [Fact]
        public void ScriptClearStripsScriptCharacters()
        {
            // The expected value shows angle brackets, quotes, semicolons, dashes, parentheses,
            // ampersand, pipe, plus and the &lt; letters removed. Slashes, other letters, digits
            // and spaces stay.
            Assert.Equal("bx/b alert1 ab", Common.scriptclear("<b>x</b>'; --alert(1) a&lt;|+b"));
            Assert.Equal("", Common.scriptclear(null));
        }

        [Fact]
        public void OsNameFromAgent()
        {
            // NT 6.1 maps to a name; agents not mapped fall back to platform, colon and the whole
            // agent, and NT 10.0 is expected to take that fallback.
            Assert.Equal("Windows 7", Common.GetOSName("Win32", "Mozilla/5.0 (Windows NT 6.1; WOW64)"));
            Assert.Equal("Linux:Lynx/2.8.9rel.1", Common.GetOSName("Linux", "Lynx/2.8.9rel.1"));
            string windows10 = "Mozilla/5.0 (Windows NT 10.0; Win64; x64) Chrome/120.0.0.0 Safari/537.36";
            Assert.Equal("Win32:" + windows10, Common.GetOSName("Win32", windows10));
        }

        [Fact]
        public void ObjectsBecomeJsonXmlAndText()
        {
            var rows = new List<Row> { new Row { Id = 1, Name = "a" }, new Row { Id = 2 } };
            Assert.Equal("{\"k\":\"v\"}", Common.CreateJson(new Dictionary<string, string> { { "k", "v" } }));
            // Expected format: ROW elements with " = " spaced, single-quoted attributes inside
            // ROOT, with a null Name written as an empty attribute.
            string xml = "<ROOT><ROW Id = '1' Name = 'a'></ROW><ROW Id = '2' Name = ''></ROW></ROOT>";
            Assert.Equal(xml, Common.CreateXML(rows));
            Assert.Equal(xml, ExtensionMethods.CreateXML(rows));
            // ROWID counts from 1 by default; the next call shows a start value of 7 used instead.
            Assert.Equal("<ROW Id = '1' Name = 'a' ROWID ='1'></ROW><ROW Id = '2' Name = '' ROWID ='2'></ROW>", ExtensionMethods.CreateXMLWithRowNumber(rows));
            Assert.Equal("<ROW Id = '1' Name = 'a' ROWID ='7'></ROW>", ExtensionMethods.CreateXMLWithRowNumber(rows.GetRange(0, 1), 7));
            // Each property is written as name:value followed by '#'.
            Assert.Equal("Id:1#Name:a#", ExtensionMethods.ConconateParameters(rows[0]));

            var quoted = new List<Row> { new Row { Id = 3, Name = "O'Neil <&>" } };
            // An apostrophe and markup characters in a value must be escaped, so all three outputs
            // parse as XML and give back the original text.
            foreach (string made in new[] { Common.CreateXML(quoted), ExtensionMethods.CreateXML(quoted), "<ROOT>" + ExtensionMethods.CreateXMLWithRowNumber(quoted) + "</ROOT>" })
                Assert.Equal("O'Neil <&>", XElement.Parse(made).Element("ROW").Attribute("Name").Value);
        }

        [Fact]
        public void DataTablesAndListsConvertBothWays()
        {
            var rows = new List<Row> { new Row { Id = 1, Name = "a" }, new Row { Id = 2, Name = "b" } };
            DataTable table = rows.ToDataSet().Tables[0];
            Assert.Equal(new[] { 1, 2 }, table.ToList<Row>().ConvertAll(r => r.Id));
            Assert.Equal(new[] { "a", "b" }, table.ToListof<Row>().ConvertAll(r => r.Name));

            // This conversion names the table after the element type and stores values as text, so
            // Id reads back as the string "2".
            DataTable text = ExtensionMethods.ConvertListsToDataTable(rows);
            Assert.Equal("Row", text.TableName);
            Assert.Equal("2", text.Rows[1]["Id"]);

            table.Rows.Clear();
            // On an empty table the two converters differ: ToList yields null while ToListof
            // yields an empty list.
            Assert.Null(table.ToList<Row>());
            Assert.Empty(table.ToListof<Row>());

            DataTable nullable = new[] { new { Score = (int?)null, Name = (string)null } }.ToDataSet().Tables[0];
            // A nullable int property is expected to become a column of the underlying int type,
            // with nulls stored as DBNull.
            Assert.Equal(typeof(int), nullable.Columns["Score"].DataType);
            Assert.True(nullable.Rows[0].IsNull("Score") && nullable.Rows[0].IsNull("Name"));
        }

        [Fact]
        public void ReadsHtmlTemplate()
        {
            // A unique temp file keeps parallel runs apart, and the finally removes it.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".html");
            File.WriteAllText(path, "<p>{Name}</p>");
            try
            {
                Assert.Equal("<p>{Name}</p>", ExtensionMethods.GetHtml(path));
                // A second read while another handle holds the file with FileShare.Read shows
                // GetHtml opens it in a way that sharing permits.
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    Assert.Equal("<p>{Name}</p>", ExtensionMethods.GetHtml(path));
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void ConvertsToAndFromEasternTime()
        {
            // Noon UTC becomes 7:00 in winter (offset −5) and 8:00 in summer (daylight offset −4).
            Assert.Equal(new DateTime(2026, 1, 15, 7, 0, 0), new DateTime(2026, 1, 15, 12, 0, 0, DateTimeKind.Utc).ToDateTimeEST());
            Assert.Equal(new DateTime(2026, 7, 15, 8, 0, 0), new DateTime(2026, 7, 15, 12, 0, 0, DateTimeKind.Utc).ToDateTimeEST());
            // An unspecified-kind 8:00 summer time is read as Eastern and moves forward 4 hours.
            Assert.Equal(new DateTime(2026, 7, 15, 12, 0, 0), new DateTime(2026, 7, 15, 8, 0, 0).ToDateTimeUTC());
            // The conversion is an extension on object, and a null input gives null.
            Assert.Null(((object)null).ToDateTimeUTC());
        }
    }
}
