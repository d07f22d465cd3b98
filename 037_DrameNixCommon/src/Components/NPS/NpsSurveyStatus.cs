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
        Answered
    }
}
