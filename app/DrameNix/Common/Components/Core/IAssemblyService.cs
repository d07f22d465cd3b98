/*
 * Declares read-only version and metadata queries. Most return strings, but three return
 * System.Version objects, which compare field by field rather than as text.
 */
using System;

namespace DrameNix.Common.Components.Core
{
    public interface IAssemblyService
    {
        string GetBuildInformationalVersion();
        string GetProductVersion();
        string GetArVersion();
        string GetAssemblyVersion();
        string GetCopyright();
        string GetCompany();
        string GetNativeAppBridgeVersion();
        string GetLocation();
        string GetLoginVersion();
        string GetInstallTypeSuffix();
        Version GetAssemblyVersionObject();
        Version GetProductVersionObject();
        Version GetBuildVersionObject();
        string GetGitHash();
    }
}
