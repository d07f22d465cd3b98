/*
 * Tracks recordings from call start through upload to a finished transcript, polling a REST
 * endpoint and publishing results into a bindable list. A call registers an item in
 * _processingItems keyed by file name. After upload, PrepareTranscriptionRequest estimates its
 * end, posts a start request and moves it to _pendingItems, and WaitAndRetryRequest schedules
 * RequestPendingItem to poll the head item until it is ready, fails or runs out of retries. Both
 * collections are touched only from actions given to the shared queue, and Items changes go
 * through the dispatcher. Login decides whether the service is enabled and starts the queue, and
 * logoff clears all state through the queue.
 */
namespace QuabeVia.Components.Transcription;

using MineTra.Contracts;


using DrameNix.Common;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Contracts;

using Newtonsoft.Json;

using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using C9Logging.Contracts;

public class TranscriptionService : BindableBase, ITranscriptionService
{
    /// <summary>
    /// Cap on the summed OriginalText length of Items; exceeding it, like exceeding
    /// MaxNumberOfRecords, makes TryGetItemToDelete pick one older entry to drop per new result.
    /// </summary>
    private static readonly int MaxNumberOfChars = 500000;
    private static readonly int MaxNumberOfRecords = 50;
    private readonly ILogService _logService;
    private readonly IDispatcherProvider _dispatcherProvider;
    /// <summary>
    /// Items whose start request succeeded and which await a ready transcript; the head is polled
    /// next, and not-ready items rotate to the end.
    /// </summary>
    private readonly IList<TranscriptionItem> _pendingItems;
    /// <summary>
    /// Items keyed by the file name passed at registration, created when a call is reported and
    /// removed once its upload is handled or after 30 minutes without one.
    /// </summary>
    private readonly IDictionary<string, TranscriptionItem> _processingItems;
    private readonly IConcurrentActionPriorityQueue _queue;
    private readonly IRestCallService _restCallService;
    private readonly ITaskFactory _taskFactory;
    private readonly IUserInfoCacheService _userInfoCacheService;
    private readonly IUserPreferenceCacheService _userPreferenceCacheService;
    private readonly string _transcriptionUri = string.Empty;
    private bool _allowEdit;
    private bool _contentNotify;
    private bool _isExpandAll;
    /// <summary>
    /// True while a RequestPendingItem run is scheduled, so a newly pending item does not start a
    /// second polling chain.
    /// </summary>
    private bool _isRequestPendingItem;
    private bool _isTranscriptionEnabled;
    private bool _isTranscriptionOpen;
    private ObservableCollection<TranscriptionItem> _items;
    private bool _notify;
    private bool _ratingNotify;
    /// <summary>
    /// Default view of Items, fetched on the first search and reused afterwards to hold the label
    /// filter.
    /// </summary>
    private ICollectionView _sourceView;

    public TranscriptionService(
        ILogService logService,
        IUserPreferenceCacheService userPreferenceCacheService,
        IConcurrentActionQueueFactory factory,
        IEventAggregator eventAggregator,
        ITaskFactory taskFactory,
        IDispatcherProvider dispatcherProvider,
        IUserInfoCacheService userInfoCacheService,
        IRestCallService restCallService,
        IApplicationParameters applicationParametersService)
    {
        this._logService = logService;
        this._userPreferenceCacheService = userPreferenceCacheService;
        this._taskFactory = taskFactory;
        this._dispatcherProvider = dispatcherProvider;
        this._userInfoCacheService = userInfoCacheService;
        this._restCallService = restCallService;
        this._transcriptionUri = applicationParametersService.TranscriptionUri;

        // Stays enabled until OnLoginCompleted applies the user's preferences.
        this.IsTranscriptionEnabled = true;
        this.Items = new();
        this.SubmitCommand = new DelegateCommand<TranscriptionItem>(this.OnSubmit);
        this._processingItems = new Dictionary<string, TranscriptionItem>();
        this._pendingItems = new List<TranscriptionItem>();
        // Login applies the preferences and is the only place the queue is started.
        eventAggregator.GetEvent<LoginCompleted>().Subscribe(this.OnLoginCompleted);
        this._queue = factory.GetOrCreate();
        this.ClearAllCommand = new DelegateCommand(this.OnClearAll);
        this.SearchCommand = new DelegateCommand<string>(this.OnSearch);
    }

