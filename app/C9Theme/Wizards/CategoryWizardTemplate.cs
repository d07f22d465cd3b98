/*
 * View model for an animated wizard page. A background loop slides a set of items up to zero,
 * swaps the old group for the new one, then starts over. LoadedCommand starts the loop with a new
 * cancellation source and UnloadedCommand cancels it, so the view must invoke them in that order.
 * Each state change goes through a setter that raises PropertyChanged, which is how the view
 * follows the animation.
 */
using Prism.Commands;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace C9Theme.Wizards;

[ExcludeFromCodeCoverage]
public class CategoryWizardTemplate : WizardTemplateBase
{
    private Thickness _flyingMargin;
    private double _top;
    private double _allItemsOpacity;
    private Visibility _oldGroupVisibility;
    private Visibility _newGroupVisibility;
    private Visibility _flyingItemsVisibility;
    /// <summary>
    /// Created only in LoadedCommand; UnloadedCommand relies on it existing.
    /// </summary>
    private CancellationTokenSource _tokenSource;

    public CategoryWizardTemplate()
    {
        // Puts the bound properties in their start state before the view first reads them.
        Reset();
        LoadedCommand = new DelegateCommand(() =>
        {
            _tokenSource = new CancellationTokenSource();
            // Runs as a task with blocking sleeps; the returned task is discarded.
            _ = Task.Factory.StartNew(() =>
            {
                while (!_tokenSource.IsCancellationRequested)
                {
                    Reset();
                    Thread.Sleep(1000);
                    AllItemsOpacity = 0.3;
                    // Top drops by 2 about every 18 ms: from 133 that is 67 steps ending at -1,
                    // roughly 1.2 seconds. Cancellation is checked after each step but not during
                    // the 1000 ms and 1600 ms pauses, so the loop can run that much longer after
                    // Unloaded.
                    while (Top > 0)
                    {
                        Top -= 2;
                        Thread.Sleep(18);
                        if (_tokenSource.IsCancellationRequested)
                        {
                            return;
                        }
                    }

                    // End state: flying items hidden, full opacity, and the new group shown in
                    // place of the old. It holds for 1.6 seconds before Reset restarts the cycle.
                    FlyingItemsVisibility = Visibility.Collapsed;
                    AllItemsOpacity = 1;
                    NewGroupVisibility = Visibility.Visible;
                    OldGroupVisibility = Visibility.Collapsed;
                    Thread.Sleep(1600);
                }
            });
        });
        UnloadedCommand = new DelegateCommand(() =>
        {
            _tokenSource.Cancel();
        });
    }

    private void Reset()
    {
        AllItemsOpacity = 1;
        Top = 133;
        FlyingItemsVisibility = Visibility.Visible;
        OldGroupVisibility = Visibility.Visible;
        NewGroupVisibility = Visibility.Collapsed;
    }

    public Visibility FlyingItemsVisibility
    {
        get => _flyingItemsVisibility;
        set
        {
            _flyingItemsVisibility = value;
            RaisePropertyChanged(nameof(FlyingItemsVisibility));
        }
    }

    public Visibility NewGroupVisibility
    {
        get => _newGroupVisibility;
        set
        {
            _newGroupVisibility = value;
            RaisePropertyChanged(nameof(NewGroupVisibility));
        }
    }

    public Visibility OldGroupVisibility
    {
        get => _oldGroupVisibility;
        set
        {
            _oldGroupVisibility = value;
            RaisePropertyChanged(nameof(OldGroupVisibility));
        }
    }

    public override string Title => "Dalmemex - Support for Categories";

    public double AllItemsOpacity
    {
        get => _allItemsOpacity;
        set
        {
            _allItemsOpacity = value;
            RaisePropertyChanged(nameof(AllItemsOpacity));
        }
    }

    public double Top
    {
        get => _top;
        set
        {
            _top = value;
            RaisePropertyChanged(nameof(Top));
        }
    }

    public ICommand LoadedCommand { get; }
    public ICommand UnloadedCommand { get; }
}
