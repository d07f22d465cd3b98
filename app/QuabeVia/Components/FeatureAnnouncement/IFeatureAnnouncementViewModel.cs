/*
 * Paged announcement window contract: Pages holds the pages and CurrentPage the one shown, with
 * next, previous, done, go-to, try and learn commands. TextFormatSection flags mark text
 * formatting.
 */
namespace QuabeVia.Components.FeatureAnnouncement
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using C9CallTypes.CloudDialTone.Contracts;

    using DrameNix.Common.Components.Core;

    using Prism.Commands;

    public interface IFeatureAnnouncementViewModel : IChildWindowViewModel, INotifyPropertyChanged
    {
        ICommand CloseCommand { get; }

        ICommand GotoCommand { get; }

        /// <summary>
        /// Done, Next and Previous are Prism DelegateCommand rather than plain ICommand, so callers
        /// can call RaiseCanExecuteChanged on them.
        /// </summary>
        DelegateCommand DoneCommand { get; }

        DelegateCommand NextCommand { get; }

        DelegateCommand PreviousCommand { get; }

        ICommand TryItNowCommand { get; }

        ICommand LearnMoreCommand { get; }

        IList<FeatureAnnouncementPage> Pages { get; }

        FeatureAnnouncementPage CurrentPage { get; }

        /// <summary>
        /// Takes a TaskCompletionSource&lt;BoxOnInfo&gt; for the caller to await, plus a button
        /// label.
        /// </summary>
        void Init(TaskCompletionSource<BoxOnInfo> completeSource, string buttonLabel);

        void Logout();
    }

    /// <summary>
    /// Flags enum, so values combine bitwise; for example Bold | Italic is 3, and Nothing (0) means
    /// no formatting.
    /// </summary>
    [Flags]
    public enum TextFormatSection
    {
        Nothing = 0,
        Bold = 1 << 0,
        Italic = 1 << 1
    }
}
