/*
 * Checks that SocketObjectReader, given a log that starts in the middle of a block, skips the
 * lines up to that block's closing bracket. It must then read the next block, which opens with a
 * "[h:m:s] SO [" header line.
 */
using System;
using System.IO;
using System.Linq;
using QuabeVia.Components.SocketObjectMonitor;
using Xunit;

namespace DrameNix.Tests.SocketObjectMonitor
{
    public class SocketObjectReaderTests
    {
        [Fact]
        public void A_log_that_begins_inside_a_block_skips_its_end_and_reads_the_next_block()
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(path, new[]
                {
                    "{\"users\": {}}",
                    "]",
                    "[10:5:3] SO [",
                    "{\"soName\": \"desk\"},",
                    "{\"users\": {}}",
                    "]",
                });

                using (var reader = new SocketObjectReader(path))
                {
                    var read = reader.ReadAll().ToList();

                    Assert.Equal("desk", read.Single().SocketObject.SoName);
                    // The header holds only a time of day, so the timestamp is today's date plus
                    // 10:05:03.
                    Assert.Equal(DateTime.Today + new TimeSpan(10, 5, 3), read.Single().Timestamp);
                }
            }
            finally
            {
                // Runs even when an assertion fails, after the reader has been disposed.
                File.Delete(path);
            }
        }
    }
}
