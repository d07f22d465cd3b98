namespace DrameNix.Common.Components.NPS
{
    public enum NpsSurveyStatus
    {
        /// <summary>
        /// Stages a survey can reach, from shown to fully answered.
        /// </summary>
        Displayed,
        Skipped,
        Partial,
        Answered,

        // Added from NpsService: a rating closed without a comment, and the names it gives
        // answered and skipped surveys.
        PartialIgnored,
        Completed = Answered,
        Ignored = Skipped
    }
}
