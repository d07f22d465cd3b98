/*
 * Disposable playback control: bindable start, stop, skip, backward and button-board commands, the
 * playing state, progress, seconds and a signed-byte history drawing.
 */
using System;
using System.Windows.Input;

namespace DrameNix.Common.Components.Audio
{
    public interface IPlaybackService : IDisposable
    {
        ICommand StartCommand { get; }
        ICommand StopCommand { get; }
        ICommand SkipCommand { get; }
        ICommand BackwardCommand { get; }

        bool Playing { get; }

        sbyte[] HistoryDrawing { get; }
        int Progress { get; }
        int Seconds { get; }

        ICommand ButtonBoardCommand { get; }

        bool AudioPlayOrStop();
        void Stop(bool sendStop);
    }
}
