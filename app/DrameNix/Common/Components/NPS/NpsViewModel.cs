/*
 * Backs a two-page survey view. Initialize shows page 1 with the question when the service reports
 * success. Choosing a rating posts it and moves to page 2, and submitting a comment or closing
 * sends the final status and hides the view. Waiting blocks the close and comment commands while a
 * rating is in flight. The rating post is awaited on a task-factory task, and Waiting and Page are
 * then changed through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using Prism.Commands;
using Prism.Mvvm;

namespace DrameNix.Common.Components.NPS;

public class NpsViewModel : BindableBase, INpsViewModel
{
    private readonly INpsService _npsService;
    private readonly INotificationService _notificationService;
    private readonly ITaskFactory _taskFactory;
    private readonly IDispatcherProvider _dispatcherProvider;
    private readonly ILogService _logService;
    private bool _visible;
    private int _page;
    private bool _optional;
    private int _selectedRatingNumber;
    private string _selectedRatingNumberText;
    private string _commentText;
    private bool _waiting;
    private string _question;

    public NpsViewModel(INpsService npsService, INotificationService notificationService, ITaskFactory taskFactory, IDispatcherProvider dispatcherProvider, ILogService logService)
    {
        _npsService = npsService;
        _notificationService = notificationService;
        _taskFactory = taskFactory;
        _dispatcherProvider = dispatcherProvider;
        _logService = logService;
        Waiting = false;
        CloseCommand = new DelegateCommand(() =>
        {
            if (Waiting) return;
            _logService.Kpi("NPS Survey Skipped");
            // The send is not awaited, so the view hides at once whatever the server replies.
            _npsService.SendCloseAsync();
            Visible = false;
        });
        SendRatingCommand = new DelegateCommand<int?>(score =>
        {
            // A null score (no command parameter) or a rating already in progress is ignored.
            if (score == null || Waiting) return;
            Waiting = true;
            SelectedRatingNumber = score.Value;
            _taskFactory.StartNew(async () =>
            {
                var surveyTask = _npsService.SendRatingAsync(score.Value);
                // The 500 ms delay runs alongside the post, so page 2 appears no sooner than half
                // a second after the click, even when the server answers faster.
                var taskDelay = _taskFactory.Delay(TimeSpan.FromMilliseconds(500));
                await _taskFactory.WhenAll(surveyTask, taskDelay);
                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => 
                {
                    Waiting = false;
                    Page = 2;
                }));   
            });
        }); 
        SendCommentCommand = new DelegateCommand<string>(comment =>
        {
            if (Waiting) return;
            _logService.Kpi("NPS Survey Submitted");
            // Not awaited either; the thank-you notification is published regardless of the post's
            // outcome.
            _npsService.SendCommentAsync(comment);
            Visible = false;
            _notificationService.Publish("Thank you for your feedback.", NotificationLevel.Information, delay: TimeSpan.FromSeconds(5));
        });
        // Range(0, 11) yields the eleven ratings 0 through 10.
        RatingNumbers = Enumerable.Range(0, 11);
    }

    public DelegateCommand CloseCommand { get; }

    public DelegateCommand<int?> SendRatingCommand { get; }

    public DelegateCommand<string> SendCommentCommand { get; }

    public IEnumerable<int> RatingNumbers { get; }

    public bool Waiting
    {
        get { return _waiting; }
        set { SetProperty(ref _waiting, value); }
    }

    public int Page 
    { 
        get { return _page; }
        set
        {
            // Reaching page 2 sets Optional to true; nothing in this class sets it back to false.
            if (SetProperty(ref _page, value) && _page == 2)
            {
                Optional = true;
            }
        }
    }

    public bool Optional 
    { 
        get { return _optional; }
        set { SetProperty(ref _optional, value); }  
    }

    public int SelectedRatingNumber 
    { 
        get { return _selectedRatingNumber; }
        set
        {
            if (SetProperty(ref _selectedRatingNumber, value))
            {
                // Scores 9 and 10 get the first text, 7 and 8 the second, and 0 to 6 the third.
                // For example, 8 fails the > 8 test but passes > 6. The text changes only when
                // SetProperty reports a new value.
                if (_selectedRatingNumber > 8)
                {
                    SelectedRatingNumberText = "That's fantastic! Your feedback matters. Are there any improvements you’d like to suggest?";
                }
                else if (_selectedRatingNumber > 6) 
                {
                    SelectedRatingNumberText = "We want to do better and your feedback matters. Are there any improvements you’d like to suggest?";
                }
                else
                {
                    SelectedRatingNumberText = "We value your feedback. Please tell us what was missing or disappointing in your experience.";
                }
            }
        }
    }

    public string SelectedRatingNumberText 
    { 
        get { return _selectedRatingNumberText; }
        set { SetProperty(ref _selectedRatingNumberText, value); }
    }

    public string CommentText 
    {
        get { return _commentText; } 
        set { SetProperty(ref _commentText, value); }
    }

    public bool Visible 
    { 
        get { return _visible; }
        set { SetProperty(ref _visible, value); }
    }

    public string Question 
    { 
        get { return _question; }
        set { SetProperty(ref _question, value); } 
    }

    public async Task Initialize()
    {
        var result = await _npsService.InitialiseNpsSurvey();

        // On failure nothing is set, so the view stays hidden.
        if (result.Success)
        {
            Visible = true;
            Page = 1;
            Question = result.Question;
        }
    }
}
