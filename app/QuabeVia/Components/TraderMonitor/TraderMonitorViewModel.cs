/*
 * Loads a log file into a view model that lets the user narrow it step by step: from a login
 * session, to a button reference, to entries grouped by Id. LoadFileCommand picks the file and
 * RefreshCommand reparses it; both run ParseFile, which fills _rawEntry and publishes UserLogins.
 * Choosing a login copies its slice of _rawEntry into _filteredRawEntry and publishes
 * C9References, and choosing one of those groups that slice into Grouped. Each level clears the
 * levels below it before rebuilding them, and every step reports progress and errors through the
 * bound Message property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using C9Logging.Contracts;
using DrameNix.Common.Concurrency;
using DrameNix.Contracts;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Mvvm;

namespace QuabeVia.Components.TraderMonitor
{
    /// <summary>
    /// Reads a log file of "date|json" lines. Entries are split into sessions, each starting at a
    /// UserLogin entry, then filtered by C9Ref and grouped by Id.
    /// </summary>
    public class TraderMonitorViewModel : BindableBase, ITraderMonitorViewModel
    {
        readonly ILogService _logService;
        /// <summary>
        /// Every parse and regroup is started through this factory. ParseFile awaits the task it
        /// returns, while the two selection setters start theirs without waiting.
        /// </summary>
        readonly ITaskFactory _taskFactory;
        /// <summary>
        /// Holds all entries parsed from the current file, in file order. ParseFile replaces this
        /// list, and a login selection finds its session by its position in it.
        /// </summary>
        List<TraderItemEntry> _rawEntry;
        IList<AutoCompletableData> _userLogins;
        AutoCompletableData _selectedUserLogin;
        IList<AutoCompletableData> _c9References;
        AutoCompletableData _selectedC9Ref;
        /// <summary>
        /// Holds only the entries of the selected session. SelectedC9Ref groups from this list, so
        /// a login must be selected before it is filled.
        /// </summary>
        List<TraderItemEntry> _filteredRawEntry;
        IList<TraderGroupedEntries> _grouped;
        TraderItemEntry _selectedEntry;
        string _message;

        /// <summary>
        /// Only LoadFileCommand sets this. RefreshCommand and ParseFile both read it, and
        /// RefreshCommand stays disabled while it is null or empty.
        /// </summary>
        string _fileName;

        public TraderMonitorViewModel(ILogService logService, ITaskFactory taskFactory)
        {
            _logService = logService;
            _taskFactory = taskFactory;
            LoadFileCommand = new DelegateCommand(() =>
                                                  {
                                                      var ofd = new OpenFileDialog
                                                      {
                                                          Filter = "Log files (*.log)|*.log|All files (*.*)|*.*"
                                                      };

                                                      // ShowDialog returns a nullable bool. Cancelling or
                                                      // closing the dialog gives false or null, which
                                                      // leaves the current file and all lists unchanged.
                                                      if (ofd.ShowDialog() == true)
                                                      {
                                                          // The path is stored before RaiseCanExecuteChanged,
                                                          // because RefreshCommand can run only when a file
                                                          // name is set.
                                                          _fileName = ofd.FileName;
                                                          ((DelegateCommand)RefreshCommand).RaiseCanExecuteChanged();
                                                          // The old login list and selection are cleared
                                                          // first, so selections from the previous file do not
                                                          // remain while the new one loads.
                                                          UserLogins = null;
                                                          // Assigning null runs the SelectedUserLogin setter,
                                                          // which clears the button list, the button
                                                          // selection, the groups and the selected entry left
                                                          // from the old file.
                                                          SelectedUserLogin = null;

                                                          // The load is not awaited. Only a faulted parse
                                                          // reaches this continuation, which shows the
                                                          // innermost exception's message, for example when
                                                          // the file cannot be opened.
                                                          ParseFile(_fileName).ContinueWith(t => Message = t.Exception?.GetBaseException().Message,
                                                                                            TaskContinuationOptions.OnlyOnFaulted);
                                                      }
                                                  });

            // Reparses the same file, such as after the log has grown, and then restores the login
            // that was selected before.
            RefreshCommand = new DelegateCommand(async () =>
                                                 {
                                                     // The selection is captured before reparsing because
                                                     // the new login objects are new instances. The login
                                                     // is matched again by its Name, which is its
                                                     // formatted timestamp.
                                                     var currentUserLogin = SelectedUserLogin;
                                                     // A failed parse is shown in Message instead of
                                                     // leaving the async command, and the reselect below
                                                     // still runs.
                                                     try { await ParseFile(_fileName); }
                                                     catch (Exception e) { Message = e.GetBaseException().Message; }

                                                     // The ?. handles a null UserLogins, as after loading
                                                     // an empty file. If the parse failed before
                                                     // UserLogins was replaced, the old list is still
                                                     // there, so this finds the same instance.
                                                     // SetProperty then sees no change, and no regrouping
                                                     // starts.
                                                     var existingUserLogin = UserLogins?.FirstOrDefault(r => r.Name == currentUserLogin?.Name);
                                                     if (existingUserLogin != null)
                                                         SelectedUserLogin = existingUserLogin;
                                                 }, () => !string.IsNullOrEmpty(_fileName));
        }

        public ICommand LoadFileCommand { get; }
        public ICommand RefreshCommand { get; }

        public IList<AutoCompletableData> UserLogins
        {
            get => _userLogins;
            set => SetProperty(ref _userLogins, value);
        }

        public AutoCompletableData SelectedUserLogin
        {
            get => _selectedUserLogin;
            set
            {
                // SetProperty returns false when the new value equals the current one.
                // AutoCompletableData does not override Equals, so picking the very same login
                // object again does not regroup.
                if (SetProperty(ref _selectedUserLogin, value))
                {
                    // The current button is kept, so the same C9Ref can be selected again in the
                    // new session if it still exists there.
                    var currentC9Ref = SelectedC9Ref;
                    // The regroup is started without awaiting, so the setter returns at once and
                    // the dependent lists fill in later.
                    _taskFactory.StartNew(() =>
                                          {
                                              // Everything that depends on the session is cleared
                                              // first, so no list from the previous session shows
                                              // while regrouping runs.
                                              C9References = null;
                                              // Clearing a non-null SelectedC9Ref also runs that
                                              // property's setter. The task it starts only sets
                                              // Grouped to null, because its value is null.
                                              SelectedC9Ref = null;
                                              Grouped = null;
                                              SelectedEntry = null;
                                              // A null login, such as the one LoadFileCommand
                                              // sets, stops here and leaves every dependent list
                                              // empty.
                                              if (value != null)
                                              {
                                                  Message = "Grouping DORBEDEX References";
                                                  // This relies on Underlying being the same instance
                                                  // as the one stored in _rawEntry. An entry from an
                                                  // earlier parse gives index -1, and the skip would
                                                  // then start at 0.
                                                  var indexOfEntry = _rawEntry.IndexOf(value.Underlying);
                                                  // A session covers the entries after its own
                                                  // UserLogin, up to but not including the next
                                                  // UserLogin, or to the end of the file.
                                                  var firstNext = _rawEntry.Skip(indexOfEntry + 1).FirstOrDefault(r => r.Reason == "UserLogin");
                                                  // If no later login exists, this is the last session
                                                  // in the file, and it runs to the end.
                                                  if (firstNext == null)
                                                      _filteredRawEntry = _rawEntry.Skip(indexOfEntry + 1).ToList();
                                                  else
                                                  {
                                                      // IndexOf compares by reference. Each parsed entry
                                                      // object is added to _rawEntry only once, so this
                                                      // finds the position of firstNext itself.
                                                      var indexOfNext = _rawEntry.IndexOf(firstNext);
                                                      // Example: the login is at index 3 and the next one
                                                      // at index 10, so this skips 4 and takes 6 entries,
                                                      // indexes 4 to 9.
                                                      _filteredRawEntry = _rawEntry
                                                                          .Skip(indexOfEntry + 1)
                                                                          .Take(indexOfNext - indexOfEntry - 1)
                                                                          .ToList();
                                                  }

                                                  // An entry whose JSON has no C9Ref gets a null
                                                  // C9Ref. Distinct keeps one such null, and it
                                                  // becomes an item with a null Name.
                                                  C9References = _filteredRawEntry.Select(r => r.C9Ref)
                                                                                  .Distinct()
                                                                                  .Select(r => new AutoCompletableData(r)).ToList();
                                                  // These pauses only give the user time to read each
                                                  // progress Message. The parse itself does not need
                                                  // them.
                                                  Thread.Sleep(500);
                                                  Message = $"Found {C9References.Count} Buttons";

                                                  if (currentC9Ref != null)
                                                  {
                                                      var existingC9Ref = C9References.FirstOrDefault(r => r.Name == currentC9Ref.Name);
                                                      // Assigning the found item runs SelectedC9Ref's
                                                      // setter, and that setter starts the grouping for
                                                      // the button.
                                                      if (existingC9Ref != null)
                                                          SelectedC9Ref = existingC9Ref;
                                                  }
                                              }
                                          });
                }
            }
        }

        public IList<AutoCompletableData> C9References
        {
            get => _c9References;
            set => SetProperty(ref _c9References, value);
        }

        public AutoCompletableData SelectedC9Ref
        {
            get => _selectedC9Ref;
            set
            {
                // As with the login, setting the same item again does nothing. A different item,
                // or null, replaces Grouped.
                if (SetProperty(ref _selectedC9Ref, value))
                {
                    _taskFactory.StartNew(() =>
                                          {
                                              // Grouped is cleared before grouping starts, so the
                                              // old groups do not show under the new button.
                                              Grouped = null;
                                              // The filter below compares with ==, so an item with
                                              // a null Name matches the entries that have no
                                              // C9Ref.
                                              if (value != null)
                                              {
                                                  Message = $"Searching Entries of {value.Name}";
                                                  var list = new List<TraderGroupedEntries>();
                                                  // Entries that share an Id form one group. The
                                                  // group's date and reason come from its first entry
                                                  // in file order.
                                                  foreach (var refInRaw in _filteredRawEntry
                                                                                  .Where(e => e.C9Ref == value.Name)
                                                                                  .GroupBy(x => x.Id)
                                                                                  .ToList())
                                                  {
                                                      // Example: entries with Ids A, B, A give two groups,
                                                      // A with two children and B with one. GroupBy yields
                                                      // the groups in the order their keys first appear.
                                                      list.Add(new TraderGroupedEntries
                                                               {
                                                                   DateTime = refInRaw.First().DateTime,
                                                                   Reason = refInRaw.First().Reason,
                                                                   Children = refInRaw.ToList()
                                                               });
                                                  }

                                                  // Grouped is published before the pause, so the
                                                  // groups are already visible while the count message
                                                  // is still pending.
                                                  Grouped = list;
                                                  Thread.Sleep(500);
                                                  Message = $"Found {Grouped.Count} Grouped Entries";
                                              }
                                          });
                }
            }
        }

        public IList<TraderGroupedEntries> Grouped
        {
            get => _grouped;
            set => SetProperty(ref _grouped, value);
        }

        /// <summary>
        /// The login setter sets this to null on each change. Nothing else in this class writes it.
        /// </summary>
        public TraderItemEntry SelectedEntry
        {
            get => _selectedEntry;
            set => SetProperty(ref _selectedEntry, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        /// <summary>
        /// Reads the whole file, turns each line into a TraderItemEntry, and publishes the login
        /// list. Exceptions from opening or reading the file come through the awaited task, either
        /// to the catch in RefreshCommand or to the continuation in LoadFileCommand.
        /// </summary>
        private async Task ParseFile(string fileName)
        {
            await _taskFactory.StartNew(() =>
                                        {
                                            var content = string.Empty;
                                            // Counts three kinds of skipped line: fewer than two
                                            // '|' fields, a date that does not parse, or invalid
                                            // JSON. Blank lines are removed by the split and are
                                            // never counted.
                                            var invalidParse = 0;
                                            Message = "Reading file " + fileName;
                                            // FileShare ReadWrite and Delete let the file be read
                                            // while the logging process still has it open for
                                            // writing.
                                            using (var stream = new FileStream(_fileName,
                                                                               FileMode.Open,
                                                                               FileAccess.Read,
                                                                               FileShare.ReadWrite | FileShare.Delete))
                                            {
                                                // UTF-8 is the default, but the true flag lets a
                                                // byte order mark choose another Unicode encoding.
                                                using (var sr = new StreamReader(stream, Encoding.UTF8, true))
                                                {
                                                    content = sr.ReadToEnd();
                                                }
                                            }

                                            Thread.Sleep(500);
                                            Message = "Parsing File Content";
                                            // An empty file replaces nothing. _rawEntry keeps its
                                            // old contents and UserLogins stays as it was, which
                                            // after LoadFileCommand is null.
                                            if (!string.IsNullOrEmpty(content))
                                            {
                                                // Lines are split on Environment.NewLine only, so a
                                                // file using bare "\n" endings is read as a single
                                                // line.
                                                var lines = content.Split(new[] { Environment.NewLine },
                                                                          StringSplitOptions.RemoveEmptyEntries);
                                                Thread.Sleep(500);
                                                Message = $"Obtained {lines.Length} entries";
                                                // A new list is built on each parse, so login items
                                                // from an earlier parse point at entries that are
                                                // not in it.
                                                _rawEntry = new List<TraderItemEntry>();
                                                foreach (var line in lines)
                                                {
                                                    // Example: a line "date|{...}" splits into two
                                                    // fields. A line with no '|' gives one field and is
                                                    // counted as a failure.
                                                    var split = line.Split('|');
                                                    if (split.Length >= 2)
                                                    {
                                                        var item = new TraderItemEntry();
                                                        // TryParse uses the current culture, so the date
                                                        // text must be in a form that culture accepts.
                                                        if (DateTime.TryParse(split[0], out var dateTime))
                                                        {
                                                            var logEvent = string.Empty;
                                                            // The JSON part may itself contain '|', so every
                                                            // field after the date is joined back together with
                                                            // '|'.
                                                            if (split.Length == 2)
                                                                logEvent = split[1];
                                                            else
                                                            {
                                                                // Example: the line d|{"a":"x|y"} splits into d,
                                                                // {"a":"x and y"}. Rejoining the fields after the
                                                                // first gives back {"a":"x|y"}.
                                                                foreach (var x in split.Skip(1))
                                                                {
                                                                    if (!string.IsNullOrEmpty(logEvent))
                                                                        logEvent += "|";

                                                                    logEvent += x;
                                                                }
                                                            }

                                                            // "HH" is the 24-hour clock, so 01:00 and 13:00 give
                                                            // different text. Login entries are also named by
                                                            // this string.
                                                            item.DateTime = dateTime.ToString("dd-MM-yyyy HH:mm:ss.ffff");
                                                            // JObject.Parse throws on a line that is not valid
                                                            // JSON. Such a line is counted in invalidParse and
                                                            // skipped.
                                                            JObject data;
                                                            try { data = JObject.Parse(logEvent); }
                                                            catch (JsonReaderException) { invalidParse++; continue; }
                                                            // A key that is missing reads as null, so an entry
                                                            // can lack any of these fields and still be added.
                                                            item.C9Ref = (string)data["C9Ref"];
                                                            item.Id = (string)data["Id"];
                                                            item.Reason = (string)data["Reason"];
                                                            item.When = (string)data["When"];
                                                            // Data may be any JSON value. It is kept as compact
                                                            // single-line JSON text, or as null when the key is
                                                            // absent.
                                                            item.Data = data["Data"]?.ToString(Formatting.None);
                                                            _rawEntry.Add(item);
                                                        }
                                                        else
                                                            invalidParse++;
                                                    }
                                                    else
                                                        invalidParse++;
                                                }

                                                // Each UserLogin entry starts one selectable
                                                // session, named by its formatted date and linked to
                                                // its raw entry.
                                                UserLogins = _rawEntry.Where(r => r.Reason == "UserLogin")
                                                                      .Select(r => new AutoCompletableData(r.DateTime)
                                                                      {
                                                                          Underlying = r
                                                                      })
                                                                      .ToList();
                                                Thread.Sleep(500);
                                                // The session count comes from the entries whose
                                                // Reason is UserLogin. The failure count covers only
                                                // the lines that were skipped.
                                                Message = $"Found {UserLogins.Count} login sessions and {invalidParse} failures";
                                            }
                                        });
        }
    }

    /// <summary>
    /// Items for the login and button lists. Selections are matched again by Name, and only login
    /// items set Underlying, pointing to the entry that starts their session.
    /// </summary>
    public class AutoCompletableData : IAutoCompletable, IMultiAutoCompletable
    {
        public AutoCompletableData(string name)
        {
            // Every item starts out selectable. Its setter lets a caller turn that off later.
            IsSelectable = true;
            Name = name;
        }

        /// <summary>
        /// MultiSearch is never set here, so it is always null.
        /// </summary>
        public string[] MultiSearch { get; }
        public string Name { get; }
        public bool IsSelectable { get; set; }
        /// <summary>
        /// IsVisible is fixed at true, so this property never hides an item.
        /// </summary>
        public bool IsVisible => true;

        /// <summary>
        /// The login selection uses this to find its position in _rawEntry. It must be the same
        /// object as the stored entry, not an equal copy.
        /// </summary>
        public TraderItemEntry Underlying { get; set; }
    }

    /// <summary>
    /// One parsed log line. Every field is text. DateTime holds the formatted date that also names
    /// login items, and the other fields are read from the line's JSON.
    /// </summary>
    public class TraderItemEntry
    {
        public string DateTime { get; set; }
        public string C9Ref { get; set; }
        public string Id { get; set; }
        public string Reason { get; set; }
        public string When { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// The entries for one Id within the selected session and button. Its date and reason are taken
    /// from the first of those entries.
    /// </summary>
    public class TraderGroupedEntries
    {
        public string DateTime { get; set; }
        public string Reason { get; set; }
        public IList<TraderItemEntry> Children { get; set; }
    }
}
