/*
 * Classifies a ButtonArr as true only when Sfu equals 1 and C9RefNum starts with "hoot" or "tv",
 * ignoring case.
 */
using System;

namespace DrameNix.Common.Components.Gateway
{
    public static class ButtonArrHelper
    {
        public static bool IsNonMultiCastHootButton(this ButtonArr btnArr) => btnArr.Sfu == 1 && btnArr.C9RefNum.StartsWith("hoot", StringComparison.InvariantCultureIgnoreCase);

        public static bool IsNonMultiCastTvAudio(this ButtonArr btnArr) => btnArr.Sfu == 1 && btnArr.C9RefNum.StartsWith("tv", StringComparison.InvariantCultureIgnoreCase);
    }
}
