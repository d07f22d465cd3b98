/*
 * Static helpers that read activity record note strings of the form key=value,key=value into
 * case-insensitive dictionaries, or pick out one value. ParseRawArs is strict: one malformed pair
 * or a duplicate key makes it log and return null. When metadata notes are given, it instead
 * copies property values from that object for the keys the string names. ParseArNote is lenient:
 * it logs and skips bad items. GetArKeyValue finds the first value for one key with a regex.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway.Models;
using DrameNix.Common.Components.Logging;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace DrameNix.Common.Components.ActivityRecord
{
    public class CallRecordHelper
    {
        /// <summary>
        /// For example, "a=1,b=2" gives {a:1, b:2}, while "a=1,b" and "a=1,A=2" both give null. The
        /// second fails because Add throws on a key that is duplicate under case-insensitive
        /// comparison. Blank items such as the gap in "a=1,,b=2" are skipped, and a null string
        /// fails inside the try and also returns null.
        /// </summary>
        public static Dictionary<string, string> ParseRawArs(string arString, IActivityRecordNotes metadataNotes = null)
        {
            var parsedArs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            try
            {
                if (metadataNotes != null)
                {
                    // On this path only the key names in the string matter; the values come from
                    // the metadata object.
                    ParseMetadataNotes(parsedArs, metadataNotes, arString);
                    return parsedArs;
                }

                var csvs = arString.Split(',');

                foreach (var csv in csvs)
                {
                    if (!string.IsNullOrWhiteSpace(csv))
                    {
                        if (csv.Contains("="))
                        {
                            var keyResult = csv.Split('=');
                            // A value that contains '=', as in "a=b=c", splits into three parts
                            // and rejects the whole string.
                            if (keyResult.Length == 2)
                            {
                                parsedArs.Add(keyResult[0], keyResult[1]);
                            }
                            else
                            {
                                LogService.Instance?.Error("message=kv pair length mismatch, arString=" + arString + ", csv=" + csv);
                                throw new FormatException("kv pair length mismatch");
                            }
                        }
                        else
                        {
                            LogService.Instance?.Error("message=kv pair with no equals, arString=" + arString + ", csv=" + csv);
                            throw new FormatException("kv pair with no equals");
                        }
                    }
                }
                return parsedArs;
            }
            catch (Exception ex)
            {
                LogService.Instance?.Error("message=Unable to parse ar to dictionary object, arString=" + arString + ", ExceptionMessage=" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Null or empty input gives an empty dictionary. For "a=1,,b,=x,c=d=e" the result is {a:1,
        /// c:d}: the empty item is dropped, "b" and "=x" are logged and skipped, and text after a
        /// second '=' is lost. A duplicate key makes Add throw, and the pairs parsed before it are
        /// returned.
        /// </summary>
        public static Dictionary<string, string> ParseArNote(string arNote)
        {
            var parsedArs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            if (string.IsNullOrEmpty(arNote))
            {
                return parsedArs;
            }

            try
            {
                var csvs = arNote.Split(new[]{","}, StringSplitOptions.RemoveEmptyEntries);

                foreach (var csv in csvs)
                {
                    if (!string.IsNullOrEmpty(csv))
                    {
                        if (csv.Contains("="))
                        {
                            var keyResult = csv.Split('=');
                            if (keyResult.Length >= 2 && !string.IsNullOrEmpty(keyResult[0]))
                            {
                                parsedArs.Add(keyResult[0], keyResult[1]);
                            }
                            else
                            {
                                LogService.Instance?.Error("Malformed Ar Note Element, arNote=" + arNote + ", item=" + csv);
                            }
                        }
                        else
                        {
                            LogService.Instance?.Error("Malformed Ar Note Element, arNote=" + arNote + ", item=" + csv);
                        }
                    }
                }
                return parsedArs;
            }
            catch (Exception ex)
            {
                LogService.Instance?.Error(ex,"Exception occured when parsing AR Note, arNote=" + arNote);
                return parsedArs;
            }
        }

        /// <summary>
        /// Walks the public properties of ActivityRecordNotes and looks up a property of the same
        /// name on the runtime type of metadataNotes. A value is added, using its ToString, only
        /// when the property exists, is non-null and "Name=" occurs anywhere in the string,
        /// ignoring case.
        /// </summary>
        private static void ParseMetadataNotes(IDictionary<string, string> parsedArs, IActivityRecordNotes metadataNotes, string arString)
        {
            var type = metadataNotes.GetType();

            foreach (PropertyInfo arNoteProperty in typeof(ActivityRecordNotes).GetProperties())
            {
                var property = type.GetProperty(arNoteProperty.Name);

                // Escaping makes the name match literally. Because it is a plain substring search,
                // "XName=" in the string also counts as naming Name.
                if (property == null || !Regex.IsMatch(arString, Regex.Escape(property.Name + "="), RegexOptions.IgnoreCase))
                {
                    continue;
                }

                if (property.GetValue(metadataNotes, null) != null)
                {
                    parsedArs.Add(arNoteProperty.Name, property.GetValue(metadataNotes, null).ToString());
                }
            }
        }

        /// <summary>
        /// Matches the key when no word character comes before it, followed by '=' and a value that
        /// runs up to a comma, whitespace or '}'. For "type=X,note={id=42}" and key "id", it
        /// returns "42", since '{' is not a word character. The key is put into the pattern
        /// unescaped, so its characters are read as regex syntax. Returns the first non-empty
        /// value, or an empty string when there is none.
        /// </summary>
        public static string GetArKeyValue(string notes, string searchKey)
        {
            var regex = @"(?<!\w)(" + searchKey + @")(?:\=)([^,\s\}]+)";
            var matches = Regex.Matches(notes, regex);

            foreach (Match match in matches)
            {
                if (match.Groups.Count != 3)
                {
                    continue;
                }

                var key = match.Groups[1].Value;
                var value = match.Groups[2].Value;

                if (key == searchKey && !string.IsNullOrEmpty(value))
                {
                    return value;
                }
            }
            return string.Empty;
        }
    }
}
