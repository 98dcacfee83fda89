/*
 * Exercises four separate library features, each test building its own MSAToolsLibraryClass and,
 * where files are needed, a TempFolder that is disposed at the end. The cipher test runs both
 * directions through ref strings. The transform test writes a stylesheet and XML, transforms them
 * and reads the HTML back. The logging test provokes a failed read and inspects the log only after
 * Shutdown.
 */
using System;
using System.IO;
using Xunit;

namespace MSAToolsLibrary.Tests
{
    /// <summary>
    /// Encryption, compacting, the schedule transform and logging.
    /// </summary>
    public class MiscTests
    {
        [Fact]
        public void Encrypt_RoundTripsAndRefusesBadText()
        {
            var library = new MSAToolsLibraryClass();
            string secret = null, password = null, back = null;

            // The boolean picks the direction: true turns the plain text into cipher text in the
            // ref string, false turns cipher text back; both calls must report success.
            Assert.True(library.Encrypt("secret text", ref secret, true));
            Assert.True(library.DecryptDatabasePassword("secret text", ref password, true));
            // A fixed expected cipher text means Encrypt gives the same output for the same input
            // on every run; any change to its key or settings breaks this line.
            Assert.Equal("nHcMtiArMmHFrdpiEL+is9uq3JhCQBp0R5xYsqgWEBH=", secret);
            // The two methods give different output for the same text, so each result can only be
            // turned back by the method that made it.
            Assert.NotEqual(secret, password);
            Assert.True(library.Encrypt(secret, ref back, false));
            Assert.Equal("secret text", back);
            Assert.True(library.DecryptDatabasePassword(password, ref back, false));
            Assert.Equal("secret text", back);

            // Input that is not valid Base64 makes the call return false and resets the ref string
            // to null rather than leaving the earlier value in it.
            Assert.False(library.Encrypt("not base64!", ref back, false));
            Assert.Null(back);
            Assert.False(library.DecryptDatabasePassword(secret, ref back, false));
        }

        [Fact]
        public void CompactAccessDatabase_WithoutTheDaoEngine_ReturnsFalse()
        {
            using (var folder = new TempFolder())
            {
                // The input file exists but is empty, and the test expects false when the database
                // engine cannot be used, so the failure comes back as a result and not an
                // exception.
                Assert.False(new MSAToolsLibraryClass().CompactAccessDatabase(folder.File("in.mdb", ""), folder.File("out.mdb"), "", "", CompactDBMode.Compact));
            }
        }

        [Fact]
        public void TransformXMLToHTML_PassesLinkedStylesheetsInAsParameters()
        {
            using (var folder = new TempFolder())
            {
                folder.File("style.css", "h1 { color: red; }");
                // CSSFile1 has no default while CSSFile2 defaults to 'none'; the page links a
                // missing CSS file, an existing one and an icon, so the output shows which links
                // end up as parameters.
                string xsl = folder.File("schedule.xsl", @"<xsl:stylesheet version=""1.0"" xmlns:xsl=""http://www.w3.org/1999/XSL/Transform"" xmlns=""http://www.w3.org/1999/xhtml"">
  <xsl:param name=""CSSFile1"" />
  <xsl:param name=""CSSFile2"" select=""'none'"" />
  <xsl:template match=""/"">
    <html><head><link rel=""stylesheet"" href=""missing.css"" /><link rel=""stylesheet"" href=""style.css"" /><link rel=""icon"" href=""icon.png"" />
    <style><xsl:value-of select=""$CSSFile1"" />|<xsl:value-of select=""$CSSFile2"" /></style></head>
    <body><h1><xsl:value-of select=""Schedule/Title"" /></h1></body></html>
  </xsl:template>
</xsl:stylesheet>");
                var library = new MSAToolsLibraryClass();

                Assert.True(library.TransformXMLToHTML(xsl, folder.File("schedule.xml", "<Schedule><Title>Week 1</Title></Schedule>"), folder.File("schedule.html")));

                string html = File.ReadAllText(folder.File("schedule.html"));
                // style.css is the second link but its text lands in CSSFile1, so the missing file
                // takes up no parameter, and CSSFile2 keeps its default because no other
                // stylesheet was found.
                Assert.Contains("h1 { color: red; }|none", html);
                Assert.Contains("Week 1", html);
                // The list holds every link href in document order, including the missing file and
                // the icon, so it is not filtered by rel or by whether the file exists.
                Assert.Equal(new[] { "missing.css", "style.css", "icon.png" }, library.GetLinkedCssFilesList(xsl));
                Assert.False(library.TransformXMLToHTML(xsl, folder.File("missing.xml"), folder.File("other.html")));
            }
        }

        [Fact]
        public void Logging_WritesErrorsToTheFileSetBySetLoggingPath()
        {
            using (var folder = new TempFolder())
            {
                var library = new MSAToolsLibraryClass();
                // Only the path given to SetLoggingPath receives log output; the file named in
                // SetLogPath is never created.
                library.SetLoggingPath(folder.File("library.log"));
                library.SetLogPath(folder.File("stored-only.log"));
                // The file does not exist, so the read below fails and that failure is what writes
                // the error entry.
                library.SetPathXML(folder.File("no-publishers-here.xml"), out long _);

                Assert.False(library.ReadPublisherData(out long _));
                library.Shutdown();

                string log = File.ReadAllText(folder.File("library.log"));
                // Entries are pipe-separated fields holding the level and the logger's class name,
                // and the message names the file that could not be read.
                Assert.Contains("|ERROR|MSAToolsLibrary.MSAToolsLibraryClass|", log);
                Assert.Contains("no-publishers-here.xml", log);
                Assert.False(File.Exists(folder.File("stored-only.log")));
            }
        }
    }
}
