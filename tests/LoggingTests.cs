/*
 * Tests the WelreVik logging and DataSerializer. A Logging scope or a Write call adds lines to a
 * .log file in the Pictures folder of the per-user root, but only when that file already exists.
 * The file is named through Logging.logFile, which is given without an extension. Setting logFile
 * also reads or writes a companion ".opts.xml" file, and its HttpLoggingEnabled switch decides
 * whether HTTP response headers are logged. Each logging test runs inside InFreshHome, which owns
 * the temporary root and resets the static setting afterwards.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using WelreVik;
using Xunit;

namespace Tests
{
    /// <summary>WelreVik: logging switched on by the log file in the Pictures library, and DataSerializer.</summary>
    public class LoggingTests
    {
        /// <summary>Runs body with a fresh per-user root (GALVOLIO_HOME); logging is switched off afterwards.</summary>
        static void InFreshHome(Action<string> body)
        {
            // The previous value is kept so the finally block can put it back, even when the
            // variable was unset (null).
            string old = Environment.GetEnvironmentVariable("GALVOLIO_HOME");
            // A GUID in "N" form (32 hex digits, no hyphens) gives each call its own root, so
            // repeated runs never see each other's log files.
            string home = Path.Combine(Path.GetTempPath(), "galvolio-log-" + Guid.NewGuid().ToString("N"));
            string pictures = Path.Combine(home, "Pictures");
            Directory.CreateDirectory(pictures);
            Environment.SetEnvironmentVariable("GALVOLIO_HOME", home);
            try { body(pictures); }
            finally
            {
                // Resetting logFile to empty keeps the static logging setting from carrying over
                // into other tests.
                Logging.logFile = "";
                Environment.SetEnvironmentVariable("GALVOLIO_HOME", old);
                // The recursive delete also removes the log and options files the test created.
                Directory.Delete(home, true);
            }
        }

        class Caller
        {
            public void Work()
            {
                // The using block opens a Logging scope for this object: the test expects one line
                // on entry and one on exit, around the Write inside.
                using (new Logging(this))
                    Logging.Write("inside {0}", 42);
            }
        }

        [Fact]
        public void EntriesReachTheLogFileOnlyWhenItExists()
        {
            InFreshHome(pictures =>
            {
                // No file named "absent" exists, so the call must create nothing and the folder
                // stays empty.
                Logging.logFile = "absent";
                new Caller().Work();
                Assert.Empty(Directory.GetFiles(pictures));

                // Creating the empty file first is what switches logging on for "present".
                File.WriteAllText(Path.Combine(pictures, "present.log"), "");
                Logging.logFile = "present";
                new Caller().Work();
                Logging.Write("after");
                string[] lines = File.ReadAllLines(Path.Combine(pictures, "present.log"));
                // Four lines in order: scope entry, the inner Write, scope exit, and the Write
                // after the scope.
                Assert.Equal(4, lines.Length);
                // Replace escapes the "+" of the nested type name, which is a regex quantifier:
                // "Tests.LoggingTests+Caller" becomes "Tests.LoggingTests\+Caller".
                Assert.Matches(@"\(->\)\t" + typeof(Caller).FullName.Replace("+", @"\+") + @"\.Work\t", lines[0]);
                // A Write inside the scope carries one more tab than the one outside it, with the
                // format argument 42 filled in.
                Assert.Matches(@"\t\t  inside 42$", lines[1]);
                Assert.Matches(@"\(<-\)\t" + typeof(Caller).FullName.Replace("+", @"\+") + @"\.Work\t", lines[2]);
                Assert.Matches(@"\t  after$", lines[3]);
                // Switching logging on also created the options file beside the log.
                Assert.True(File.Exists(Path.Combine(pictures, "present.opts.xml")));
            });
        }

        [Fact]
        public void ArgumentsWithBracesReachTheLog()
        {
            InFreshHome(pictures =>
            {
                File.WriteAllText(Path.Combine(pictures, "braces.log"), "");
                Logging.logFile = "braces";
                // "Work" fills the format item, while "{x}" in the argument must come through as
                // plain text.
                using (new Logging(this, "{0}", "Work", "{x}")) { }
                Assert.Contains("Work\t{x}", File.ReadAllText(Path.Combine(pictures, "braces.log")));
            });
        }

        [Fact]
        public void UnreadableOptionsAreRewrittenAndHttpSwitchAddsHeaders()
        {
            InFreshHome(pictures =>
            {
                string log = Path.Combine(pictures, "http.log"), opts = Path.Combine(pictures, "http.opts.xml");
                File.WriteAllText(log, "");
                // "junk" is not readable XML, so setting logFile must replace it with defaults
                // that have HTTP logging off.
                File.WriteAllText(opts, "junk");
                Logging.logFile = "http";
                Assert.Contains("<HttpLoggingEnabled>false</HttpLoggingEnabled>", File.ReadAllText(opts));
                Logging.WriteHttpResponse("200", "X-Header: one\r\n");
                Assert.DoesNotContain("X-Header", File.ReadAllText(log));

                // logFile is set again after the edit so that the changed switch is read.
                File.WriteAllText(opts, File.ReadAllText(opts).Replace(">false<", ">true<"));
                Logging.logFile = "http";
                Logging.WriteHttpResponse("200", "X-Header: two\r\n");
                // The status line and the headers are joined by CRLF.
                Assert.Contains("Status code = 200\r\nX-Header: two", File.ReadAllText(log));
            });
        }

        [DataContract]
        public class Sample
        {
            [DataMember] public string Name { get; set; }
            [DataMember] public int[] Values { get; set; }
        }

        [Fact]
        public void DataSerializerRoundTripsAndRejectsOtherXml()
        {
            byte[] bytes = DataSerializer<Sample>.Serialize(new Sample { Name = "scanner", Values = new[] { 1, 2 } });
            Sample back = DataSerializer<Sample>.Deserialize(bytes);
            Assert.Equal("scanner", back.Name);
            Assert.Equal(new[] { 1, 2 }, back.Values);
            // The bytes of a serialized string, read back as Sample, throw a
            // SerializationException or a subtype of it.
            Assert.ThrowsAny<SerializationException>(() => DataSerializer<Sample>.Deserialize(DataSerializer<string>.Serialize("x")));
        }
    }
}
