/*
 * Reads a text log of socket objects one block at a time. A block opens with a header line such as
 * "[9:15:30] ... [", whose bracketed time becomes the timestamp, then holds JSON lines, and closes
 * with a line that is just "]". The collected lines are wrapped in brackets and given to
 * GatewayService.Parse. ReadAll yields blocks lazily until the file ends, so the reader must stay
 * undisposed while enumerating.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MineTra.Components.Gateway;

namespace QuabeVia.Components.SocketObjectMonitor
{
    public sealed class SocketObjectReader : IDisposable
    {
        private bool _disposed;
        private StreamReader _reader;

        public SocketObjectReader(string filepath)
        {
            _reader = File.OpenText(filepath);
        }

        public SocketObjectWrapper ReadNext()
        {
            if(_disposed)
            {
                throw new ObjectDisposedException("SocketObjectReader");
            }

            StringBuilder stringBuilder = null;
            string timestamp = null;

            while(_reader.EndOfStream == false)
            {
                string line = _reader.ReadLine();
                // A second header before the closing line discards the lines gathered so far.
                if(IsJsonStart(line))
                {
                    stringBuilder = new StringBuilder();
                    stringBuilder.AppendLine("[");
                    timestamp = GetTimestamp(line);
                }
                else if(IsJsonEnd(line))
                {
                    // A "]" line before any header is skipped, since the builder is still null.
                    if(stringBuilder == null)
                    {
                        continue;
                    }
                    stringBuilder.AppendLine("]");

                    var soList = GatewayService.Parse(stringBuilder.ToString());
                    // A null parse result drops the block, and scanning continues with the next
                    // header.
                    if(soList != null)
                    {
                        // The header time is added to today's midnight, so "9:15:30" becomes
                        // 09:15:30 today whatever day the log was written.
                        return new SocketObjectWrapper(soList,
                            DateTime.Today + TimeSpan.ParseExact(timestamp, @"h\:m\:s", CultureInfo.CurrentCulture));
                    }

                    stringBuilder = null;
                }
                else
                {
                    stringBuilder?.AppendLine(line);
                }
            }

            return null;
        }

        public IEnumerable<SocketObjectWrapper> ReadAll()
        {
            // Because this is an iterator, the check runs at the first MoveNext, not when ReadAll
            // is called.
            if(_disposed)
            {
                throw new ObjectDisposedException("SocketObjectReader");
            }

            while(true)
            {
                var so = ReadNext();
                if(so == null)
                {
                    yield break;
                }

                yield return so;
            }
        }

        public void Dispose()
        {
            if(_disposed == false)
            {
                _disposed = true;
                _reader?.Dispose();
                _reader = null;
            }
        }

        private static bool IsJsonEnd(string line)
        {
            return line == "]";
        }

        private static bool IsJsonStart(string line)
        {
            // "[9:15:30] x [" passes because its ']' sits at index 8. An empty "[]" prefix has ']'
            // at index 1 and is rejected.
            return line.StartsWith("[") && line.IndexOf(']') > 1 && line.EndsWith("[");
        }

        private static string GetTimestamp(string line)
        {
            return line.Substring(1, line.IndexOf(']') - 1);
        }
    }
}
