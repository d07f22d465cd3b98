/*
 * Tracks the presence status of a set of intercom users by polling a user service on a background
 * loop and raising StatusChanged for each user whose status moved. Subscribe adds users and starts
 * or wakes the loop. Unsubscribe removes them, and once none remain, Stop cancels the loop and
 * clears the list. The list is shared with the loop and only touched under _syncLock, while events
 * are raised outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9Logging.Contracts;
using C9SymphonyIntegration.EventsArgs;

namespace C9SymphonyIntegration;

public class IntercomStatusTracker
{
	private readonly ILogService _logService;

	private readonly IList<IDynamicIntercomUser> _users;

	private readonly object _syncLock = new object();

	private readonly IDynamicIntercomUserService _dynamicIntercomUserService;

	private readonly TimeSpan _waitSpan = TimeSpan.FromSeconds(60.0);

	private readonly AutoResetEvent _autoReset;

	private CancellationTokenSource _cancellationTokenSource;

	public event EventHandler<StatusChangedEventArgs> StatusChanged;

	public IntercomStatusTracker(ILogService logService, IDynamicIntercomUserService dynamicIntercomUserService)
	{
		_logService = logService;
		_dynamicIntercomUserService = dynamicIntercomUserService;
		_autoReset = new AutoResetEvent(initialState: false);
		_users = new List<IDynamicIntercomUser>();
	}

	public string SocketId(string userName)
	{
		lock (_syncLock)
		{
			return _users.FirstOrDefault((IDynamicIntercomUser u) => u.UserName == userName)?.SocketId;
		}
	}

	/// <summary>
	/// Copies status, time and socket id onto the cached instance instead of replacing it, so the
	/// object the loop snapshots stays the same. Unknown users are appended, and no event is
	/// raised.
	/// </summary>
	public void UpdateUser(IDynamicIntercomUser user)
	{
		lock (_syncLock)
		{
			IDynamicIntercomUser dynamicIntercomUser = _users.FirstOrDefault((IDynamicIntercomUser u) => u.UserName == user.UserName);
			if (dynamicIntercomUser != null)
			{
				dynamicIntercomUser.Status = user.Status;
				dynamicIntercomUser.StatusUpdatedTime = user.StatusUpdatedTime;
				dynamicIntercomUser.SocketId = user.SocketId;
			}
			else
			{
				_users.Add(user);
			}
		}
	}

	private void StartMonitoring()
	{
		_cancellationTokenSource?.Cancel();
		_cancellationTokenSource?.Dispose();
		_cancellationTokenSource = new CancellationTokenSource();
		// The loop checks this local copy, so it still sees its own source after Stop nulls the
		// field.
		CancellationTokenSource cancellationTokenSource = _cancellationTokenSource;
		while (!cancellationTokenSource.IsCancellationRequested)
		{
			IDictionary<IDynamicIntercomUser, DynamicIntercomUserStatus> previousStatuses;
			lock (_syncLock)
			{
				// The users are the keys, so a change is only seen if it is written onto these
				// same instances.
				previousStatuses = _users.ToDictionary((IDynamicIntercomUser u) => u, (IDynamicIntercomUser u) => u.Status);
			}
			try
			{
				// Cancelling the token ends the wait and exits the loop; any other failure is
				// logged and the next round still runs.
				_dynamicIntercomUserService.AssignUserStatuses(previousStatuses.Keys.ToList()).Wait(cancellationTokenSource.Token);
			}
			catch (OperationCanceledException) when (cancellationTokenSource.IsCancellationRequested)
			{
				break;
			}
			catch (Exception ex)
			{
				_logService.Info("Intercom status query failed: " + ex.Message, Loggers.Intercom);
			}
			if (cancellationTokenSource.IsCancellationRequested)
			{
				break;
			}
			// Example: B was Unknown in the snapshot and now has a status, so one event carries B
			// and its previous value Unknown.
			foreach (KeyValuePair<IDynamicIntercomUser, DynamicIntercomUserStatus> item in previousStatuses.Where((KeyValuePair<IDynamicIntercomUser, DynamicIntercomUserStatus> u) => u.Value != u.Key.Status).ToList())
			{
				if (cancellationTokenSource.IsCancellationRequested)
				{
					break;
				}
				this.StatusChanged?.Invoke(this, new StatusChangedEventArgs(item.Key, item.Value));
				_logService.Info($"Intercom user status for {item.Key.UserName} changed, {item.Value} -> {item.Key.Status}", Loggers.Intercom);
			}
			// Subscribe's Set wakes this early, so new users are queried without waiting the full
			// 60 seconds.
			_autoReset.WaitOne(_waitSpan);
		}
	}

	public void Subscribe(IEnumerable<IDynamicIntercomUser> usersToAdd)
	{
		// userAdded is set when any user was newly added; monitoringRunning records whether the list
		// was non-empty beforehand, meaning a monitoring loop is already running.
		bool userAdded = false;
		bool monitoringRunning;
		lock (_syncLock)
		{
			monitoringRunning = _users.Count > 0;
		}
		foreach (IDynamicIntercomUser userToAdd in usersToAdd)
		{
			IDynamicIntercomUser cachedUser;
			lock (_syncLock)
			{
				cachedUser = _users.FirstOrDefault((IDynamicIntercomUser u) => u.UserName == userToAdd.UserName);
				if (cachedUser == null)
				{
					_logService.Info("Adding " + userToAdd.UserName + " to intercom status query list", Loggers.Intercom);
					_users.Add(userToAdd);
					userAdded = true;
				}
			}
			if (cachedUser == null)
			{
				continue;
			}
			// An already tracked user is not replaced; its cached status is replayed as the
			// event's status, unless none has arrived yet.
			if (cachedUser.Status != DynamicIntercomUserStatus.Unknown)
			{
				_logService.Info($"Sending cached intercom status for user {cachedUser.UserName} {cachedUser.Status}", Loggers.Intercom);
				StatusChangedEventArgs e = new StatusChangedEventArgs(cachedUser, cachedUser.Status);
				this.StatusChanged?.Invoke(this, e);
			}
			else
			{
				_logService.Info("Requesting cached status for " + userToAdd.UserName + " but it has not been updated yet, ignoring", Loggers.Intercom);
			}
		}
		if (!userAdded)
		{
			return;
		}
		// Example: subscribing A and B to an empty tracker starts the loop; a later call with B
		// and C replays B, adds C and wakes the loop.
		if (!monitoringRunning)
		{
			Task.Factory.StartNew(StartMonitoring, TaskCreationOptions.LongRunning);
		}
		else
		{
			_autoReset.Set();
		}
	}

	public void Unsubscribe(IEnumerable<IDynamicIntercomUser> users)
	{
		lock (_syncLock)
		{
			foreach (IDynamicIntercomUser user in users)
			{
				IDynamicIntercomUser dynamicIntercomUser = _users.FirstOrDefault((IDynamicIntercomUser u) => u.UserName == user.UserName);
				if (dynamicIntercomUser != null)
				{
					_users.Remove(dynamicIntercomUser);
				}
			}
			if (!_users.Any())
			{
				Stop();
			}
		}
	}

	public void Stop()
	{
		_cancellationTokenSource?.Cancel();
		_cancellationTokenSource?.Dispose();
		_cancellationTokenSource = null;
		lock (_syncLock)
		{
			_users.Clear();
		}
	}
}
