/*
 * Wraps the dispatcher calls the app uses: checking thread access, and running work either
 * synchronously or queued.
 */
namespace DrameNix.Common.DispatcherProvider {
    using System;
    using System.Windows.Threading;

    public interface IDispatcher {
        bool CheckAccess();
        DispatcherOperation BeginInvoke(Delegate method, params object[] args);
        void Invoke(Delegate method, params object[] args);
        void Invoke(Action callback);
    }
}
