/*
 * Resolves file names against the folder of the executing assembly, logging and falling back to
 * the bare name when combining throws, and formats a failed-device flag from a name.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;
using System;
using System.IO;
using System.Reflection;

namespace DrameNix.Common.Extensions
{
	public static class FilePathExtension
	{
		/// <summary>
		/// Reads the field directly, so a null folder returns the name unchanged; Path.Combine also
		/// returns an absolute filename as it is.
		/// </summary>
		public static string GetEntryPath(this string filename)
		{
			try
			{
				return _executionPath == null ? filename : Path.Combine(_executionPath, filename);
			}
			catch (Exception ex)
			{
				_logService.Error(ex, "Unable to resolve wav file path");
			}

			return filename;
		}

		/// <summary>
		/// Goes through ExecutionPath, which refills the folder when it is null or blank before
		/// combining.
		/// </summary>
		public static string GetExecPath(this string filename)
		{
			try
			{
				return Path.Combine(ExecutionPath, filename);
			}
			catch (Exception ex)
			{
				_logService.Error(ex, "Unable to resolve exec assembly file=" + filename + " Message=\"" + ex.Message + "\"");
			}

			return filename;
		}

		public static string ToFailedDeviceInfo(this string fileName)
		{
			// True only for a non-empty name without an extension, e.g. "Speakers" gives
			// ",failedAudioDevice=true", while "ring.wav" or null gives false.
			var isDefaultFileName = !string.IsNullOrEmpty(fileName) && !Path.HasExtension(fileName);

			return ",failedAudioDevice=" + isDefaultFileName.ToString().ToLower();
		}

		private static string _executionPath;

		private static string ExecutionPath
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_executionPath))
				{
					_executionPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				}

				return _executionPath;
			}
		}

		private static readonly ILogService _logService = LogService.Instance;

		/// <summary>
		/// Field initializers run before this body, so _logService is already set when the folder
		/// is filled here.
		/// </summary>
		static FilePathExtension()
		{
			_executionPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		}
	}
}
