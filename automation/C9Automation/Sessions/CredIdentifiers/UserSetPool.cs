/*
 * Picks a user set that is free to use from UserSetCollection.json, under the section for the
 * current environment and the configured set type. The constructor blocks, calling LocateUserSet
 * round after round until one set passes IsAvailable and becomes the result of
 * FindValidUserSetOnTaskCompletion. Callers then read that set through
 * ValidUserSetOnTaskCompletion.
 */
using System.Threading.Tasks;
using C9Automation.Configuration;

namespace C9Automation.Sessions.CredIdentifiers
{
    using Microsoft.Extensions.Configuration;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using Console = System.Console;

    public class UserSetPool
    {
        public UserSetType UserSetType { get; set; }
        public TaskCompletionSource<UserSet> FindValidUserSetOnTaskCompletion = new TaskCompletionSource<UserSet>();

        private const string UserSetFilename = "UserSetCollection.json";
        

        public UserSetPool(UserSetType userSetType)
        {
            UserSetType = userSetType;
            OnLoad();
        }

        /// <summary>
        /// Has no retry limit; each failed round costs the 10 second wait inside LocateUserSet plus
        /// the 10 second wait here. A missing file or unreadable section escapes as an exception
        /// instead of being retried.
        /// </summary>
        private void OnLoad()
        {
            while (true)
            {
                LocateUserSet(FindValidUserSetOnTaskCompletion);
                if (FindValidUserSetOnTaskCompletion.Task.IsCompleted)
                {
                    break;
                }
                Thread.Sleep(TimeSpan.FromSeconds(10));
                Console.WriteLine("Begin retry for available user-set");
            }
        }
        

        /// <summary>
        /// The constructor only returns once the task has a result, so on a constructed pool this
        /// returns on the first pass and the 5 second polling is not reached.
        /// </summary>
        public UserSet ValidUserSetOnTaskCompletion()
        {
            while (true)
            {
                if (FindValidUserSetOnTaskCompletion.Task.IsCompleted)
                    return FindValidUserSetOnTaskCompletion.Task.Result;

                if (FindValidUserSetOnTaskCompletion.Task.IsFaulted ||
                    FindValidUserSetOnTaskCompletion.Task.IsCanceled)
                    throw new Exception("issues while waiting for ValidUserSetTaskSource");

                Thread.Sleep(5000);
            }
        }

        /// <summary>
        /// Rereads and rebinds the JSON on every call, so edits to the file are picked up on the
        /// next retry.
        /// </summary>
        private void LocateUserSet(TaskCompletionSource<UserSet> configTsc)
        {
            var path = UserSetTargetDirectory();

            if (!File.Exists(Path.Combine(path, UserSetFilename)))
                throw new Exception("Path to environment usersets yielded no fruit");

            IConfigurationBuilder configurationBuilder = new ConfigurationBuilder().SetBasePath(path);
            IConfigurationRoot config = null;
            List<UserSet> usersets = null;

            config = configurationBuilder.AddJsonFile(UserSetFilename).Build();
            // The section path is the environment name and then the set type, both lower-cased. A
            // missing section binds to null, and the foreach below then throws; that exception is
            // logged and rethrown.
            usersets = config.GetSection(ConfigurationService.EnvironmentConfig.Environment.ToString().ToLower())
                    .GetSection(UserSetType.ToString().ToLower())
                    .Get<List<UserSet>>();
            try
            {
                // Takes the first available set in file order and returns at once, so SetResult
                // runs at most once per call.
                foreach (UserSet userSet in usersets)
                {
                    if (userSet.IsAvailable())
                    {
                        configTsc.SetResult(userSet);
                        return;
                    }
                }
                Thread.Sleep(TimeSpan.FromSeconds(10));
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
            Console.WriteLine("Can not find an available user-set");
        }

        /// <summary>
        /// Prefers build/bin/Debug under the working directory when that folder exists, otherwise
        /// uses the working directory itself, and logs the choice.
        /// </summary>
        public string UserSetTargetDirectory()
        {
            string path;
            string buildPath = Path.Combine(Environment.CurrentDirectory, "build", "bin", "Debug");
            if (Directory.Exists(buildPath))
                path = buildPath;
            else
                path = Environment.CurrentDirectory;

            Console.WriteLine(path);
            return path;
        }
    }
}
