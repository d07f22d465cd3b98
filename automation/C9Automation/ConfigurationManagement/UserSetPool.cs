/*
 * Finds a user set that is not in use and exposes it through a TaskCompletionSource. The
 * constructor builds the environment service and the status checker, then OnLoad blocks and
 * retries LocateUserSet until the source is completed. LocateUserSet reads UserSetCollection.json
 * from the environment service's directory, takes the list for the current environment and user
 * set type, and asks the status checker about each collection. Configuration later reads the
 * result through ValidUserSetOnTaskCompletion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;

using UserSetType = C9Automation.Configuration.UserSetType;

namespace C9Automation.ConfigurationManagement
{
    public class UserSetPool
    {
        private AutomationEnvironmentService _automationEnvironmentService;
        private readonly UserSets.UserStatusCheckService _userStatusCheckService;

        private readonly Configuration _configuration;
        public TaskCompletionSource<IUserSet> FindValidUserSetOnTaskCompletion = new TaskCompletionSource<IUserSet>();
        private const string UserSetFilename = "UserSetCollection.json";

        public UserSetPool(Configuration configuration, UserSetType userSetType, string startArgs)
        {

            // Reading .Value right away runs the factory immediately, so the Lazy wrapper defers
            // nothing; the environment service is built and parses startArgs here.
            _automationEnvironmentService = new Lazy<AutomationEnvironmentService>(() =>
                new AutomationEnvironmentService(startArgs, userSetType)).Value;

            // Created after the environment service because it receives that instance.
            _userStatusCheckService = new Lazy<UserSets.UserStatusCheckService>(() =>
                new UserSets.UserStatusCheckService(_automationEnvironmentService)).Value;

            _configuration = configuration;
            // Blocks the constructor until a user set is found. An exception from LocateUserSet
            // ends the loop and propagates to the caller.
            OnLoad();
        }

        private void OnLoad()
        {
            while (true)
            {
                LocateUserSet(FindValidUserSetOnTaskCompletion);
                if (FindValidUserSetOnTaskCompletion.Task.IsCompleted)
                {
                    break;
                }
                // LocateUserSet also sleeps 10 seconds before returning without a result, so each
                // retry cycle takes about 20 seconds.
                Thread.Sleep(TimeSpan.FromSeconds(10));
                Console.WriteLine("Begin retry for available user-set");
            }
        }

        /// <summary>
        /// Polls every 5 seconds until the task completes. After a constructor that returned
        /// normally, the first check returns at once, because OnLoad only exits once the source is
        /// completed.
        /// </summary>
        public IUserSet ValidUserSetOnTaskCompletion()
        {
            while (true)
            {
                if (FindValidUserSetOnTaskCompletion.Task.IsCompleted)
                {
                    return FindValidUserSetOnTaskCompletion.Task.Result;
                }
                if (FindValidUserSetOnTaskCompletion.Task.IsFaulted || FindValidUserSetOnTaskCompletion.Task.IsCanceled)
                {
                    throw new Exception( "issues while waiting for ValidUserSetTaskSource");
                }
                Thread.Sleep(5 * 1000);
            }
        }

        private void LocateUserSet(TaskCompletionSource<IUserSet> configTsc)
        {
            var currentAssemblyUserSetPath = _automationEnvironmentService.UserSetTargetDirectory();
            
            // Only the file is checked here; UserSetTargetDirectory has already thrown if no
            // directory was found.
            if (!File.Exists(Path.Combine(currentAssemblyUserSetPath, UserSetFilename)))
            {
                throw new Exception("Path to environment usersets yielded no fruit");
            }

            var configHelper = new ConfigurationBuilder();
            configHelper.SetBasePath(currentAssemblyUserSetPath);

            var userConfig = configHelper.AddJsonFile(UserSetFilename).Build();

            try
            {
                // Sections are keyed by lower-cased names: environment Qa1 with type Trader reads
                // the list at qa1, then trader. A missing section gives null, the loop throws, and
                // the catch logs the exception and rethrows it.
                var UserSetDataByTestEnv = userConfig.GetSection(_automationEnvironmentService.ReadOnlyEnv.ToString().ToLower())
                    .GetSection(_configuration.UserSetType.ToString().ToLower()).Get<List<UserSet>>();

                foreach (var userSet in UserSetDataByTestEnv)
                {
                    var userCollectionStatusPerUserSet = new List<bool>();
                    foreach (var userCollection in userSet.UserCollection)
                    {
                        var users = userCollection.Users;
                        var apiKey = _configuration.ApiKeys.FirstOrDefault(s =>
                            s.FirmId == userCollection.FirmId && s.AutomationEnvironmentEnum == _automationEnvironmentService.ReadOnlyEnv);
                        // A collection with no key for this firm and environment adds no status,
                        // and neither does any collection when the type is Manual, so such
                        // collections count as free.
                        if (apiKey != null && _automationEnvironmentService.ReadOnlyUserSetType != UserSetType.Manual)
                        {
                            userCollectionStatusPerUserSet.Add(_userStatusCheckService.IsUserSetInUse(apiKey, users));
                        }
                    }

                    //if we have all the users in a userset not in use, we have found a user set
                    if (userCollectionStatusPerUserSet.All(s => s == false))
                    {
                        // All over an empty list is true, so a set whose collections were all
                        // skipped is taken. With Manual, for example, the first set in the list is
                        // chosen.
                        configTsc.SetResult(userSet);
                        return;
                    }
                }

                // Only reached when every set had at least one collection reported in use.
                Thread.Sleep(TimeSpan.FromSeconds(10));

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }

            Console.WriteLine("Can not find an available user-set");
        }
    }
}
