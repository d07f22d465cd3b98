// Stands in for the back end's endpoints that the C9Automation clients call (ManagementApiClient,
// PortalAuthenticator and the portal's CDT calls, OAuthAuthenticator, InternalUserServiceClient,
// AuditApiClient, PortalApiClient's pages and buttons); paths, verbs and JSON names are those of the
// clients' requests and models, and the protobuf ones are kept as the bytes the client sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace C9Automation.BackEnd
{
    public class BackEndApi
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _apiKeys;
        private readonly Dictionary<string, string> _oauthClients;
        private readonly Dictionary<string, string> _keyFirms;
        private readonly Dictionary<int, JsonObject> _users = new();
        private readonly Dictionary<int, JsonObject> _deletedUsers = new();
        private readonly Dictionary<string, string> _passwords = new();
        private readonly Dictionary<int, JsonObject> _layouts = new();
        private readonly Dictionary<int, JsonObject> _connections = new();
        private readonly Dictionary<long, JsonObject> _groups = new();
        private readonly Dictionary<int, JsonObject> _cdtExtensions = new();
        private readonly Dictionary<int, byte[]> _userPages = new();
        private readonly Dictionary<int, (int UserId, byte[] Button)> _buttons = new();
        private readonly HashSet<string> _serviceTokens = new();
        private readonly Dictionary<string, int> _sessions = new();
        private readonly Dictionary<string, (string Session, string Challenge, bool Confirmed)> _codes = new();
        private readonly Dictionary<string, int> _portalTokens = new();
        private int _nextId = 1000;

        public BackEndApi(IConfiguration configuration)
        {
            _apiKeys = configuration.GetSection("ApiKeys").GetChildren().ToDictionary(s => s["ApiKey"], s => s["Secret"]);
            _keyFirms = configuration.GetSection("ApiKeys").GetChildren().ToDictionary(s => s["ApiKey"], s => s["FirmId"]);
            _oauthClients = configuration.GetSection("OAuthCredentials").GetChildren().ToDictionary(s => s["Id"], s => s["Secret"]);
        }

        public void Map(WebApplication app)
        {
            app.Use(Authenticate);
            var v = new[] { "", "/v1.1", "/v1.2" };

            // Authorization service (OAuthAuthenticator): client credentials of the configured clients only.
            app.MapPost("/oauth2/token", (HttpContext c) =>
            {
                var f = c.Request.Form;
                if (f["grant_type"] != "client_credentials" || !_oauthClients.TryGetValue(f["client_id"].ToString(), out var secret) || secret != f["client_secret"])
                    return Results.Unauthorized();
                return Results.Json(new JsonObject { ["access_token"] = Issue(_serviceTokens), ["token_type"] = "Bearer", ["expires_in"] = 3600, ["scope"] = f["scope"].ToString() });
            });

            // Portal sign-in (PortalAuthenticator): login, authorize with a PKCE challenge, confirm the code, token.
            app.MapPost("/c9portalws/v3/login", (HttpContext c) =>
            {
                var f = c.Request.Form;
                var user = Find(u => (string)u["username"] == f["username"]);
                if (user == null || !_passwords.TryGetValue(f["username"].ToString(), out var password) || password != f["password"])
                    return Results.Json(new JsonObject { ["status"] = 1, ["statusMsg"] = "Invalid username or password" }, statusCode: 401);
                var token = Guid.NewGuid().ToString("N");
                lock (_lock) _sessions[token] = (int)user["userId"];
                var info = new JsonObject { ["token"] = token, ["userId"] = user["userId"].ToString(), ["firmId"] = user["personalSettings"]?["firmId"]?.ToString() };
                return Results.Json(new JsonObject { ["status"] = 0, ["statusMsg"] = "OK", ["data"] = new JsonArray(new JsonObject { ["status"] = 0, ["data"] = info }) });
            });
            app.MapGet("/c9portalws/v3/oauth2/authorize", (HttpContext c) =>
            {
                var session = Session(c);
                if (session == null || c.Request.Query["code_challenge_method"] != "S256") return Results.Unauthorized();
                var code = Guid.NewGuid().ToString("N");
                lock (_lock) _codes[code] = (session, c.Request.Query["code_challenge"], false);
                return Results.Redirect(c.Request.Query["redirect_uri"] + "?code=" + code);
            });
            app.MapGet("/c9portalws/v3/oauth2", (HttpContext c) =>
            {
                var code = c.Request.Query["code"].ToString();
                lock (_lock)
                {
                    if (!_codes.TryGetValue(code, out var entry) || entry.Session != Session(c)) return Results.Unauthorized();
                    _codes[code] = (entry.Session, entry.Challenge, true);
                }
                return Results.NoContent();
            });
            app.MapPost("/c9portalws/v3/oauth2/token", (HttpContext c) =>
            {
                var f = c.Request.Form;
                var challenge = Base64Url(SHA256.HashData(Encoding.UTF8.GetBytes(f["code_verifier"].ToString())));
                lock (_lock)
                {
                    if (!_codes.Remove(f["code"].ToString(), out var entry) || !entry.Confirmed || entry.Session != Session(c) || entry.Challenge != challenge)
                        return Results.Unauthorized();
                    var token = Guid.NewGuid().ToString("N");
                    _portalTokens[token] = _sessions[entry.Session];
                    return Results.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["scope"] = "USER_PORTAL", ["expires_in"] = 3600 });
                }
            });

            // Internal user service: a test user with a password, who can then sign in to the portal.
            app.MapPost("/internal/userService/v1/users", async (HttpContext c) =>
            {
                var dto = await Body(c);
                var user = NewUser((string)dto["userName"], new JsonObject
                {
                    ["firstName"] = dto["firstName"]?.DeepClone(), ["lastName"] = dto["lastName"]?.DeepClone(), ["firmId"] = dto["firmId"]?.DeepClone(),
                    ["contact"] = new JsonObject { ["email"] = dto["email"]?.DeepClone(), ["work"] = dto["work"]?.DeepClone(), ["mobile"] = dto["mobile"]?.DeepClone() }
                }, new JsonObject());
                lock (_lock) _passwords[(string)dto["userName"]] = c.Request.Query["password"];
                return Results.Json(new JsonObject { ["userId"] = user["userId"].DeepClone(), ["userName"] = dto["userName"]?.DeepClone() });
            });

            // Management API: users.
            foreach (var p in v.Take(2))
                app.MapPost(p + "/external/apis/users/newUser", async (HttpContext c) =>
                {
                    var dto = await Body(c);
                    return Results.Json(NewUser((string)dto["userName"], dto["personalSettings"]?.DeepClone() as JsonObject, dto["applicationSettings"]?.DeepClone() as JsonObject));
                });
            foreach (var p in v)
                app.MapPost(p + "/external/apis/users", async (HttpContext c) =>
                {
                    var q = await Body(c);
                    var found = All(_users).Where(u => Matches(q["userIds"], u["userId"]) && Matches(q["userNames"], u["username"]) && Matches(q["emails"], u["personalSettings"]?["contact"]?["email"])
                        && (q["groupId"] == null || Contains(u["personalSettings"]?["groupIds"], q["groupId"])));
                    return Results.Json(new JsonObject { ["version"] = "1", ["users"] = new JsonArray(found.ToArray()) });
                });
            app.MapMethods("/v1.1/external/apis/users/{id:int}", new[] { "PATCH" }, async (HttpContext c, int id) =>
            {
                var dto = await Body(c);
                lock (_lock)
                {
                    if (!_users.TryGetValue(id, out var user)) return Results.NotFound();
                    if (dto["pages"] != null)
                    {
                        // The same path takes a Layout (UpdateTraderLayout) or a user update (UpdateUser).
                        dto["userName"] = user["username"]?.DeepClone();
                        dto["lastUpdate"] = DateTime.UtcNow;
                        _layouts[id] = dto;
                        return Results.Json(dto);
                    }
                    foreach (var part in new[] { "personalSettings", "applicationSettings" })
                        foreach (var field in (dto[part] as JsonObject ?? new JsonObject()).ToList())
                            ((JsonObject)user[part])[field.Key] = field.Value?.DeepClone();
                    user["lastUpdated"] = DateTime.UtcNow;
                    return Results.Json(user);
                }
            });
            app.MapPost("/v1.1/external/apis/users/{id:int}", (int id) =>
            {
                lock (_lock)
                {
                    if (!_users.TryGetValue(id, out var user)) return Results.NotFound();
                    return Results.Json(_layouts.GetValueOrDefault(id) ?? new JsonObject { ["version"] = "1.1", ["userName"] = user["username"]?.DeepClone(), ["pages"] = new JsonArray() });
                }
            });
            app.MapPost("/v1.1/external/apis/users/{id:int}/buttons", (int id) =>
            {
                var buttons = Layout(id).SelectMany(page => page["buttons"]?.AsArray() ?? new JsonArray())
                    .Select(b => (JsonNode)new JsonObject { ["buttonId"] = b["buttonId"]?.DeepClone(), ["buttonLabel"] = b["buttonLabel"]?.DeepClone() });
                return Results.Json(new JsonObject { ["version"] = "1.1", ["buttons"] = new JsonArray(buttons.ToArray()) });
            });
            // Management API: the firm of the calling key (SearchFirms).
            app.MapGet("/external/apis/firms", (HttpContext c) =>
                Results.Json(new JsonObject { ["version"] = "1", ["firmId"] = long.Parse(_keyFirms[c.Request.Headers.Authorization.ToString().Substring(11).Split(':')[0]]) }));
            app.MapPost("/external/apis/users/logout", async (HttpContext c) =>
            {
                var ids = ((await Body(c))["userIds"] as JsonArray ?? new JsonArray()).Select(x => (int)x).ToHashSet();
                lock (_lock)
                {
                    foreach (var token in _portalTokens.Where(t => ids.Contains(t.Value)).Select(t => t.Key).ToList()) _portalTokens.Remove(token);
                    foreach (var token in _sessions.Where(t => ids.Contains(t.Value)).Select(t => t.Key).ToList()) _sessions.Remove(token);
                }
                return Results.Json(new JsonObject { ["status"] = 0, ["statusMsg"] = "OK", ["data"] = new JsonObject { ["requestId"] = NextId().ToString() } });
            });
            app.MapMethods("/external/apis/users/{id:int}/activate", new[] { "PATCH" }, (int id) => SetActive(id, true));
            app.MapPut("/external/apis/users/{id:int}/deactivate", (int id) => SetActive(id, false));
            app.MapDelete("/external/apis/users/delete/{id:int}", (int id) =>
            {
                lock (_lock)
                {
                    if (!_users.Remove(id, out var user)) return Results.NotFound();
                    _passwords.Remove((string)user["username"]);
                    _layouts.Remove(id);
                    _deletedUsers[id] = new JsonObject { ["userId"] = id, ["username"] = user["username"]?.DeepClone(), ["deletedOn"] = DateTime.UtcNow };
                    return Results.Ok();
                }
            });
            app.MapPost("/external/apis/deletedusers", () => Results.Json(new JsonObject { ["version"] = "1", ["users"] = new JsonArray(All(_deletedUsers).ToArray()) }));
            app.MapDelete("/external/apis/users/purgedeleteduser/{id:int}", (int id) => { lock (_lock) return _deletedUsers.Remove(id) ? Results.Ok() : Results.NotFound(); });
            app.MapGet("/external/apis/users/{id:int}/extensions", (int id) =>
            {
                // A user's CDT lines are those of the user's firm.
                var firmId = Find(u => (int)u["userId"] == id)?["personalSettings"]?["firmId"]?.ToString();
                var extensions = All(_cdtExtensions).Where(e => e["firmId"]?.ToString() == firmId)
                    .Select(e => (JsonNode)new JsonObject { ["extensionId"] = e["id"]?.DeepClone(), ["buttonLabel"] = e["displayName"]?.DeepClone(), ["did"] = e["directInwardDial"]?.DeepClone() });
                return Results.Json(new JsonObject { ["version"] = "1", ["cdtSettings"] = new JsonObject { ["extensions"] = new JsonArray(extensions.ToArray()) } });
            });

            // Management API: connections (ring-downs, shout-downs, intercoms, hoots ...).
            app.MapPut("/external/apis/connections", async (HttpContext c) =>
            {
                var dto = await Body(c);
                var id = NextId();
                var connection = new JsonObject
                {
                    ["connectionId"] = id, ["connectionNumber"] = "C9-" + id, ["connectionType"] = dto["connectionType"]?.ToString().ToLowerInvariant(),
                    ["nearEnd"] = dto["nearEnd"]?.DeepClone(), ["farEnd"] = dto["farEnd"]?.DeepClone(), ["recordConnection"] = dto["recordConnection"]?.DeepClone(), ["createdOn"] = DateTime.UtcNow
                };
                lock (_lock) _connections[id] = connection;
                return Results.Json(connection);
            });
            app.MapGet("/v1.1/external/apis/connections", (HttpContext c) =>
            {
                var vcType = c.Request.Query["vcType"].ToString();
                var groupId = c.Request.Query["groupId"].ToString();
                var found = All(_connections).Where(x => string.Equals((string)x["connectionType"], vcType, StringComparison.OrdinalIgnoreCase)
                    && (groupId == "" || x["nearEnd"]?["groupId"]?.ToString() == groupId || x["farEnd"]?["groupId"]?.ToString() == groupId));
                return Results.Json(new JsonObject { ["version"] = "1.1", ["connections"] = new JsonArray(found.ToArray()) });
            });
            app.MapMethods("/external/apis/connections/{id:int}", new[] { "PATCH" }, async (HttpContext c, int id) =>
            {
                var dto = await Body(c);
                lock (_lock)
                {
                    if (!_connections.TryGetValue(id, out var connection)) return Results.NotFound();
                    foreach (var field in new[] { "nearEnd", "farEnd", "recordConnection" }.Where(f => dto[f] != null))
                        connection[field] = dto[field].DeepClone();
                    connection["lastUpdated"] = DateTime.UtcNow;
                    return Results.Json(new JsonObject { ["connectionView"] = connection.DeepClone() });
                }
            });
            app.MapDelete("/v1.1/external/apis/connections/{id:int}", (int id) => { lock (_lock) return _connections.Remove(id) ? Results.Json(true) : Results.NotFound(); });

            // Management API: groups.
            app.MapPost("/v1.1/external/apis/groups/newGroup", async (HttpContext c) =>
            {
                var group = await Body(c);
                var id = NextId();
                group["groupId"] = id;
                group["createdOn"] = DateTime.UtcNow;
                lock (_lock) _groups[id] = group;
                return Results.Json(group);
            });
            foreach (var p in v.Take(2))
                app.MapPost(p + "/external/apis/groups", async (HttpContext c) =>
                {
                    var q = await Body(c);
                    var found = All(_groups).Where(g => Matches(q["groupIds"], g["groupId"]) && (q["userId"] == null || Contains(g["userIds"], q["userId"]))
                        && (q["connectionId"] == null || Contains(g["connectionIds"], q["connectionId"])));
                    return Results.Json(new JsonObject { ["version"] = "1", ["groups"] = new JsonArray(found.ToArray()) });
                });
            app.MapMethods("/v1.1/external/apis/groups/{id:long}", new[] { "PATCH" }, async (HttpContext c, long id) =>
            {
                var dto = await Body(c);
                lock (_lock)
                {
                    if (!_groups.ContainsKey(id)) return Results.NotFound();
                    dto["groupId"] = id;
                    dto["lastUpdated"] = DateTime.UtcNow;
                    _groups[id] = dto;
                    return Results.Json(dto);
                }
            });

            // Portal: a group deleted; PortalApiClient.DeleteGroup reads the text of a boolean.
            app.MapDelete("/c9portalws/v3/groups/{id:long}", (long id) =>
            {
                lock (_lock) return Results.Text(_groups.Remove(id) ? "true" : "false", "application/json");
            });

            // Portal: CDT extensions (PortalApiClient's CreateCdtExtension, DeleteCdtExtension).
            app.MapPost("/c9portalws/v3/cdtextension", async (HttpContext c) =>
            {
                var extension = await Body(c);
                var id = NextId();
                extension["id"] = id;
                extension["lastUpdated"] = DateTime.UtcNow.ToString("o");
                lock (_lock) _cdtExtensions[id] = extension;
                return Results.Json(new JsonObject { ["status"] = 0, ["statusMsg"] = "OK", ["data"] = extension.DeepClone() });
            });
            app.MapDelete("/c9portalws/v3/cdtextension/{id:int}/updating", (int id) =>
            {
                lock (_lock) return _cdtExtensions.Remove(id) ? Results.Json(new JsonObject { ["jobId"] = "delete-" + id }) : Results.NotFound();
            });
            app.MapGet("/c9portalws/v3/cdtextension/{id:int}/deletestatus/{jobId}", (int id, string jobId) =>
            {
                lock (_lock) return Results.Json(new JsonObject { ["status"] = jobId == "delete-" + id && !_cdtExtensions.ContainsKey(id) ? "SUCCESS" : "FAILED", ["errors"] = new JsonObject() });
            });

            // Portal: a user's settings as the portal edits them (PortalApiClient.UpdateUser, a UserDto):
            // names, the product under the management API's code for it (appType is the number of the
            // library's ProductType) and the dial-tone product.
            app.MapPut("/c9portalws/v3/users/{id:int}", async (HttpContext c, int id) =>
            {
                var dto = await Body(c);
                lock (_lock)
                {
                    if (!_users.TryGetValue(id, out var user)) return Results.NotFound();
                    var personal = (JsonObject)user["personalSettings"];
                    var application = (JsonObject)user["applicationSettings"];
                    foreach (var field in new[] { "firstName", "lastName" }.Where(f => dto[f] != null)) personal[field] = dto[field].DeepClone();
                    if (dto["appType"] != null) application["applicationType"] = new[] { "TRADER_ENT", "TRADER_PRO", "TRADER_INT", "TRADER_AMB" }[(int)dto["appType"]];
                    if (dto["dialToneProducts"] != null) application["dialtoneProduct"] = dto["dialToneProducts"].DeepClone();
                    return Results.Json(new JsonObject { ["statusCode"] = 0, ["statusMessage"] = "OK", ["data"] = new JsonArray(new JsonObject { ["userId"] = id }) });
                }
            });

            // Portal: a user's page layout (UserPages), as the client last saved it.
            app.MapGet("/c9portalws/v3/users/{id:int}/pages", (int id) =>
            {
                lock (_lock) return _users.ContainsKey(id) ? Protobuf(_userPages.GetValueOrDefault(id) ?? Array.Empty<byte>()) : Results.NotFound();
            });
            app.MapPut("/c9portalws/v3/users/{id:int}/pages", async (HttpContext c, int id) =>
            {
                var pages = await Bytes(c);
                lock (_lock)
                {
                    if (!_users.ContainsKey(id)) return Results.NotFound();
                    _userPages[id] = pages;
                    return Protobuf(pages);
                }
            });

            // Portal: a user's buttons (userButtonArr); a new one gets its id, field 1 (an Int32Value),
            // and the answers are a userButtonArrList, its buttons in field 1.
            app.MapGet("/c9portalws/v3/users/{id:int}/v3buttons", (int id) => Buttons(b => b.UserId == id));
            app.MapGet("/c9portalws/v3/v3buttons/{buttonId:int}", (int buttonId) => Buttons(b => IdOf(b.Button) == buttonId));
            app.MapPost("/c9portalws/v3/users/{id:int}/v3buttons", async (HttpContext c, int id) =>
            {
                var button = await Bytes(c);
                var buttonId = NextId();
                lock (_lock)
                {
                    if (!_users.ContainsKey(id)) return Results.NotFound();
                    // A field given twice takes its last value, so the id appended here is the button's.
                    _buttons[buttonId] = (id, button.Concat(Field(1, new Int32Value { Value = buttonId }.ToByteString())).ToArray());
                }
                return Buttons(b => IdOf(b.Button) == buttonId);
            });
            app.MapPut("/c9portalws/v3/users/{id:int}/v3buttons", async (HttpContext c, int id) =>
            {
                var button = await Bytes(c);
                var buttonId = IdOf(button) ?? 0;
                lock (_lock)
                {
                    if (!_buttons.TryGetValue(buttonId, out var old) || old.UserId != id) return Results.NotFound();
                    _buttons[buttonId] = (id, button);
                }
                return Buttons(b => b.UserId == id);
            });
            app.MapDelete("/c9portalws/v3/users/{id:int}/v3buttons/{buttonId:int}", (int id, int buttonId) =>
            {
                lock (_lock)
                {
                    if (!_buttons.TryGetValue(buttonId, out var old) || old.UserId != id) return Results.NotFound();
                    _buttons.Remove(buttonId);
                }
                return Buttons(b => b.UserId == id);
            });

            // Audit API: who has signed in to the portal.
            app.MapGet("/external/apis/userPresence", () =>
            {
                lock (_lock)
                {
                    var signedIn = _portalTokens.Values.ToHashSet();
                    var users = _users.Values.Select(u => (JsonNode)new JsonObject
                    {
                        ["UserId"] = u["userId"]?.DeepClone(), ["Username"] = u["username"]?.DeepClone(), ["UserFirstName"] = u["personalSettings"]?["firstName"]?.DeepClone(),
                        ["UserLastName"] = u["personalSettings"]?["lastName"]?.DeepClone(), ["LoggedIn"] = signedIn.Contains((int)u["userId"])
                    });
                    return Results.Json(new JsonObject { ["Version"] = "1", ["Users"] = new JsonArray(users.ToArray()) });
                }
            });
        }

        /// <summary>
        /// Management and audit calls carry an HMAC-SHA512 signature of a configured key; the internal
        /// user service wants a client-credentials token, the portal's calls a token of a signed-in user.
        /// </summary>
        private async Task Authenticate(HttpContext c, Func<Task> next)
        {
            var path = c.Request.Path.Value ?? "";
            var authorization = c.Request.Headers.Authorization.ToString();
            var bearer = authorization.StartsWith("Bearer ") ? authorization.Substring(7) : null;
            bool ok;
            if (path.Contains("/external/apis/"))
            {
                c.Request.EnableBuffering();
                var body = await new StreamReader(c.Request.Body).ReadToEndAsync();
                c.Request.Body.Position = 0;
                ok = CheckHmac(c, authorization, body);
            }
            else if (path.StartsWith("/internal/"))
            {
                lock (_lock) ok = bearer != null && _serviceTokens.Contains(bearer);
            }
            else if (path.StartsWith("/c9portalws/v3/") && !path.StartsWith("/c9portalws/v3/login") && !path.StartsWith("/c9portalws/v3/oauth2"))
            {
                lock (_lock) ok = bearer != null && _portalTokens.ContainsKey(bearer);
            }
            else
            {
                ok = true;
            }

            if (ok) await next();
            else c.Response.StatusCode = StatusCodes.Status401Unauthorized;
        }

        private bool CheckHmac(HttpContext c, string authorization, string body)
        {
            var parts = authorization.StartsWith("HMACSHA512 ") ? authorization.Substring(11).Split(':') : Array.Empty<string>();
            if (parts.Length != 3 || !_apiKeys.TryGetValue(parts[0], out var secret)) return false;
            var digest = $"{c.Request.Method}\nhttps\n{c.Request.Host.Host}:{c.Request.Host.Port}\n{c.Request.Path.ToUriComponent()}\napplication/json\n{parts[0]}\n{parts[1]}\n{c.Request.Headers.Date}\n{body}\n";
            var expected = Convert.ToBase64String(HMACSHA512.HashData(Encoding.UTF8.GetBytes(secret), Encoding.UTF8.GetBytes(digest)));
            return expected == parts[2];
        }

        private JsonObject NewUser(string userName, JsonObject personalSettings, JsonObject applicationSettings)
        {
            var id = NextId();
            var user = new JsonObject
            {
                ["username"] = userName, ["userId"] = id, ["personalSettings"] = personalSettings ?? new JsonObject(),
                ["applicationSettings"] = applicationSettings ?? new JsonObject(), ["createdOn"] = DateTime.UtcNow, ["active"] = true
            };
            lock (_lock) _users[id] = user;
            return user;
        }

        private IResult SetActive(int id, bool active)
        {
            lock (_lock)
            {
                if (!_users.TryGetValue(id, out var user)) return Results.NotFound();
                user["active"] = active;
                user["deactivatedOn"] = active ? null : (JsonNode)DateTime.UtcNow;
                return Results.Ok();
            }
        }

        private IEnumerable<JsonObject> Layout(int userId)
        {
            lock (_lock) return (_layouts.GetValueOrDefault(userId)?["pages"]?.AsArray() ?? new JsonArray()).Select(p => p.DeepClone().AsObject()).ToList();
        }

        /// <summary>
        /// An absent filter matches everything, else the value must be one of the filter's.
        /// </summary>
        private static bool Matches(JsonNode filter, JsonNode value) => filter == null || Contains(filter, value);

        private static bool Contains(JsonNode list, JsonNode value) => list is JsonArray array && array.Any(x => x?.ToString() == value?.ToString());

        private JsonObject Find(Func<JsonObject, bool> predicate) => All(_users).FirstOrDefault(predicate);

        private List<JsonObject> All<TKey>(Dictionary<TKey, JsonObject> store)
        {
            lock (_lock) return store.Values.Select(x => x.DeepClone().AsObject()).ToList();
        }

        private string Issue(HashSet<string> tokens)
        {
            var token = Guid.NewGuid().ToString("N");
            lock (_lock) tokens.Add(token);
            return token;
        }

        private string Session(HttpContext c)
        {
            var authorization = c.Request.Headers.Authorization.ToString();
            var token = authorization.StartsWith("Bearer ") ? authorization.Substring(7) : "";
            lock (_lock) return _sessions.ContainsKey(token) ? token : null;
        }

        private int NextId()
        {
            lock (_lock) return ++_nextId;
        }

        private static async Task<JsonObject> Body(HttpContext c)
        {
            var text = await new StreamReader(c.Request.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject ?? new JsonObject();
        }

        private IResult Buttons(Func<(int UserId, byte[] Button), bool> predicate)
        {
            lock (_lock) return Protobuf(_buttons.Values.Where(predicate).SelectMany(b => Field(1, ByteString.CopyFrom(b.Button))).ToArray());
        }

        /// <summary>
        /// The button's id: field 1, an Int32Value; the last one given wins.
        /// </summary>
        private static int? IdOf(byte[] button)
        {
            int? id = null;
            var input = new CodedInputStream(button);
            for (var tag = input.ReadTag(); tag != 0; tag = input.ReadTag())
            {
                if (tag == WireFormat.MakeTag(1, WireFormat.WireType.LengthDelimited)) id = Int32Value.Parser.ParseFrom(input.ReadBytes()).Value;
                else input.SkipLastField();
            }
            return id;
        }

        private static byte[] Field(int number, ByteString value)
        {
            var stream = new MemoryStream();
            var output = new CodedOutputStream(stream);
            output.WriteTag(number, WireFormat.WireType.LengthDelimited);
            output.WriteBytes(value);
            output.Flush();
            return stream.ToArray();
        }

        private static IResult Protobuf(byte[] message) => Results.Bytes(message, "application/x-protobuf");

        private static async Task<byte[]> Bytes(HttpContext c)
        {
            var stream = new MemoryStream();
            await c.Request.Body.CopyToAsync(stream);
            return stream.ToArray();
        }

        private static string Base64Url(byte[] data) => Convert.ToBase64String(data).Replace("+", "-").Replace("/", "_").TrimEnd('=');
    }
}
