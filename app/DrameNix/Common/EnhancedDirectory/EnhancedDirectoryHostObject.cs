namespace DrameNix.Common.EnhancedDirectory;

using System;
using Authentication;
using Extensions;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using C9Logging.Contracts;

/// <summary>
/// This is called "Host Object" as, from the C# perspective it is the Host, but from JavaScript perspective, it is accessible
/// via `window.chrome.webview.hostObjects.traderHost` - which is the external client
///
/// This class is NOT Thread Safe, and assumes that it will EXCLUSIVELY be accessed from the UI Dispatcher thread
///
/// DO NOT implement INotifyPropertyChanged, use backing variable based Prism Ioc Singleton
/// </summary>
[ComVisible(true)]
[ClassInterface(ClassInterfaceType.None)]
public class EnhancedDirectoryHostObject : IEnhancedDirectoryHostObject, IHostObject
{
    private readonly WebView2 _hostWebView2;
    private readonly IAccessTokenManager _accessTokenManager;
    private readonly IDirectoryService _directoryService;
    private readonly ILogService _logService;

    /// <summary>
    /// Computed once in the constructor. A later change to the service's login URL is not seen by
    /// the domain check.
    /// </summary>
    private readonly string _enhancedDirectoryDomain;

    public EnhancedDirectoryHostObject(
        WebView2 hostWebView2,
        IAccessTokenManager accessTokenManager,
        IDirectoryService directoryService,
        ILogService logService)
    {
        _hostWebView2 = hostWebView2;
        _accessTokenManager = accessTokenManager;
        _directoryService = directoryService;
        _logService = logService;

        // new Uri throws if LoginUrl is null or not an absolute URI, so construction fails instead
        // of leaving the domain check without a host.
        _enhancedDirectoryDomain = new Uri(_directoryService.LoginUrl).Host;
    }

    public string Name => "traderHost";

    public void CloseDirectory()
    {
        if (!IsDomainCheckOk())
        {
            _logService.Warn("CloseDirectory failed the Domain Check");

            return;
        }

        _logService.Kpi("User pressed Close Directory button");

        _directoryService.CloseDirectory();
    }

