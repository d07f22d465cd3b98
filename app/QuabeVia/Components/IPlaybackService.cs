/*
 * Playback contract that can be disposed, with start, stop, skip, backward and button board
 * commands, read-only playback state, and a Stop method.
 */
using System;
using System.Windows.Input;

namespace QuabeVia.Components {
    public interface IPlaybackService : IDisposable {
        
        ICommand StartCommand { get; }
        ICommand StopCommand { get; }
        ICommand SkipCommand { get; }
        ICommand BackwardCommand { get; }

        bool Playing { get; }
        sbyte[] HistoryDrawing { get; }
        int Progress { get; }
        int Seconds { get; }
        ICommand ButtonBoardCommand { get; }

        void Stop(bool sendStop);

    }
}