    /// <summary>
    /// Filters the Items view by a case-insensitive substring match on each item's Labels; a null
    /// or empty search text removes the filter so every item shows again.
    /// </summary>
    private void OnSearch(string obj)
    {
        if (this._sourceView == null)
        {
            this._sourceView =
                CollectionViewSource.GetDefaultView(this.Items);
        }

        if (string.IsNullOrEmpty(obj))
        {
            this._sourceView.Filter =
                null!; //Reset filter when search text box is empty
        }
        else
        {
            // For example, the search text "Sales" matches an item whose Labels contain "presales
            // team".
            this._sourceView.Filter = o =>
                    o is TranscriptionItem labelItem &&
                    labelItem.Labels.ToLowerInvariant().Contains(obj.ToLowerInvariant());
        }
    }

    public bool IsTranscriptionOpen
    {
        get => this._isTranscriptionOpen;
        set => this.SetProperty(ref this._isTranscriptionOpen, value, nameof(this.IsTranscriptionOpen));
    }

    public bool AllowEdit
    {
        get => this._allowEdit;
        private set => this.SetProperty(ref this._allowEdit , value, nameof(this.AllowEdit));
    }

    public ObservableCollection<TranscriptionItem> Items
    {
        get => this._items;
        set => this.SetProperty(ref this._items, value, nameof(this.Items));
    }

    public bool IsTranscriptionEnabled
    {
        get => this._isTranscriptionEnabled;
        set => this.SetProperty(ref this._isTranscriptionEnabled, value, nameof(this.IsTranscriptionEnabled));
    }

    public ICommand SubmitCommand { get; }

    public bool Notify
    {
        get => this._notify;
        set => this.SetProperty(ref this._notify, value, nameof(this.Notify));
    }

    public bool RatingNotify
    {
        get => this._ratingNotify;
        set => this.SetProperty(ref this._ratingNotify, value, nameof(this.RatingNotify));
    }

    public bool ContentNotify
    {
        get => this._contentNotify;
        set => this.SetProperty(ref this._contentNotify, value, nameof(this.ContentNotify));
    }

    public ICommand SearchCommand { get; }

    public ICommand ClearAllCommand { get; }

    public bool IsExpandAll
    {
        get => this._isExpandAll;
        set => this.SetProperty(ref this._isExpandAll, value, nameof(this.IsExpandAll));
    }

    /// <summary>
    /// Creates the item for a call on the first report of a file name, with Start set to now, and
    /// reuses it on later reports; either way the label and subscribers go to
    /// ManageSubscribersAndLabels. Does nothing while transcription is disabled.
    /// </summary>
    public void CreateOrUpdateLocalTranscriptionRequest(
        string label,
        string fileName,
        IList<string> subscribers,
        CallType callType)
    {
        if (!this.IsTranscriptionEnabled)
        {
            return;
        }

        this._queue.Enqueue(() =>
        {
            if (!this._processingItems.TryGetValue(fileName, out var item))
            {
                item = new(this, this._restCallService, this._userInfoCacheService, this._transcriptionUri) { FileName = fileName, Start = DateTime.Now, CallType = callType };
                this._processingItems[fileName] = item;
            }

            item.ManageSubscribersAndLabels(label, subscribers);
        });
    }

