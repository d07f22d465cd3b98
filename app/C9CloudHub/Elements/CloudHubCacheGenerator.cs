/*
 * Turns dial pad items, call well items and pages into CloudHub cache objects, choosing the
 * wrapper by the item's runtime type. Button caches are built and then synced against the
 * ICloudHubService before they are returned. Call wells are returned unsynced, and a static well
 * item hands back the call well it already holds. Page caches split only on the IsFavorite flag.
 * Dial pad and call well items of an unlisted type throw ArgumentOutOfRangeException, so a new
 * item type needs a case added here.
 */
using System;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Buttons;
using C9CloudHub.Elements.CallWells;
using C9CloudHub.Elements.Page;
using C9Logging.Contracts;
using C9CallTypes.AudioBroadcast.Contracts;
using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.Group.Contracts;
using C9CallTypes.Hoot;
using C9CallTypes.Intercom;
using C9CallTypes.Intercom.CallWell;
using C9CallTypes.Pbx.CallWell;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.RingDown;
using C9CallTypes.RingDown.CallWell;
using C9CallTypes.ShoutDown;
using C9CallTypes.TvAudio;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using DrameNix.Contracts.Pagination;

namespace C9CloudHub.Elements
{
    /// <summary>
    /// Factory class for generating CloudHub cache objects.
    /// Implements <see cref="ICloudHubCacheGenerator"/>.
    /// </summary>
    public class CloudHubCacheGenerator : ICloudHubCacheGenerator
    {
        /// <inheritdoc />
        public ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService, IDialPadItem item)
        { 
            // Every case assigns this variable or throws, so it is always set before the Sync call
            // below.
            ICloudHubButtonCacheItem gcSButtonCache;
            // C# takes the first case whose type matches, so case order matters: an item that
            // implements both ICdtBoxOnDialPadItem and ICdtExtensionAppearanceModel becomes a
            // box-on cache, because that case comes first. Moving a case can change which wrapper
            // an item gets.
            switch (item)
            {
                case ICdtBoxOnDialPadItem boxOnDialPadItem:
                    gcSButtonCache = new CloudDialToneBoxOnExtensionAppearanceCloudHubButtonCache(boxOnDialPadItem);
                    break;
                case ICdtExtensionAppearanceModel extensionAppearanceModel:
                    gcSButtonCache = new CloudDialToneExtensionAppearanceCloudHubButtonCache(extensionAppearanceModel);
                    break;
                case ICdtSpeedDialViewModel cdtSpeedDialViewModel:
                    gcSButtonCache = new CloudDialToneSpeedDialCloudHubButtonCache(cdtSpeedDialViewModel);
                    break;
                case IGroupDialPadItem groupModel:
                    gcSButtonCache = new GroupBroadCastCloudHubButtonCache(groupModel);
                    break;
                case IntercomViewModelBase intercomViewModel:
                    // Intercom is the only button cache given the service's DispatcherProvider;
                    // the other wrappers get just the item.
                    gcSButtonCache = new IntercomCloudHubButtonCache(intercomViewModel, cloudHubService.DispatcherProvider);
                    break;
                case SipDynamicIntercomSpeedDialModel sipDynamicIntercomSpeedDialModel:
                    gcSButtonCache = new SipIntercomSpeedDialCloudHubButtonCache(sipDynamicIntercomSpeedDialModel);
                    break;
                case IMulticastClient multicastClient:
                    gcSButtonCache = new AudioBroadCastCloudHubButtonCache(multicastClient);
                    break;
                case TvAudioViewModel tvAudioViewModel:
                    gcSButtonCache = new TvAudioCloudHubButtonCache(tvAudioViewModel);
                    break;
                case NonMultiCastHootViewModel hootViewModel:
                    gcSButtonCache = new HootCloudHubButtonCache(hootViewModel);
                    break;
                case IPbxExtensionAppearanceViewModel pbxExtensionAppearanceViewModel:
                    gcSButtonCache = new PbxExtensionAppearanceCloudHubButtonCache(pbxExtensionAppearanceViewModel);
                    break;
                case IPbxSpeedDialViewModel pbxSpeedDialViewModel:
                    gcSButtonCache = new PbxSpeedDialCloudHubButtonCache(pbxSpeedDialViewModel);
                    break;
                case IPendingButton pendingButton:
                    gcSButtonCache = new PendingCloudHubButtonCache(pendingButton);
                    break;
                case RingDownViewModel ringDownViewModel: 
                    gcSButtonCache = new RingDownCloudHubButtonCache(ringDownViewModel);
                    break;
                case ShoutDownViewModel shoutDownViewModel:
                    gcSButtonCache = new ShoutDownCloudHubButtonCache(shoutDownViewModel);
                    break;
                case BlankDialPadItem _:
                    // Blank items all share one BlankCloudHubButtonCache instance instead of a new
                    // object, so the Sync below runs again on that same shared object for each
                    // blank slot.
                    gcSButtonCache = BlankCloudHubButtonCache.Instance;
                    break;
                default:
                    // Type patterns never match null, so a null item also ends up here and throws
                    // rather than failing later.
                    throw new ArgumentOutOfRangeException(nameof(item), "Unknown cloudhub button cache type");
            }
            // Sync runs for every branch, including the shared blank instance, so the caller
            // always gets a cache already aligned with cloudHubService.
            gcSButtonCache.Sync(cloudHubService);
            return gcSButtonCache;
        }

