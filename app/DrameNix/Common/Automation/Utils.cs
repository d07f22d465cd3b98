/*
 * Provides polling and retry helpers for automation code, plus combinators for predicates. The
 * timeout and attempt pollers re-run a condition with a sleep between tries, which blocks the
 * calling thread. The True variants invert the condition and hand off to the False variants.
 * SucceedsBeforeAttempts builds on IsTrueBeforeAttempts by counting a thrown exception as a
 * failure. The Attempt overloads instead rethrow the last exception once the tries run out.
 */
using System;
using System.Threading;

namespace DrameNix.Common.Automation
{
    public static class Utils
    {
        public static bool IsFalseBeforeTimeOut(Func<bool> condition, int timeOutMilliseconds, int intervalMilliseconds = 100)
        {
            var timeOut = DateTime.Now.Add(TimeSpan.FromMilliseconds(timeOutMilliseconds));
            // The condition is checked once before the loop, so a condition that is already false
            // returns true with no sleep. The deadline is only tested before each sleep, so the
            // last check can land up to one interval past the timeout.
            var result = condition();

            while (result && DateTime.Now < timeOut)
            {
                Thread.Sleep(intervalMilliseconds);
                result = condition();
            }

            return !result;
        }

        public static bool IsTrueBeforeTimeOut(Func<bool> condition, int timeOutMilliseconds, int intervalMilliseconds = 100)
        {
            return IsFalseBeforeTimeOut(() => !condition(), timeOutMilliseconds, intervalMilliseconds);
        }

        public static bool IsFalseBeforeAttempts(Func<bool> condition, int maxAttempts, int intervalMilliseconds = 100)
        {
            // The first call counts as one attempt. For example, maxAttempts 3 gives one check
            // plus at most two more after sleeps. A maxAttempts of 0 or 1 checks exactly once.
            var attempts = maxAttempts - 1;
            var result = condition();

            while (result && attempts > 0)
            {
                Thread.Sleep(intervalMilliseconds);
                result = condition();
                attempts--;
            }

            return !result;
        }

        public static bool IsTrueBeforeAttempts(Func<bool> condition, int maxAttempts, int intervalMilliseconds = 100)
        {
            return IsFalseBeforeAttempts(() => !condition(), maxAttempts, intervalMilliseconds);
        }

        /// <summary>
        /// Any exception from the action counts as a failed try and is swallowed. Returns false if
        /// every try throws.
        /// </summary>
        public static bool SucceedsBeforeAttempts(Action action, int maxAttempts, int intervalMilliseconds = 100)
        {
            return IsTrueBeforeAttempts(() =>
            {
                try
                {
                    action();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }, maxAttempts, intervalMilliseconds);
        }

        public static T Attempt<T>(Func<T> action, int maxAttempts, int intervalMilliseconds = 100)
        {
            // With maxAttempts 3, the first two failures sleep and retry, and the third rethrows
            // the caught exception. A maxAttempts of zero or less skips the loop and reaches the
            // final throw.
            var remainingAttempts = maxAttempts;

            while (remainingAttempts > 0)
            {
                try
                {
                    return action();
                }
                catch (Exception)
                {
                    remainingAttempts--;

                    if (remainingAttempts == 0)
                    {
                        // A bare throw keeps the original exception and its stack trace.
                        throw;
                    }

                    Thread.Sleep(intervalMilliseconds);
                }
            }

            // Should never happen as the while loop should either throw from the try/catch block or return from the
            // try/catch block.
            throw new Exception("This should never happen!!");
        }

        public static void Attempt(Action action, int maxAttempts, int intervalMilliseconds = 100)
        {
            // Unlike the generic overload, a maxAttempts of zero or less returns without ever
            // calling the action.
            var remainingAttempts = maxAttempts;
            var hasSucceeded = false;

            while (remainingAttempts > 0 && !hasSucceeded)
            {
                try
                {
                    action();
                    hasSucceeded = true;
                }
                catch (Exception)
                {
                    remainingAttempts--;

                    if (remainingAttempts == 0)
                    {
                        throw;
                    }

                    Thread.Sleep(intervalMilliseconds);
                }
            }
        }

        /// <summary>
        /// Extension combinators for building predicates. Or and And short-circuit, so the second
        /// predicate runs only when the first does not decide the result.
        /// </summary>
        public static Func<T, bool> Not<T>(this Func<T, bool> predicate)
        {
            return t => !predicate(t);
        }

        public static Func<T, bool> Or<T>(this Func<T, bool> predicate, Func<T, bool> orPredicate)
        {
            return t => predicate(t) || orPredicate(t);
        }

        public static Func<T, bool> And<T>(this Func<T, bool> predicate, Func<T, bool> andPredicate)
        {
            return t => predicate(t) && andPredicate(t);
        }
    }
}