    /// <summary>
    /// Queries the endpoint for one item and returns true only on HTTP 200 with a first result
    /// marked Ready, after copying its text into OriginalText. Any other status sets hasError so
    /// the caller drops the item. A 200 with no data or a not-ready result returns false with
    /// hasError unchanged, which the caller treats as a retry.
    /// </summary>
    private bool GetTranscriptionResult(TranscriptionItem item, ref bool hasError)
    {
        Dictionary<string, string> parameterDictionary = new() { { "filename", item.FileFullName } };
        // The filename parameter is turned into the query part by ComputeParameter and appended to
        // the base transcription URI.
        string completeUri = this._transcriptionUri + item.ComputeParameter(parameterDictionary);
        StatusResponse<TranscrptionResult> response = this._restCallService.GetData<TranscrptionResult>(
            parameterDictionary,
            $"Failed to retrieve transcription data for {item.FileFullName}",
            completeUri);

        if (response.Status == (int)HttpStatusCode.OK)
        {
            TranscrptionResult? result = response.Data?.FirstOrDefault();
            if (result != null && result.Ready)
            {
                item.OriginalText = result.Text!;
                return true;
            }
        }
        else
        {
            //Something is wrong with the uri to access transcription, discard all subsequentially request
            hasError = true;
            this._logService.Error(
                $"Error occured when quering for transcription file {item.FileFullName}, file removed from the request queue.");
        }

        return false;
    }

    /// <summary>
    /// Continues the polling chain: with items still pending the next poll is queued at once,
    /// otherwise the chain flag is cleared so the next successful start request begins a new chain.
    /// </summary>
    private void ManageActions()
    {
        if (this._pendingItems.Any())
        {
            this.WaitAndRetryRequest(0);
        }
        else
        {
            this._isRequestPendingItem = false;
        }
    }

    /// <summary>
    /// The clear goes through the queue like result insertions do, and is marshalled to the
    /// dispatcher as every other change to Items is.
    /// </summary>
    private void OnClearAll()
    {
        if (this.IsTranscriptionEnabled)
        {
            this._queue.Enqueue(() =>
            {
                this._dispatcherProvider.Dispatcher.Invoke(() =>
                {
                    this.Items.Clear();
                });
            });
        }
    }

    /// <summary>
    /// Transcription is enabled only when the Transcription preference is on and recordings are
    /// stored in the cloud or in both places; for example, local-only storage disables it even with
    /// the preference on. The queue is started once, and only when transcription is enabled and the
    /// URI is non-empty.
    /// </summary>
    private void OnLoginCompleted(UserInfo a)
    {
        RecordingStorage storage = this._userPreferenceCacheService.CallAnalytics.GetRecordingStorage();
        this.IsTranscriptionEnabled = this._userPreferenceCacheService.General.Transcription &&
                (storage == RecordingStorage.Both || storage == RecordingStorage.Cloud);
        this.AllowEdit = this._userPreferenceCacheService.General.Annotation;

        if (this.IsTranscriptionEnabled && string.IsNullOrEmpty(this._transcriptionUri))
        {
            this._logService.Error("Transcription URI is empty, transcritpion service failed to start");
        }

        if (!this._queue.IsStarted && this.IsTranscriptionEnabled && !string.IsNullOrEmpty(this._transcriptionUri))
        {
            this._queue.Start();
        }
    }

    /// <summary>
    /// Returns a completion source whose task finishes after a queued action has cleared the
    /// pending, processing and displayed items. Returns null when transcription is disabled or the
    /// queue has not started, so callers have nothing to wait for.
    /// </summary>
    public TaskCompletionSource<object>? OnLogOff()
    {
        if (this.IsTranscriptionEnabled && this._queue?.IsStarted == true)
        {
            TaskCompletionSource<object> tcs = new();
            this._queue.Enqueue(() =>
            {
                this._isRequestPendingItem = false;
                this._pendingItems.Clear();
                this._processingItems.Clear();
                this._dispatcherProvider.Dispatcher.Invoke(this.Items.Clear);
                tcs.SetResult(null);
            });
            return tcs;
        }

        return null;
    }

