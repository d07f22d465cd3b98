/*
 * Polling helpers that re-evaluate a condition at a fixed interval until it reaches the wanted
 * value or a deadline passes.
 */
using System;
using System.Threading;

namespace C9UIAutomation
{
    public static class Utils
    {
        public static bool WaitUntil(Func<bool> condition, int timeOutMilliseconds, int intervalMilliseconds = 100)
        {
            var        timeout = DateTime.Now.Add(TimeSpan.FromMilliseconds(timeOutMilliseconds));
            // The condition is checked once before any sleep, so a zero timeout still returns its
            // current value, and the last check can land up to one interval past the deadline.
            // With 1000 ms and the default 100 ms interval, that is the first check plus about ten
            // more.
            var        result  = condition.Invoke();
            while (!result && DateTime.Now < timeout)
            {
                Thread.Sleep(intervalMilliseconds);
                result = condition.Invoke();
            }

            return result;
        }

        public static bool WaitWhile(Func<bool> condition, int timeOutMilliseconds, int intervalMilliseconds = 100)
        {
            var        timeout = DateTime.Now.Add(TimeSpan.FromMilliseconds(timeOutMilliseconds));
            var        result  = condition.Invoke();
            while (result && DateTime.Now < timeout)
            {
                Thread.Sleep(intervalMilliseconds);
                result = condition.Invoke();
            }

            // Returns true when the condition turned false in time, the inverse of the last value
            // read.
            return !result;
        }

        public static bool IsTrueBeforeTimeOut(Func<bool> condition, int timeOutMilliseconds = Constants.TimeOuts.ImplicitWaitMilliseconds, int intervalMilliseconds = 100) => WaitUntil(condition, timeOutMilliseconds, intervalMilliseconds);

        public static bool IsFalseBeforeTimeOut(Func<bool> condition, int timeOutMilliseconds = Constants.TimeOuts.ImplicitWaitMilliseconds, int intervalMilliseconds = 100) => WaitWhile(condition, timeOutMilliseconds, intervalMilliseconds);
    }
}
