/*
 * Holds one transcription's metadata and text for data binding, tracks whether the text was
 * edited, and pushes edits and ratings to a REST endpoint. Setting OriginalText resets EditedText,
 * and EditedText recomputes HasBeenEdited, so freshly loaded text reads as unedited. Setting
 * Rating starts an upload right away, while content is sent only when UpdateContentAndRating is
 * called with updateContent. The item reads the shared transcription service's Items to keep one
 * item editing at a time, and toggles the service's notify flags after a successful upload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MineTra.Contracts;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Rating;
using Prism.Mvvm;

namespace QuabeVia.Components.Transcription
{
    public class TranscriptionItem : BindableBase
    {
        public static readonly int MaxRetryCount = 15;

        private readonly IRestCallService _restCallService;
        private readonly ITranscriptionService _transcriptionService;
        private readonly string _transcriptionUri;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private CallType _callType;
        private string _editedText;
        private DateTime _end;
        private string _fileName;

        private int _fileSize;
        private bool _hasBeenEdited;
        private bool _isEditing;
        private bool _isExpanded;
        private string _labels;
        private string _originalText;
        private string _participants;
        private Rate _rating;
        private DateTime _start;

        public TranscriptionItem(ITranscriptionService transcriptionService, IRestCallService restCallService,
            IUserInfoCacheService userInfoCacheService, string transcriptionUri)
        {
            _transcriptionService = transcriptionService;
            _restCallService = restCallService;
            _userInfoCacheService = userInfoCacheService;
            _transcriptionUri = transcriptionUri;
            // Starting from empty strings lets ManageSubscribersAndLabels split and merge them
            // without a null check.
            Labels = string.Empty;
            Participants = string.Empty;
        }

        public DateTime Start
        {
            get { return _start; }
            set { SetProperty(ref _start, value); }
        }

        public DateTime End
        {
            get { return _end; }
            set { SetProperty(ref _end, value); }
        }

        public CallType CallType
        {
            get { return _callType; }
            set { SetProperty(ref _callType, value); }
        }

        public string FileFullName { get; set; }

        public string FileName
        {
            get { return _fileName; }
            set { SetProperty(ref _fileName, value); }
        }

        public string OriginalText
        {
            get { return _originalText; }
            set
            {
                // The original is stored before EditedText is set, so the comparison in
                // EditedText's setter sees equal values and HasBeenEdited becomes false.
                SetProperty(ref _originalText, value);
                EditedText = value;
            }
        }

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                SetProperty(ref _isEditing, value);
                // Turning editing on clears the first other item in the service that is still
                // editing; that nested set passes false, so it does not search again.
                if (value)
                {
                    var previous = _transcriptionService.Items.FirstOrDefault(i => i.IsEditing && i != this);
                    if (previous != null)
                        previous.IsEditing = false;
                }
            }
        }

        public int FileSize
        {
            get { return _fileSize; }
            set
            {
                _fileSize = value;
                // Scales the size down to a wait time from 0.5 to 9. Example: 300000 gives
                // 300000*8/24000 = 100, ceiling 100, /10 = 10, /10 = 1.0; 30000 gives 0.1 and is
                // raised to 0.5; 3000000 gives 10 and is capped at 9.
                double ceiling = (Math.Ceiling((_fileSize*8)/24000.0))/10;
                WaitInterval = Math.Max(0.5, ceiling/10);
                WaitInterval = Math.Min(9, WaitInterval);
            }
        }

        public double WaitInterval { get; set; }

        public string EditedText
        {
            get { return _editedText; }
            set
            {
                SetProperty(ref _editedText, value);
                // Compares against the current OriginalText, so editing the text back to the
                // original clears HasBeenEdited.
                HasBeenEdited = EditedText != OriginalText;
            }
        }

        public bool HasBeenEdited
        {
            get { return _hasBeenEdited; }
            set { SetProperty(ref _hasBeenEdited, value); }
        }

        public string Labels
        {
            get { return _labels; }
            set { SetProperty(ref _labels, value); }
        }

        public string Participants
        {
            get { return _participants; }
            set { SetProperty(ref _participants, value); }
        }

        public int RetryCount { get; set; }

        public Rate Rating
        {
            get { return _rating; }
            set
            {
                SetProperty(ref _rating, value);
                UpdateContentAndRating(false, true);
            }
        }

        /// <summary>
        /// Builds a query string from the pairs in dictionary order: {a:1, b:2} gives
        /// "?a=1&amp;b=2", and an empty dictionary gives an empty string. Keys and values are
        /// inserted as given.
        /// </summary>
        public string ComputeParameter(Dictionary<string, string> parameters)
        {
            Boolean bFirst = true;
            var sb = new StringBuilder();
            foreach (var kvp in parameters)
            {
                if (bFirst)
                {
                    sb.AppendFormat("?");
                    bFirst = false;
                }
                else
                    sb.AppendFormat("&");
                sb.AppendFormat("{0}={1}", kvp.Key, kvp.Value);
            }
            return sb.ToString();
        }

        public void ManageSubscribersAndLabels(string label, IList<string> participants)
        {
            // Merges the new participants with the stored comma list, drops blanks and duplicates,
            // and sorts the result. Example: stored "b,a" plus ["c","a"] gives "a,b,c".
            Participants = string.Join(",",
                participants.Union(Participants.Split(','))
                    .Distinct()
                    .Where(x => !string.IsNullOrEmpty(x))
                    .OrderBy(c => c));
            // Labels follow the same merge with a single new label; an empty or null label is
            // removed by the filter.
            Labels = string.Join(",",
                new List<string> {label}.Union(Labels.Split(',')).Distinct().Where(x => !string.IsNullOrEmpty(x)).OrderBy(c => c));
        }

        public async Task UpdateContentAndRating(bool updateContent, bool updateRating)
        {
            // The filename is always sent; content and rating are added only when requested.
            var parameters = new Dictionary<string, string> {{"filename", FileFullName}};
            if (updateContent)
                parameters["content"] = EditedText;
            // A rating update with Rate.NA returns before the request even when updateContent is
            // also true, so nothing is sent.
            if (updateRating && Rating == Rate.NA)
                return;
            if (updateRating)
                parameters["rating"] = ((int) Rating).ToString();
            var result = await
                _restCallService.PutDataAsync(parameters, "Failed to request start transcript for " + FileFullName,
                    false, _transcriptionUri);
            // Only a 200 status changes local state; any other status leaves the edit and the
            // editing flag as they were.
            if (result.Status == 200)
            {
                if (updateContent)
                {
                    // Copying EditedText into OriginalText also resets HasBeenEdited through the
                    // setters. The notify flags are flipped rather than set, so each success
                    // changes their value.
                    OriginalText = EditedText;
                    _transcriptionService.ContentNotify = !_transcriptionService.ContentNotify;
                    IsEditing = false;
                }
                else if (updateRating)
                    _transcriptionService.RatingNotify = !_transcriptionService.RatingNotify;
            }
        }
    }
}
