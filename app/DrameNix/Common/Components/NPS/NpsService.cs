/*
 * Runs a net-promoter survey over REST. It fetches a question, reports it as displayed, and then
 * posts the score, the comment or a dismissal, each as a survey POST with a status code. Every
 * successful POST that returns data replaces the cached previous response. The rating, comment and
 * close calls read the question id, score and status from that cache, so they need
 * InitialiseNpsSurvey to have succeeded first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.NPS;

public class NpsService : INpsService
{
    private readonly IRestCallService _restCallService;
    private readonly IUserInfoCacheService _userInfoCacheService;
    /// <summary>
    /// Last survey response returned by the server. It is the source of the question id, score and
    /// prior status for later posts.
    /// </summary>
    private NPSResponseDTO _npsPreviousResponse;

    public NpsService(IRestCallService restCallService, IUserInfoCacheService userInfoCacheService)
    {
        _restCallService = restCallService;
        _userInfoCacheService = userInfoCacheService;
    }

    public async Task<bool> SendRatingAsync(int score)
    {
        var response = await SendSurvey((int)_npsPreviousResponse.NpsQuestionId, NpsSurveyStatus.Partial, score);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> SendCommentAsync(string comment)
    {
        // A blank or whitespace comment is sent as PartialIgnored instead of Completed. The score
        // sent is the one the server echoed back after the rating, not a parameter.
        var response = await SendSurvey((int)_npsPreviousResponse.NpsQuestionId,
            string.IsNullOrWhiteSpace(comment) ? NpsSurveyStatus.PartialIgnored : NpsSurveyStatus.Completed, _npsPreviousResponse.NpsScore,
            comment);
        return response.IsSuccessStatusCode;
    }

    public Task SendCloseAsync()
    {
        // Closing after a rating was recorded (cached status Partial) reports PartialIgnored.
        // Closing before any rating reports Ignored.
        return SendSurvey((int)_npsPreviousResponse.NpsQuestionId, _npsPreviousResponse.Response == NpsSurveyStatus.Partial ? NpsSurveyStatus.PartialIgnored : NpsSurveyStatus.Ignored, _npsPreviousResponse.NpsScore);
    }

    public bool DisplayNps() => _userInfoCacheService.Value.LoginInfo.ShowNPSSurvey;

    public async Task<InitialiseNpsSurveyResult> InitialiseNpsSurvey()
    {
        var requestParams = new Dictionary<string, string> { { "action", "question" }, { "cmd", "nps" } };
        var response = await _restCallService.GetAsync<NPSQuestionDTO>(requestParams, "Error on Deserializing result from NPS Question Get Rest call");

        if (response.IsSuccessStatusCode)
        {
            // Only the first question is used. An empty list, a failed GET or a failed Displayed
            // post all return the parameterless result.
            var questionData = response.Data.FirstOrDefault();
            if (questionData != null)
            {
                var surveyDisplayResponse = await SendSurvey(questionData.Id, NpsSurveyStatus.Displayed);
                if (surveyDisplayResponse.IsSuccessStatusCode)
                {
                    return new InitialiseNpsSurveyResult()
                    {
                        Success = true,
                        Question = questionData.NpsQuestion
                    };
                }
            }
        }
          
        return new InitialiseNpsSurveyResult();
    }

    private async Task<StatusResponse<NPSResponseDTO>> SendSurvey(int questionId, NpsSurveyStatus surveyStatus, int? score = null, string comment = null)
    {
        var requestParams = new Dictionary<string, string>
        {
            { "action", "survey" },
            { "cmd", "nps" },
            { "npsQuestionId", questionId.ToString() },
            { "response", ((int)surveyStatus).ToString() }
        };

        // The score and feedback keys are added only when present, so a Displayed post carries
        // just the question id and status.
        if (score != null)
        {
            requestParams.Add("npsScore", score.ToString());
        }

        if (!string.IsNullOrWhiteSpace(comment))
        {
            requestParams.Add("npsFeedback", comment);
        }

        
        var response = await _restCallService.PostAsync<NPSResponseDTO>(requestParams, "Error on Deserializing result from NPS Survey Post Rest call");

        if (response.IsSuccessStatusCode)
        {
            // A successful post with no data leaves the earlier cached response in place.
            var respDat = response.Data.FirstOrDefault();
            if (respDat != null)
            {
                _npsPreviousResponse = respDat;
            }
        }
        
        return response;
    }
}
