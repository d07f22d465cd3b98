/*
 * Turns uploaded call recordings into transcripts shown in a bindable list.
 * CreateOrUpdateLocalTranscriptionRequest registers an item per recording in _processingItems.
 * When the file is uploaded, PrepareTranscriptionRequest matches it, posts a start request and
 * moves it to _pendingItems. RequestPendingItem then polls the head of that list, rescheduling
 * itself through WaitAndRetryRequest, until each item is ready, fails or runs out of retries. Both
 * lists are read and written only inside actions put on _queue, while changes to Items go through
 * the dispatcher. Login preferences decide whether the service is enabled and start the queue, and
 * logoff clears the lists.
 */
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;

using System.Collections.ObjectModel;

using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace QuabeVia.Components.Transcription
{
    public class TranscriptionService : BindableBase, ITranscriptionService
    {
        private readonly ILogService _logService;
        private readonly IDispatcherProvider _dispatcherProvider;
        /// <summary>
        /// Items whose start request was accepted and that are waiting for a ready transcript; the
        /// head of the list is polled next.
        /// </summary>
        private readonly IList<TranscriptionItem> _pendingItems;
        /// <summary>
        /// Items announced for a recording but not yet uploaded, keyed by the name given to
        /// CreateOrUpdateLocalTranscriptionRequest; entries older than 30 minutes are dropped when
        /// the next upload is handled.
        /// </summary>
        private readonly IDictionary<string, TranscriptionItem> _processingItems;
        private readonly IConcurrentActionPriorityQueue _queue;
        private readonly IRestCallService _restCallService;
        private readonly ITaskFactory _taskFactory;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private bool _allowEdit;

        private bool _contentNotify;
        private bool _isExpandAll;
        /// <summary>
        /// True while a poll of _pendingItems is scheduled or running, so a new upload joins the
        /// list instead of starting a second polling chain.
        /// </summary>
        private bool _isRequestPendingItem;
        private bool _isTranscriptionEnabled;
        private bool _isTranscriptionOpen;
        private ObservableCollection<TranscriptionItem> _items;
        private bool _notify;
        private bool _ratingNotify;
        /// <summary>
        /// Items is trimmed once it holds more than 50 records or more than 500000 characters of
        /// OriginalText in total.
        /// </summary>
        private static readonly int MaxNumberOfChars = 500000;
        private static readonly int MaxNumberOfRecords = 50;
        private readonly string _transcriptionUri = string.Empty;
        public bool IsTranscriptionOpen
        {
            get => _isTranscriptionOpen;
            set
            {
                SetProperty(ref _isTranscriptionOpen, value);
            }
        }

        public bool AllowEdit
        {
            get => _allowEdit;
            private set
            {
                SetProperty(ref _allowEdit, value);
            }
        }

        public ObservableCollection<TranscriptionItem> Items
        {
            get => _items;
            set
            {
                SetProperty(ref _items, value);
            }
        }

        public bool IsTranscriptionEnabled
        {
            get => _isTranscriptionEnabled;
            set
            {
                SetProperty(ref _isTranscriptionEnabled, value);
            }
        }

        /// <summary>
        /// RequestPendingItem flips this on each new result, so bindings see a change every time,
        /// whatever the previous value was.
        /// </summary>
        public bool Notify
        {
            get => _notify;
            set
            {
                SetProperty(ref _notify, value);
            }
        }

        public bool RatingNotify
        {
            get => _ratingNotify;
            set
            {
                SetProperty(ref _ratingNotify, value);
            }
        }

        public bool ContentNotify
        {
            get => _contentNotify;
            set
            {
                SetProperty(ref _contentNotify, value);
            }
        }

        public bool IsExpandAll
        {
            get => _isExpandAll;
            set
            {
                SetProperty(ref _isExpandAll, value);
            }
        }

        /// <summary>
        /// The queue comes from factory.GetOrCreate but is not started here; OnLoginCompleted
        /// starts it.
        /// </summary>
        public TranscriptionService(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService, IConcurrentActionQueueFactory factory, IEventAggregator eventAggregator, ITaskFactory taskFactory, IDispatcherProvider dispatcherProvider, IUserInfoCacheService userInfoCacheService, IRestCallService restCallService, DrameNix.Common.Models.IApplicationParameters applicationParametersService)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _taskFactory = taskFactory;
            _dispatcherProvider = dispatcherProvider;
            _userInfoCacheService = userInfoCacheService;
            _restCallService = restCallService;
            _transcriptionUri = applicationParametersService.TranscriptionUri;
            // Stays enabled until the LoginCompleted handler reads the user's preferences, so the
            // enabled checks pass before login.
            IsTranscriptionEnabled = true;
            Items = new ObservableCollection<TranscriptionItem>();
            _processingItems = new Dictionary<string, TranscriptionItem>();
            _pendingItems = new List<TranscriptionItem>();
            eventAggregator.GetEvent<LoginCompleted>().Subscribe(OnLoginCompleted);
            _queue = factory.GetOrCreate();
        }

        /// <summary>
        /// Adds or updates the item for fileName on the queue. A repeated name keeps the first item
        /// with its Start and CallType, and only merges the new label and subscribers into it.
        /// </summary>
        public void CreateOrUpdateLocalTranscriptionRequest(string label, string fileName, IList<string> subscribers, CallType callType)
        {
            if (!IsTranscriptionEnabled)
            {
                return;
            }

            _queue.Enqueue(() =>
            {
                if (!_processingItems.TryGetValue(fileName, out var value))
                {
                    value = new TranscriptionItem(this, _restCallService, _userInfoCacheService, _transcriptionUri)
                    {
                        FileName = fileName,
                        Start = DateTime.Now,
                        CallType = callType
                    };
                    _processingItems[fileName] = value;
                }

                value.ManageSubscribersAndLabels(label, subscribers);
            });
        }

        /// <summary>
        /// Polls the transcription endpoint once for item. A 200 whose first entry is ready copies
        /// its text into OriginalText and returns true. A 200 with no data or a not-ready entry
        /// returns false with hasError untouched, which the caller treats as a retry. Any other
        /// status sets hasError, so the item is dropped.
        /// </summary>
        private bool GetTranscriptionResult(TranscriptionItem item, ref bool hasError)
        {
            var restParameter = new Dictionary<string, string>
            {
                {"filename", item.FileFullName }
            };
            var t = _transcriptionUri + item.ComputeParameter(restParameter);
            var response = _restCallService.GetData<TranscrptionResult>(restParameter,
               $"Failed to retrieve transcription data for {item.FileFullName}", t);
            if (response.Status == 200)
            {
                var data = response.Data?.FirstOrDefault();
                if (data != null && data.Ready)
                {
                    item.OriginalText = data.Text;
                    return true;
                }
            }
            else
            {
                hasError = true;
                _logService.Error($"Error occured when quering for transcription file {item.FileFullName}, file removed from the request queue.");
            }

            return false;
        }

        /// <summary>
        /// Polls the next item without delay while any remain; otherwise clears the flag so the
        /// next accepted upload starts a new chain.
        /// </summary>
        private void ManageActions()
        {
            if (_pendingItems.Any())
            {
                WaitAndRetryRequest();
                return;
            }
            _isRequestPendingItem = false;
        }

        /// <summary>
        /// Only the displayed list is cleared; pending and processing items keep going.
        /// </summary>
        public void OnClearAll()
        {
            if (IsTranscriptionEnabled)
            {
                _queue.Enqueue(() =>
                {
                    _dispatcherProvider.Dispatcher.Invoke(() =>
                    {
                        Items.Clear();
                    });
                });
            }
        }

        private void OnLoginCompleted(UserInfo a)
        {
            var setting = _userPreferenceCacheService.CallAnalytics.GetRecordingStorage();
            // Transcription runs only when the user enables it and recordings are stored in one of
            // the two storage modes that include an opus file.
            IsTranscriptionEnabled = _userPreferenceCacheService.General.Transcription
                && (setting == RecordingStorage.TcpSocketAndOpusFile || setting == RecordingStorage.OpusFileAndUdpSocket);
            AllowEdit = _userPreferenceCacheService.General.Annotation;
            if (IsTranscriptionEnabled && string.IsNullOrEmpty(_transcriptionUri))
            {
                _logService.Error("Transcription URI is empty, transcritpion service failed to start");
            }

            // The queue is started at most once, and only when transcription is enabled and a URI
            // is configured.
            if (!_queue.IsStarted && IsTranscriptionEnabled && !string.IsNullOrEmpty(_transcriptionUri))
            {
                _queue.Start();
            }
        }

        /// <summary>
        /// Returns null when the service is disabled or the queue was never started. Otherwise it
        /// returns a source that completes only after the queued action has cleared both lists and
        /// the displayed items, so the caller can await the end of logoff.
        /// </summary>
        public TaskCompletionSource<object> OnLogOff()
        {
            _logService.Info("TranscriptionService: OnLogoff started.");
            var tcs = new TaskCompletionSource<object>();
            if (IsTranscriptionEnabled)
            {
                if ((_queue?.IsStarted ?? false))
                {
                    _queue.Enqueue(() =>
                    {
                        _isRequestPendingItem = false;
                        _pendingItems.Clear();
                        _processingItems.Clear();
                        _dispatcherProvider.Dispatcher.Invoke(Items.Clear);
                        tcs.SetResult(null);
                        _logService.Info("TranscriptionService: OnLogoff finished.");
                    });
                    return tcs;
                }
            }
            _logService.Info("TranscriptionService: OnLogoff finished.");
            return null;
        }

        public void OnSubmit(TranscriptionItem transcriptionItem)
        {
            transcriptionItem.UpdateContentAndRating(true);
        }

        /// <summary>
        /// Handles a finished upload; the name of fileFullName without its extension must match a
        /// key registered by CreateOrUpdateLocalTranscriptionRequest.
        /// </summary>
        public void PrepareTranscriptionRequest(string fileFullName, int size)
        {
            if (!IsTranscriptionEnabled || string.IsNullOrEmpty(fileFullName))
            {
                return;
            }

            var fileNameNoExtension = Path.GetFileNameWithoutExtension(fileFullName);
            var extension = Path.GetExtension(fileFullName);

            _logService.Info($"{fileNameNoExtension} is uploaded and start requesting transcription");
            _queue.Enqueue(() =>
            {
                var timeNow = DateTime.Now;
                if (_processingItems.TryGetValue(fileNameNoExtension, out var item))
                {
                    // End is estimated from the file size at a fixed bit rate, using integer
                    // division. A 280000-byte .m4a gives 280000*8/28000 = 80 seconds, and a
                    // 240000-byte .opus gives 240000*8/24000 = 80 seconds; any other extension
                    // uses the time the action runs.
                    if (extension.ToLowerInvariant() == ".m4a")
                        item.End = item.Start.AddSeconds((size * 8) / 28000);
                    else if (extension.ToLowerInvariant() == ".opus")
                        item.End = item.Start.AddSeconds((size * 8) / 24000);
                    else
                        item.End = timeNow;

                    // Only .opus keeps its extension; any other upload, .m4a included, is
                    // requested under the .mp4 name.
                    if (extension.ToLowerInvariant() == ".opus")
                        item.FileFullName = fileNameNoExtension + ".opus";
                    else
                        item.FileFullName = fileNameNoExtension + ".mp4";

                    item.FileSize = size;
                    // The item leaves _processingItems before the request is sent, so it is gone
                    // even if the start request fails.
                    _processingItems.Remove(fileNameNoExtension);
                    var response = SendTranscriptionRequest(item, size);
                    if (response.Status == 200)
                    {
                        _pendingItems.Add(item);
                        if (!_isRequestPendingItem)
                        {
                            // The first poll waits one second longer than the item's WaitInterval;
                            // if a chain is already running, the item just joins the list.
                            WaitAndRetryRequest(item.WaitInterval + 1);
                        }
                    }
                    else
                    {
                        _logService.Error($"{fileNameNoExtension} is failed to start transcription due to: {response.StatusMsg}");
                    }
                }
                else
                {
                    _logService.Warn($"{fileNameNoExtension} is not found as a valid transcription request target");
                }
                // Runs after every upload, matched or not, and discards announced items that have
                // had no upload for 30 minutes.
                foreach (var processingItem in _processingItems.Where(i => (timeNow - i.Value.Start).TotalMinutes >= 30).ToList())
                {
                    _processingItems.Remove(processingItem.Key);
                    _logService.Error($"{processingItem.Key} is removed from the transcription processing queue, as no corresponded recording file has been uploaded");
                }
            });
        }

        /// <summary>
        /// One polling step on the head of _pendingItems. Success, error and expiry each remove the
        /// item and call ManageActions, which polls the next item at once. A not-ready item is
        /// retried after its WaitInterval until RetryCount reaches TranscriptionItem.MaxRetryCount.
        /// </summary>
        private void RequestPendingItem()
        {
            if (!IsTranscriptionEnabled)
            {
                return;
            }
            var targetItem = _pendingItems.FirstOrDefault();
            if (targetItem != null)
            {
                var hasError = false;
                var res = GetTranscriptionResult(targetItem, ref hasError);
                if (res)
                {
                    _pendingItems.Remove(targetItem);
                    // The newest transcript goes to index 0, so the list runs newest first, and at
                    // most one old item is trimmed per insert.
                    _dispatcherProvider.Dispatcher.Invoke(() =>
                    {
                        Items.Insert(0, targetItem);
                        Notify = !Notify;
                        var deleteItem = TryGetItemToDelete();
                        if (deleteItem != null)
                        {
                            Items.Remove(deleteItem);
                        }
                    });
                    ManageActions();
                }
                else if (hasError)
                {
                    _pendingItems.Remove(targetItem);
                    ManageActions();
                }
                else if (targetItem.RetryCount < TranscriptionItem.MaxRetryCount)
                {
                    targetItem.RetryCount++;
                    // With others waiting, the not-ready head moves to the end of the list so it
                    // does not block them.
                    if (_pendingItems.Count > 1)
                    {
                        _pendingItems.Remove(targetItem);
                        _pendingItems.Add(targetItem);
                    }
                    WaitAndRetryRequest(targetItem.WaitInterval);
                }
                else
                {
                    _pendingItems.Remove(targetItem);
                    _logService.Warn($"Transcrption file {targetItem.FileFullName} has expired");
                    ManageActions();
                }

            }
            else
            {
                _isRequestPendingItem = false;
            }
        }

        /// <summary>
        /// Posts an empty body; filename and size are passed to the item's ComputeParameter to
        /// build the text appended to _transcriptionUri.
        /// </summary>
        private StatusResponse SendTranscriptionRequest(TranscriptionItem item, int fileSize)
        {
            var restParameter = new Dictionary<string, string>
            {
                { "filename", item.FileFullName },
                { "size", fileSize.ToString() }
            };
            return _restCallService.PostData(new Dictionary<string, string>(),
                $"Failed to request start transcript for {item.FileFullName}", false, _transcriptionUri + item.ComputeParameter(restParameter));
        }

        /// <summary>
        /// Limits are checked after the insert, so a 51st record triggers trimming. The scan runs
        /// from the end, the oldest entry, for one that is neither being edited nor the item just
        /// inserted at index 0. It returns null when both limits hold or when every other item is
        /// being edited.
        /// </summary>
        private TranscriptionItem TryGetItemToDelete()
        {
            if (Items.Count > MaxNumberOfRecords || (Items.Sum(i => i.OriginalText.Length) > MaxNumberOfChars))
            {
                var firstItem = Items[0];
                foreach (var item in Items.Reverse())
                {
                    if (!item.IsEditing && item != firstItem)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Marks a chain as running, then enqueues RequestPendingItem, after a delay when
        /// waitSeconds is positive; zero, the default, enqueues it directly.
        /// </summary>
        private void WaitAndRetryRequest(double waitSeconds = 0)
        {
            _isRequestPendingItem = true;
            if (waitSeconds - 0 > double.Epsilon)
            {
                _taskFactory.DelayAndContinue(TimeSpan.FromSeconds(waitSeconds), _ =>
                {
                    _queue.Enqueue(RequestPendingItem);
                });
            }
            else
            {
                _queue.Enqueue(RequestPendingItem);
            }
        }
    }
}