    public void OpenInDefaultBrowser(string searchParamsAsJson)
    {
        if (!IsDomainCheckOk())
        {
            _logService.Warn("OpenInDefaultBrowser failed the Domain Check");

            return;
        }

        // Blank input is refused before any parsing is tried.
        if (string.IsNullOrWhiteSpace(searchParamsAsJson))
        {
            _logService.Warn("A null searchParamsAsJson was provided to OpenInDefaultBrowser from Directory");

            return;
        }

        Dictionary<string, string>? dictionary;

        try
        {
             // Deserialization throws on malformed JSON or on a value that cannot become a string,
             // such as a nested object. It returns null for the JSON literal null. Both cases end
             // the call after a warning.
             if ((dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(searchParamsAsJson)) is null)
             {
                 _logService.Warn("An invalid searchParamsAsJson was provided to OpenInDefaultBrowser from Directory. Received json: " + searchParamsAsJson);

                 return;
             }
        }
        catch (Exception e)
        {
            _logService.Warn(e, "An invalid searchParamsAsJson was provided to OpenInDefaultBrowser from Directory. Received json: " + searchParamsAsJson);

            return;
        }


        // Only the url key is read, and a blank value counts as missing.
        if (!dictionary.TryGetValue("url", out var url) || string.IsNullOrWhiteSpace(url))
        {
            _logService.Warn("The searchParamsAsJson provided to OpenInDefaultBrowser from Directory is missing the url property. Received json: " + searchParamsAsJson);

            return;
        }

        // RelativeOrAbsolute also accepts bare host-and-path text with no scheme, which the next
        // block turns into an absolute https address.
        if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out var target))
        {
            _logService.Warn($"{nameof(OpenInDefaultBrowser)} received a redirect to the invalid address {target}, will be rejected");

            return;
        }

        if (!target.IsAbsoluteUri)
        {
            var normalized = target.OriginalString.StartsWith("www.", StringComparison.OrdinalIgnoreCase)
                ? target.OriginalString
                : "www." + target.OriginalString;

            target = new UriBuilder(normalized) { Scheme = Uri.UriSchemeHttps, Port = -1 }.Uri;
        }

        if (!string.Equals(target.Host, "directoryvendor.example", StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(target.Host, "www.directoryvendor.example", StringComparison.OrdinalIgnoreCase))
        {
            _logService.Warn($"{nameof(OpenInDefaultBrowser)} received a redirect to {target} which is outside the Directory Vendor domain, will be rejected");

            return;
        }

        // Plain http is rewritten to https with the default port. Any scheme other than http or
        // https is refused.
        if (target.Scheme == Uri.UriSchemeHttp)
        {
            _logService.Info($"The address {target} received by {nameof(OpenInDefaultBrowser)} uses the {target.Scheme} scheme, is upgraded to https");

            target = new UriBuilder(target) { Scheme = Uri.UriSchemeHttps, Port = -1 }.Uri;
        }
        else if (target.Scheme != Uri.UriSchemeHttps)
        {
            _logService.Warn($"{nameof(OpenInDefaultBrowser)} received a redirect to {target} which uses the not supported scheme: {target.Scheme}, will be rejected");

            return;
        }

        try
        {
            // UseShellExecute hands the address to the system's registered https handler. Launch
            // failures are only logged, so the script side sees no error.
            Process.Start(new ProcessStartInfo(target.AbsoluteUri) { UseShellExecute = true });
        }
        catch (Exception e)
        {
            _logService.Warn(e);
        }
    }

    /// <summary>
    /// Executes the Directory DialToneCall request made by the Javascript Object.
    /// </summary>
    /// <param name="searchParamsAsJson"></param>
    public void DialToneCall(string searchParamsAsJson)
    {
        if (!IsDomainCheckOk())
        {
            _logService.Warn("DialToneCall failed the Domain Check, passed in parameter: " + searchParamsAsJson?.Trim().Substring(0, Math.Min(searchParamsAsJson.Length, 5000)));

            return;
        }

        // The KPI is logged after the domain check but before the JSON is validated, so a call
        // that is later refused is still counted.
        _logService.Kpi($"user initiates a dial tone call from the Directory");

        if (string.IsNullOrWhiteSpace(searchParamsAsJson))
        {
            _logService.Warn("A null searchParamsAsJson was provided to DialToneCall from Directory");
        }

        Dictionary<string, string>? jsonString;

        try
        {
            if ((jsonString = JsonConvert.DeserializeObject<Dictionary<string, string>>(searchParamsAsJson)) is null)
            {
                _logService.Warn("An invalid searchParamsAsJson was provided to DialToneCall from Directory. Received json: " + searchParamsAsJson);

                return;
            }
        }
        catch (Exception e)
        {
            _logService.Warn(e, "An invalid searchParamsAsJson was provided to DialToneCall from Directory. Received json: " + searchParamsAsJson);

            return;
        }

        // A number counts only when its key is present and its value is not blank.
        var hasPhone = jsonString.TryGetValue("contact/office-phone", out var phone) && !string.IsNullOrWhiteSpace(phone);
        var hasMobile = jsonString.TryGetValue("contact/mobile-phone", out var mobile) && !string.IsNullOrWhiteSpace(mobile);

        string recipientNumber;

        // The tuple switch prefers the office number and falls back to the mobile number; with
        // neither, nothing is dialed. For example, a blank office number and a set mobile number
        // give (false, true), which reaches default and dials the mobile.
        switch ((hasPhone, hasMobile))
        {
            case (false, false):

                _logService.Warn("The searchParamsAsJson provided to DialToneCall from Directory is missing both contact/office-phone and contact/mobile-phone properties. Received json: " + searchParamsAsJson);

                return;

            case (true, true):

                _logService.Info("The searchParamsAsJson provided to DialToneCall from Directory has both contact/office-phone and contact/mobile-phone properties. Received json: " + searchParamsAsJson + ". The Office Phone number will be used");

                recipientNumber = phone;

                break;

            case (true, _):

                recipientNumber = phone;
                break;

            default:

                recipientNumber = mobile;
                break;
        }


        _directoryService.DialToneCall(recipientNumber);
    }

    /// <summary>
    /// Frontend tells C# to handle the request for a user
    /// </summary>
    /// <param name="searchParamsAsJson"></param>
    public void AddUser(string searchParamsAsJson)
    {
        if (!IsDomainCheckOk())
        {
            _logService.Warn("AddUser failed the Domain Check, passed in parameter: " + searchParamsAsJson?.Trim().Substring(0, Math.Min(searchParamsAsJson.Length, 5000)));

            return;
        }

        _logService.Kpi($"User clicks Add for a User from a Directory result");

        if (string.IsNullOrWhiteSpace(searchParamsAsJson))
        {
            _logService.Warn("A null searchParamsAsJson was provided to AddUser from Directory");

            return;
        }

        Dictionary<string, string>? dictionary;

        try
        {
            if ((dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(searchParamsAsJson)) is null)
                {
                _logService.Warn("An invalid searchParamsAsJson was provided to AddUser from Directory. Received json: " + searchParamsAsJson);

                return;
            }
        }
        catch (Exception e)
        {
            _logService.Warn(e, "An invalid searchParamsAsJson was provided to AddUser from Directory. Received json: " + searchParamsAsJson);

            return;
        }


        // concept/id is the only key read, and other entries sent by the page are ignored.
        if (!dictionary.TryGetValue("concept/id", out var userId) || string.IsNullOrWhiteSpace(userId))
            {
            _logService.Warn("The searchParamsAsJson provided to AddUser from Directory is missing the concept/id property. Received json: " + searchParamsAsJson);

            return;
        }

        // The id is inserted as is between the fixed path and the pull marker, so an id x gives
        // people/x?pull=. The field list travels separately in the parameters object.
        var queryEndpoint = "people/" + userId + "?pull=";
        var queryPullParameters =
            "[\n    concept/id dalmemex/id\n    name/first name/last group/ids\n    scim/addresses\n    {[org/id {as person/org}] [dalmemex/name]}\n]";

        // The directory service receives the full query description, and this method returns
        // nothing to the page.
        _directoryService.AddUser(new EnhancedDirectoryAddParameters(queryEndpoint, queryPullParameters));
    }

    public void AddGroup(string searchParamsAsJson)
    {
        if (!IsDomainCheckOk())
        {
            _logService.Warn("AddGroup failed the Domain Check, passed in parameter: " + searchParamsAsJson?.Trim().Substring(0, Math.Min(searchParamsAsJson.Length, 5000)));

            return;
        }

        _logService.Kpi($"User clicks Add for a Group from a Directory result");

        if (string.IsNullOrWhiteSpace(searchParamsAsJson))
        {
            _logService.Warn("A null searchParamsAsJson was provided to AddGroup from Directory");

            return;
        }

        Dictionary<string, string>? dictionary;

        try
        {
            if ((dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(searchParamsAsJson)) is null)
            {
                _logService.Warn("An invalid searchParamsAsJson was provided to AddGroup from Directory. Received json: " + searchParamsAsJson);

                return;
            }
        }
        catch (Exception e)
        {
            _logService.Warn(e, "An invalid searchParamsAsJson was provided to AddGroup from Directory. Received json: " + searchParamsAsJson);

            return;
        }

        if (!dictionary.TryGetValue("concept/id", out var conceptId) || string.IsNullOrWhiteSpace(conceptId))
        {
            _logService.Warn("The conceptId provided to AddGroup from Directory is missing the concept/id property. Received json: " + searchParamsAsJson);

            return;
        }

        // Same shape as AddUser but under groups/, with a field list that asks for group fields
        // instead of person fields.
        var queryEndpoint = "groups/" + conceptId + "?pull=";
        var queryPullParameters =
            "[\n    concept/id dalmemex/id\n    name/default people/ids\n    scim/addresses\n    {[org/id {as group/org}] [dalmemex/name]}\n]";

        _directoryService.AddGroup(new EnhancedDirectoryAddParameters(queryEndpoint, queryPullParameters));
    }

    public void LogWarn(string message)
    {
        if (!IsDomainCheckOk())
        {
            _logService.Warn("LogWarn failed the Domain Check, passed in parameter: " + message?.Trim().Substring(0, Math.Min(message.Length, 5000)));

            return;
        }

        // This check comes after the domain check, so a null message from a foreign page is logged
        // as a domain failure instead.
        if (message is null)
        {
            _logService.Warn("A null message was provided to LogWarn from Directory");

            return;
        }

        // The prefix marks the text as coming from the page, so page warnings can be told apart
        // from host warnings in the log.
        _logService.Warn("Directory sent message: " + message);
    }

    public string GetJwtToken()
    {
        if (!IsDomainCheckOk())
        {
            _logService.Warn("GetJwtToken failed the Domain Check");

            // A refused call returns no token, so a foreign page never receives a credential.
            return string.Empty;
        }

        // The token manager is asked on every call, and no cancellation is possible from this
        // side.
        return _accessTokenManager.GetAccessToken(CancellationToken.None).Token;
    }

    public long GetJwtTokenExpiry()
    {
        if (!IsDomainCheckOk())
        {
            _logService.Warn("GetJwtTokenExpiry failed the Domain Check");

            // A refused call reports an expiry of zero.
            return 0;
        }

        return _accessTokenManager.GetAccessToken(CancellationToken.None).Expiry.ToUnixEpochSeconds();
    }

    /// <summary>
    /// Source is the page currently shown, so the check follows navigation: while the WebView2
    /// shows another host, every host method is refused. Only the host is compared, without regard
    /// to case; scheme, port and path are ignored.
    /// </summary>
    private bool IsDomainCheckOk()
    {
        // A null Source means the control has no page, so the request is refused.
        if (_hostWebView2.Source is null)
        {
            _logService.Warn(
                "Host WebView2 Component's Source is null, this should not be possible");

            return false;
        }

        if (!string.Equals(_hostWebView2.Source.Host, _enhancedDirectoryDomain, StringComparison.OrdinalIgnoreCase))
        {
            _logService.Warn(
                "Enhanced Directory's host object received a request from a domain outside Directory: " +
                _hostWebView2.Source.AbsoluteUri + ", will be rejected");

            return false;
        }

        return true;
    }
}
