/*
 * Builds IGlobalSearchItem results from page buttons, extensions, dynamic intercom users, contacts
 * and directory items. Each method takes an IClosable. The button, extension and intercom methods
 * also take a CancellationTokenSource, while the contact and community methods do not.
 */
namespace QuabeVia.Components.GlobalSearch.SearchResults
{
    using System.Collections.Generic;
    using System.Threading;

    using C9CallTypes.Intercom.Contracts.Services.UserService;

    using DrameNix.Common.Community;
    using DrameNix.Common.Components.GlobalSearch;
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.Controls.Dialog;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.Models.Groups;
    using DrameNix.Contracts.Pagination;

    public interface IGlobalSearchItemFactory
    {
        IGlobalSearchItem CreateGlobalSearchButtonItem(object underlying, IPage page, IClosable closable, CancellationTokenSource cancellationTokenSource);

        /// <summary>
        /// Generic over the appearance type T, which must implement IAppearance.
        /// </summary>
        IGlobalSearchItem CreateGlobalSearchExtensionItem<T>(IAppearanceExtension<T> extension, IClosable closable, CancellationTokenSource cancellationTokenSource)
            where T : IAppearance;

        IGlobalSearchItem CreateGlobalSearchDynamicIntercomItem(IDynamicIntercomUser user, IClosable closable, CancellationTokenSource cancellationTokenSource);

        IGlobalSearchItem CreateGlobalSearchContactItem(ContactInfo contact, IClosable closable);

        /// <summary>
        /// userGroups is optional and defaults to null, so callers may omit it; selfGroups and
        /// userInfo are required.
        /// </summary>
        IGlobalSearchItem CreateCommunityItem(IDirectoryItem underlying, IClosable closable, List<Group> selfGroups, LoginInfo userInfo, List<DirectoryButtonCreationGroup> userGroups = null);
    }
}
