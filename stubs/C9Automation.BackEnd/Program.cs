// Stands in for the trading-voice back end that the C9Automation clients (026 BackEndApis) call: the
// management API, the portal sign-in and its OAuth2 code flow, the authorization service's token
// endpoint, the internal user service and the audit API. It answers on 127.0.0.1 from an in-memory
// store that those calls fill, and knows only the API keys and OAuth clients of its configuration
// (the same "ApiKeys" and "OAuthCredentials" sections as c9.automation.config.json).
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace C9Automation.BackEnd
{
    public static class Program
    {
        public static void Main(string[] args) => Create(args).Run();

        /// <summary>
        /// Arguments: --urls (default http://127.0.0.1:5080; port 0 picks a free one) and --ConfigFile,
        /// a c9.automation.config.json whose ApiKeys and OAuthCredentials this server accepts.
        /// </summary>
        public static WebApplication Create(params string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var configFile = builder.Configuration["ConfigFile"];
            if (!string.IsNullOrEmpty(configFile))
            {
                builder.Configuration.AddJsonFile(System.IO.Path.GetFullPath(configFile));
            }

            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5080");
            var app = builder.Build();
            new BackEndApi(app.Configuration).Map(app);
            return app;
        }
    }
}
