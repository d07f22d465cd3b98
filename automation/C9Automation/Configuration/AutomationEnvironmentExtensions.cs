using System;
using System.Linq;

namespace C9Automation.Configuration
{
    public static class AutomationEnvironmentExtensions
    {
        /// <summary>
        /// Get <see cref="Environment"/> from a given startargs url.
        /// Helper method to identify environment.
        /// </summary>
        /// <param name="startArgs">start args with -r url</param>
        /// <returns><see cref="Environment"/> based on the environment part of the url host</returns>
        public static Environment GetEnvironmentFromStartArgs(this string startArgs)
        {
            // Substring match in enum order, so an environment name that ends another name's host
            // can match first.
            foreach (Environment environmentLookup in Enum.GetValues(typeof(Environment)).Cast<Environment>())
            {
                if (startArgs.Contains($"{environmentLookup.ToString().ToLower()}.tradingplatform.example"))
                {
                    return environmentLookup;
                }
            }

            throw new Exception("Unknown environment type");
        }

        /// <summary>
        /// Get <see cref="Uri"/> from a given startargs url.
        /// Helper method, this is essentially the backend rest api url
        /// ex: DrameNix.exe -a -n -x -j -r xxx
        /// </summary>
        /// <param name="startArgs">start args with -r url</param>
        /// <returns><see cref="Uri"/>api uri</returns>
        public static Uri GetUriFromStartArgs(this string startArgs)
        {
            // Split on single spaces, so repeated spaces create empty entries that the index
            // lookup does not skip.
            var argsList = startArgs.Split(' ').ToList();

            // Check if the command is being run from Cli Run Automation's process start command, which has \" at the beginning of it.
            int index = argsList.Contains("--processStart") ? argsList.IndexOf("\"-r") : argsList.IndexOf("-r");
            // When -r is the last token, reading index + 1 throws ArgumentOutOfRangeException
            // instead of the error below.
            if (index > -1 && !string.IsNullOrEmpty(argsList[index + 1]) && Uri.TryCreate(argsList[index + 1], UriKind.Absolute, out Uri uri))
            {
                return uri;
            }

            // The whole argument string is passed as the parameter name.
            throw new ArgumentNullException(startArgs, "Require rest url to be present in startArgs");
        }
    }
}