    private void OnSubmit(TranscriptionItem transcriptionItem)
    {
        transcriptionItem.UpdateContentAndRating(true, false);
    }

    /// <summary>
    /// Handles a finished upload. The matching processing item gets an estimated end time and its
    /// uploaded file name and size, and a start request is posted. On HTTP 200 the item joins the
    /// pending list, and polling starts if no chain is running. Empty names and disabled
    /// transcription are ignored.
    /// </summary>
    public void PrepareTranscriptionRequest(string fileFullName, int size)
    {
        if (!this.IsTranscriptionEnabled || string.IsNullOrEmpty(fileFullName))
        {
            return;
        }

        // Lookups use the name without extension, so the call must have been registered under that
        // same bare name for a match.
        string fileNameNoExtension = Path.GetFileNameWithoutExtension(fileFullName);
        string extension = Path.GetExtension(fileFullName);

        this._logService.Info($"{fileNameNoExtension} is uploaded and start requesting transcription");

        this._queue.Enqueue(() =>
        {
            DateTime now = DateTime.Now;
            if (this._processingItems.TryGetValue(fileNameNoExtension, out TranscriptionItem? item))
            {
                // The duration is size * 8 divided by a fixed number, in whole seconds. For
                // example, a 280000-byte .m4a gives 2240000 / 28000 = 80, so End = Start + 80 s.
                if (extension.ToLowerInvariant() == ".m4a")
                {
                    // estimate duration of m4a file
                    item.End = item.Start.AddSeconds(size * 8 / 28000);
                }
                else if (extension.ToLowerInvariant() == ".opus")
                {
                    // estimate duration of opus file
                    item.End = item.Start.AddSeconds(size * 8 / 24000);
                }
                else
                {
                    // otherwise the current time is taken as the end
                    item.End = now;
                }

                // update file name and size
                if (extension.ToLowerInvariant() == ".opus")
                {
                    item.FileFullName = fileNameNoExtension + ".opus";
                }
                else
                {
                    // Every extension other than .opus, .m4a included, is recorded as .mp4.
                    item.FileFullName = fileNameNoExtension + ".mp4";
                }

                item.FileSize = size;

                // The entry is removed before the request is sent, so a failed start request is
                // only logged and the item is not tried again.
                this._processingItems.Remove(fileNameNoExtension);

                StatusResponse response = this.SendTranscriptionRequest(item, size);
                if (response.Status == (int)HttpStatusCode.OK)
                {
                    this._pendingItems.Add(item);
                    if (!this._isRequestPendingItem)
                    {
                        // Only a pending item arriving when no chain runs starts one, with the
                        // first poll one second after its WaitInterval; otherwise the running
                        // chain reaches it later.
                        this.WaitAndRetryRequest(item.WaitInterval + 1);
                    }
                }
                else
                {
                    this._logService.Error(
                        $"{fileNameNoExtension} is failed to start transcription due to: {response.StatusMsg}");
                }
            }
            else
            {
                this._logService.Warn($"{fileNameNoExtension} is not found as a valid transcription request target");
            }

            // Entries registered 30 or more minutes ago without an upload are dropped. ToList
            // snapshots the matches so the dictionary is not modified while it is enumerated. This
            // sweep runs only when an upload is handled.
            foreach (KeyValuePair<string, TranscriptionItem> expiredItemKvp in this._processingItems
                         .Where(i => (now - i.Value.Start).TotalMinutes >= 30).ToList())
            {
                this._processingItems.Remove(expiredItemKvp.Key);
                this._logService.Error(
                    $"{expiredItemKvp.Key} is removed from the transcription processing queue, as no corresponded recording file has been uploaded");
            }
        });
    }

