/*
 * Reads a log file back into timestamped socket objects, one per call or as a lazy sequence. A
 * block starts on a line that begins with '[', ends with '[' and has a ']' after index 1, such as
 * "[9:05:30] ["; its content lines are gathered until a line that is exactly "]", wrapped in
 * brackets, and parsed by GatewayService.
 */
using MineTra.Components.Gateway;
using MineTra.Contracts.Gateway.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace QuabeVia.Components.SocketObjectMonitor
{
	public sealed class SocketObjectReader : IDisposable
	{
		private bool _disposed = false;
		private StreamReader _reader;

		public SocketObjectReader(string filepath)
		{
			_reader = File.OpenText(filepath);
		}

		public SocketObjectWrapper ReadNext()
		{
			if (_disposed)
				throw new ObjectDisposedException("SocketObjectReader");

			StringBuilder sb = null;
			string timestamp = null;
			while (!_reader.EndOfStream)
			{
				var line = _reader.ReadLine();
				if (IsJsonStart(line))
				{
					sb = new StringBuilder();
					sb.AppendLine("[");
					timestamp = GetTimestamp(line);
					continue;
				}
				else if (IsJsonEnd(line))
				{
					// An end line seen before any start line leaves sb null, so it is skipped.
					if (sb == null)
						continue;
					sb.AppendLine("]");
					var so = GatewayService.Parse(sb.ToString());
					// The time of day is added to today's date, so "9:05:30" becomes today at
					// 09:05:30; a block that fails to parse is dropped and reading continues.
					if (so != null)
						return new SocketObjectWrapper(so, DateTime.Today + TimeSpan.ParseExact(timestamp, @"h\:m\:s", null));
					else
						sb = null;
				}
				else
					sb?.AppendLine(line);
			}
			// Null marks end of file and ends ReadAll.
			return null;
		}

		public IEnumerable<SocketObjectWrapper> ReadAll()
		{
			if (_disposed)
				throw new ObjectDisposedException("SocketObjectReader");

			SocketObjectWrapper soWrapper;
			while ((soWrapper = this.ReadNext()) != null)
			{
				yield return soWrapper;
			}
		}

		public void Dispose()
		{
			if (!_disposed)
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
			return line.StartsWith("[") && line.IndexOf(']') > 1 && line.EndsWith("[");
		}

		private static string GetTimestamp(string line)
		{
			return line.Substring(1, line.IndexOf(']') - 1);
		}
	}
}
