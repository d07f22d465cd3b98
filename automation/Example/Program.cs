using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using C9Automation.BackEndApis.ManagementApi;
using C9Automation.BackEndApis.ManagementApi.Domain.Connection;
using C9Automation.BackEndApis.ManagementApi.Domain.User;
using C9Automation.Configuration;

// Starts the back end's replacement at the configured BaseUrl, then creates a user and a connection
// through the library's management client, reads them back and deletes them.
Directory.SetCurrentDirectory(AppContext.BaseDirectory);
var config = ConfigurationService.EnvironmentConfig;
var backEnd = C9Automation.BackEnd.Program.Create("--urls", config.BaseUrl, "--ConfigFile", "c9.automation.config.json");
backEnd.StartAsync().Wait();

var management = new ManagementApiClient(config, ConfigurationService.GetApiKeyPair("managementapi", 7));
var user = management.NewUserV11(new ManagementCreateUserDto { UserName = "ann.lee", PersonalSettings = new PersonalSettingsDto { FirstName = "Ann", LastName = "Lee", FirmId = 7 } });
var connection = management.AddConnection(new AddConnectionRequest
{
    ConnectionType = ConnectionType.RingDown,
    NearEnd = new NearEndDto { FirmId = 7, UserIds = new List<int> { user.UserId.Value } },
    FarEnd = new FarEndDto { FirmId = 7, ButtonLabel = "Sales" }
});
Console.WriteLine($"created user {user.UserId} and connection {connection.VcId} at {config.BaseUrl}");

var readUser = management.SearchUsersV11(new UserRecordsRequest { UserIds = new List<int> { user.UserId.Value } }).Users.Single();
var readConnection = management.GetConnections("ringdown").Connections.Single(c => c.ConnectionId == connection.VcId);
Console.WriteLine($"read back {readUser.Username} ({readUser.PersonalSettings.FirstName} {readUser.PersonalSettings.LastName}), connection {readConnection.ConnectionNumber} ({readConnection.ConnectionType})");

management.DeleteConnection(connection.VcId.Value);
management.DeleteJustUser(user.UserId.Value);
Console.WriteLine($"deleted: {management.GetConnections("ringdown").Connections.Count} connections, {management.SearchUsersV11(new UserRecordsRequest()).Users.Count} users left");
backEnd.StopAsync().Wait();
