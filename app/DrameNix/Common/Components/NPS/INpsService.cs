/*
 * Declares survey calls. Rating and comment sends return Task<bool>, close returns a plain Task,
 * and initialisation returns a result object.
 */
using System.Threading.Tasks;

namespace DrameNix.Common.Components.NPS
{
    public interface INpsService
    {
        Task<bool> SendRatingAsync(int score);
        public Task<bool> SendCommentAsync(string comment);
        public Task SendCloseAsync();
        bool DisplayNps();
        Task<InitialiseNpsSurveyResult> InitialiseNpsSurvey();
    }
}
