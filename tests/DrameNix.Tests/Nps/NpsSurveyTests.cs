/*
 * Tests NpsService against Server, a DispatchProxy implementing IRestCallService that records each
 * post's form fields and answers every call with the configured status. GetAsync answers with
 * survey question 3, and each post is echoed back as an NPSResponseDTO built from the fields that
 * were sent. The tests go through showing, rating, commenting and closing the survey, and read the
 * posted response codes in order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using DrameNix.Common.Components.NPS;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using Xunit;

namespace DrameNix.Tests.Nps
{
    public class NpsSurveyTests
    {
        // The survey server: question 3, and each survey post answered with what was sent.
        public class Server : DispatchProxy
        {
            public List<Dictionary<string, string>> Posts = new List<Dictionary<string, string>>();
            public int Status = 200;

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                var request = (Dictionary<string, string>)args[0];
                // Every method returns a Task of a response type, and its generic argument is the
                // StatusResponse subtype to create.
                var responseType = targetMethod.ReturnType.GetGenericArguments()[0];
                var response = (StatusResponse)Activator.CreateInstance(responseType);
                response.Status = Status;
                object item;
                if (targetMethod.Name == "GetAsync")
                {
                    item = new NPSQuestionDTO { Id = 3, NpsQuestion = "How likely?" };
                }
                else
                {
                    Posts.Add(request);
                    // The reply copies the question id, the optional score and the response code
                    // from the posted fields; the score is null when npsScore was not sent.
                    item = new NPSResponseDTO
                    {
                        NpsQuestionId = int.Parse(request["npsQuestionId"]),
                        NpsScore = request.TryGetValue("npsScore", out var s) ? int.Parse(s) : (int?)null,
                        Response = (NpsSurveyStatus)int.Parse(request["response"]),
                    };
                }
                // Data is an array of the item's type, created by reflection because the response
                // type is known only at run time.
                var data = Array.CreateInstance(item.GetType(), 1);
                data.SetValue(item, 0);
                responseType.GetProperty("Data").SetValue(response, data);
                // Task.FromResult is made generic over the response type, so the proxy returns the
                // exact Task type the interface method declares.
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(responseType).Invoke(null, new object[] { response });
            }
        }

        private static (NpsService, Server) Survey(int status = 200)
        {
            var rest = DispatchProxy.Create<IRestCallService, Server>();
            // The proxy object is itself the Server instance, so a cast reaches its Posts and
            // Status.
            var server = (Server)(object)rest;
            server.Status = status;
            return (new NpsService(rest, null), server);
        }

        /// <summary>
        /// Gives null when the post did not include the key.
        /// </summary>
        private static string Sent(Server server, int i, string key) => server.Posts[i].TryGetValue(key, out var v) ? v : null;

        [Fact]
        public async Task ShownSurveyIsRatedThenCommented()
        {
            var (nps, server) = Survey();
            var shown = await nps.InitialiseNpsSurvey();
            Assert.True(shown.Success);
            Assert.Equal("How likely?", shown.Question);

            Assert.True(await nps.SendRatingAsync(9));
            Assert.True(await nps.SendCommentAsync("clear audio"));

            Assert.Equal(new[] { "0", "2", "3" }, server.Posts.ConvertAll(p => p["response"]));   // displayed, partial, completed
            Assert.Equal("9", Sent(server, 2, "npsScore"));
            Assert.Equal("clear audio", Sent(server, 2, "npsFeedback"));
        }

        [Theory]
        [InlineData(true, "4")]    // closed after a rating: partly ignored, the score sent again
        [InlineData(false, "1")]   // closed before any rating: ignored
        public async Task ClosingTheSurveyReportsHowFarItGot(bool rated, string response)
        {
            var (nps, server) = Survey();
            await nps.InitialiseNpsSurvey();
            if (rated)
            {
                await nps.SendRatingAsync(6);
            }
            await nps.SendCloseAsync();

            Assert.Equal(response, server.Posts[server.Posts.Count - 1]["response"]);
            // The closing post carries a score only when a rating came before it.
            Assert.Equal(rated ? "6" : null, Sent(server, server.Posts.Count - 1, "npsScore"));
        }

        [Fact]
        public async Task NoSurveyIsShownWhenTheServerFails()
        {
            var (nps, server) = Survey(500);
            Assert.False((await nps.InitialiseNpsSurvey()).Success);
            // A failed fetch posts nothing, not even the displayed status.
            Assert.Empty(server.Posts);
        }
    }
}