    /// <summary>
    /// Runs one poll of the head pending item on the queue. A ready result moves the item to the
    /// top of Items, drops one old entry if limits are exceeded, and continues through
    /// ManageActions. An error drops the item, and a not-ready result retries as described below.
    /// </summary>
    private void RequestPendingItem()
    {
        if (!this.IsTranscriptionEnabled)
        {
            return;
        }

        TranscriptionItem? targetItem = this._pendingItems.FirstOrDefault();
        if (targetItem is not null)
        {
            bool hasError = false;
            if (this.GetTranscriptionResult(targetItem, ref hasError))
            {
                this._pendingItems.Remove(targetItem);
                // Items and Notify change on the dispatcher; flipping Notify raises a change on
                // every result, whatever its previous value.
                this._dispatcherProvider.Dispatcher.Invoke(() =>
                {
                    this.Items.Insert(0, targetItem);
                    this.Notify = !this.Notify;

                    TranscriptionItem? itemToDelete = this.TryGetItemToDelete();
                    if (itemToDelete is not null)
                    {
                        this.Items.Remove(itemToDelete);
                    }
                });

                this.ManageActions();
            }
            else if (hasError)
            {
                this._pendingItems.Remove(targetItem);
                this.ManageActions();
            }
            else
            {
                // A not-ready head spends a retry and, with others waiting, moves to the end of the
                // list so it does not block them; it is dropped as expired once retries run out.
                if (targetItem.RetryCount < TranscriptionItem.MaxRetryCount)
                {
                    ++targetItem.RetryCount;
                    // For example, pending [A, B] with A not ready becomes [B, A], and B is polled
                    // after A's WaitInterval.
                    if (this._pendingItems.Count > 1)
                    {
                        this._pendingItems.Remove(targetItem);
                        this._pendingItems.Add(targetItem);
                    }

                    this.WaitAndRetryRequest(targetItem.WaitInterval);
                }
                else
                {
                    this._pendingItems.Remove(targetItem);
                    this._logService.Warn($"Transcrption file {targetItem.FileFullName} has expired");
                    this.ManageActions();
                }
            }
        }
        else
        {
            // An empty list ends the chain.
            this._isRequestPendingItem = false;
        }
    }

    /// <summary>
    /// Posts the start request with an empty body; the filename and size travel only as URI
    /// parameters built by ComputeParameter.
    /// </summary>
    private StatusResponse SendTranscriptionRequest(TranscriptionItem item, int fileSize)
    {
        Dictionary<string, string> parameterForRecord =
            new()
            {
                { "filename", item.FileFullName },
                { "size", fileSize.ToString() }
            };

        return this._restCallService.PostData(
                new Dictionary<string, string>(),
                $"Failed to request start transcript for {item.FileFullName}",
                false,
                this._transcriptionUri + item.ComputeParameter(parameterForRecord));
    }

    /// <summary>
    /// Picks one item to evict when Items holds more than 50 entries or more than 500000 characters
    /// of text. Scanning from the end, it takes the oldest item that is not being edited and is not
    /// the newly inserted first item. It returns null if the limits hold or every other item is
    /// being edited; for example, 51 items with the last one not editing returns that one, leaving
    /// 50.
    /// </summary>
    private TranscriptionItem? TryGetItemToDelete()
    {
        if (this.Items.Count > MaxNumberOfRecords || this.Items.Sum(i => i.OriginalText.Length) > MaxNumberOfChars)
        {
            TranscriptionItem firstItem = this.Items[0];
            foreach (TranscriptionItem item in Enumerable.Reverse(this.Items))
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
    /// Marks a polling chain as active, then queues RequestPendingItem after waitSeconds through
    /// the task factory, or at once when waitSeconds is zero or less.
    /// </summary>
    private void WaitAndRetryRequest(double waitSeconds)
    {
        this._isRequestPendingItem = true;

        if (waitSeconds - 0 > double.Epsilon)
        {
            this._taskFactory.DelayAndContinue(TimeSpan.FromSeconds(waitSeconds), _ => this._queue.Enqueue(this.RequestPendingItem));
            return;
        }

        //If wait seconds is 0, no need to wait and start requesting now
        this._queue.Enqueue(this.RequestPendingItem);
    }
}