        /// <inheritdoc />
        public ICloudHubCallWell GenerateCloudHubCallWell(ICloudHubService cloudHubService, ILogService logService, ICallWellItem item)
        { 
            ICloudHubCallWell gcSCallWellCache;
            // As with buttons, the first matching case wins: if one of these item types derives
            // from a type listed further down, for example a request or transfer item from
            // CloudDialToneCallWellItem, it must stay above that case to get its own wrapper.
            switch (item)
            {
                case CdtRequestCallWellItem cdtRequestCallWell:
                    gcSCallWellCache = new CdtRequestCloudHubCallWell(logService, cdtRequestCallWell, cloudHubService, cloudHubService.TaskFactory);
                    break;
                case CdtTransferConferenceCallWellItem transferConferenceCallWellItem:
                    gcSCallWellCache = new CloudDialToneCloudHubTransferConferenceCallWell(logService, transferConferenceCallWellItem, cloudHubService, cloudHubService.TaskFactory);
                    break;
                case CdtTransferConferenceLeg1CallWellItem transferConferenceLeg1CallWellItem:
                    // The leg-1 call wells, here and for Pbx, get only the log service, the item
                    // and the TaskFactory, without the cloudHubService that the other wrappers
                    // receive.
                    gcSCallWellCache = new CloudDialToneCloudHubTransferConferenceLeg1CallWell(logService, transferConferenceLeg1CallWellItem, cloudHubService.TaskFactory);
                    break;
                case CloudDialToneCallWellItem callWellItem:
                    gcSCallWellCache = new CloudDialToneCloudHubCallWell(logService, callWellItem, cloudHubService, cloudHubService.TaskFactory);
                    break; 
                case CloudDialToneUnsupervisedConferenceCallWellItem unsupervisedConferenceCallWellItem:
                    gcSCallWellCache = new CloudDialToneCloudHubUnsupervisedConferenceCallWell(logService, unsupervisedConferenceCallWellItem, cloudHubService, cloudHubService.TaskFactory);
                    break;
                case PbxCallWellItem pbxCallWellItem:
                    gcSCallWellCache = new PbxCloudHubCallWell(logService, pbxCallWellItem, cloudHubService, cloudHubService.TaskFactory);
                    break;
                case PbxTransferConferenceCallWellItem pbxCallWellItem:
                    gcSCallWellCache = new PbxCloudHubTransferConferenceCallWell(logService, pbxCallWellItem, cloudHubService, cloudHubService.TaskFactory);
                    break;
                case PbxTransferConferenceLeg1CallWellItem pbxTransferConferenceLeg1CallWellItem:
                    gcSCallWellCache = new PbxCloudHubTransferConferenceLeg1CallWell(logService, pbxTransferConferenceLeg1CallWellItem, cloudHubService.TaskFactory);
                    break;
                case ICompositeCallWellItem compositeWell:
                    // The composite wrapper takes the service before the item, which is the
                    // reverse of the argument order in the other branches.
                    gcSCallWellCache = new CompositeCloudHubCallWell(logService, cloudHubService, compositeWell, cloudHubService.TaskFactory);
                    break;
                case IntercomCallWellItem intercomCallWellItem:
                    gcSCallWellCache = new IntercomCloudHubCallWell(logService, intercomCallWellItem, cloudHubService, cloudHubService.TaskFactory);
                    break;
                case IntercomRequestCallWellItem intercomRequestCallWellItem:
                    // The intercom request wrapper also gets the DynamicIntercomService carried by
                    // the item itself.
                    gcSCallWellCache = new IntercomRequestCloudHubCallWell(logService, intercomRequestCallWellItem, intercomRequestCallWellItem.DynamicIntercomService, cloudHubService, cloudHubService.TaskFactory);
                    break;
                case RingDownCallWellItem ringDownCallWellItem:
                    gcSCallWellCache = new RingDownCloudHubCallWell(logService, ringDownCallWellItem, cloudHubService, cloudHubService.TaskFactory);
                    break;
                case StaticWellItem staticWellItem:
                    // No object is created and logService is not used: the static item's stored
                    // CloudHubCallWellItem is returned as it is, so repeated calls give back the
                    // same instance.
                    gcSCallWellCache = staticWellItem.CloudHubCallWellItem;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(item), "Unknown cloudhub callwell cache type");
            }
            // Unlike button caches, call wells are not synced here; any syncing is left to the
            // caller or to the wrapper's own constructor.
            return gcSCallWellCache;
        }

        /// <inheritdoc />
        public IPageCloudHubCache GenerateStaticCloudHubCache(IPage item)
        { 
            IPageCloudHubCache pageCloudHubCache;

            // Reading IsFavorite on a null item throws NullReferenceException; there is no null
            // check. A favorite page gets FavoritePageCloudHubCache, and every other page gets
            // PageCloudHubCache.
            if (item.IsFavorite)
            {
                pageCloudHubCache = new FavoritePageCloudHubCache(item);
            }
            else
            {
                pageCloudHubCache = new PageCloudHubCache(item);
            }

            return pageCloudHubCache;
        }
    }
}
