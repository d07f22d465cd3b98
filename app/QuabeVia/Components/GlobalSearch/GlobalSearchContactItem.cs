/*
 * Wraps a contact search hit as a selectable global-search result that the user can call or add.
 * The constructor captures the contact and the closable host in two commands. The call command
 * dials the contact's preferred number through the default registered extension on the default
 * cloud dial-tone device. The add command passes the contact to the community contact service for
 * subscription. Outlook contacts are first written to the contacts repository and then changed in
 * place so they look like stored contacts. Both commands finish by closing the search host with
 * the global-search source.
 */
using System.Windows.Input;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Extensions;
using DrameNix.Contracts;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.RequestInvitation;
using Prism.Commands;
using System.Threading.Tasks;
using System;

namespace QuabeVia.Components.GlobalSearch
{
  public class GlobalSearchContactItem : GlobalSearchItemBase<ContactInfo>
  {
    private readonly ICommunityContactService _contactService;
    private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
    private readonly IAudioDeviceManager _audioDeviceManager;
    private readonly IContactsRepository _contactsRepository;
    private readonly INotificationService _notificationService;
    private readonly IUserInfoCacheService _userInfoCacheService;
    private IPaginationService _paginationService;
    /// <summary>
    /// Static, so every item writes to the same log instance; each KPI line names the contact and
    /// whether it came from Outlook.
    /// </summary>
    private static readonly C9Logging.Contracts.ILogService _logService = LogService.Instance;
    public ICommand CallContactCommand { get; }
    public ICommand AddContactCommand { get; }
    public override bool Selectable => true;
    /// <summary>
    /// Computed once in the constructor. It is true only when the pagination service has no page
    /// for the contact's key, and it does not change while the item exists.
    /// </summary>
    public bool CanAddContact { get; }
    public string LeftActionButtonText => "Add";
    public string RightActionButtonText => "Call";
    public string Label => Underlying.FullName;
    public string PhoneNumber => Underlying.PreferredNumber;

    public override GlobalSearchItemType ItemType => GlobalSearchItemType.Contact;

    public GlobalSearchContactItem(
      ContactInfo underlying,
      IPaginationService paginationService,
      ICommunityContactService contactService,
      ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
      IAudioDeviceManager audioDeviceManager,
      IClosable closable,
      IContactsRepository contactsRepository,
      INotificationService notificationService,
      IUserInfoCacheService userInfoCacheService) : base(underlying)
    {
      this._contactService = contactService;
      this._speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
      this._audioDeviceManager = audioDeviceManager;
      this._contactsRepository = contactsRepository;
      this._notificationService = notificationService;
      this._userInfoCacheService = userInfoCacheService;
      _paginationService = paginationService;
      // The command starts the add and returns without waiting for it; subscribing and closing
      // happen inside AddFromContactAsync.
      AddContactCommand = new DelegateCommand(()=> AddFromContactAsync(underlying, closable));
      CanAddContact = paginationService.GetPage(underlying.Key) == null;

      CallContactCommand = new DelegateCommand(() =>
      { 
        if (underlying.IsOutlook)
        {
          _logService.Kpi("Calling Outlook contact " + underlying.FullName + " from global search result.");
        }
        else
        {
          _logService.Kpi("Calling contact " + underlying.FullName + " from global search result.");
        }
        
        // If there is no default registered extension, nothing is dialed, but the search host is
        // still closed below.
        var extension = this._speedDialExtensionManagerFactory.GetDefaultRegisteredExtension();
        var target = this._audioDeviceManager.CloudDialToneDefaultDevice;
        if (extension != null)
        {
          // Dials PreferredNumber, the same value exposed as PhoneNumber, on the device chosen
          // above.
          this._speedDialExtensionManagerFactory.InvokeNumber(target, extension, underlying.PreferredNumber, string.Empty, new bool?(false), new bool?(false), false);
        }

        closable.CloseCommand.Execute(CloseSource.GlobalSearch);
      });
    }

    /// <summary>
    /// Only Outlook contacts are written to the repository here; other contacts go straight to
    /// subscription. A negative id stops the method before subscription and leaves the contact
    /// unchanged.
    /// </summary>
    private async Task AddFromContactAsync(ContactInfo contact, IClosable closable)
    {
      if (contact.IsOutlook)
      {
        _logService.Kpi("Adding Outlook contact " + contact.FullName + " from global search result.");
        
        //from outlook contact to add into the database
        var createdContactId = await _contactsRepository.AddContact(contact);
        
        //check if the id is valid, otherwise show a message to the user
        if (createdContactId < 0)
        {
          _notificationService.Publish("Contact creation failed.", NotificationLevel.Error);
          closable.CloseCommand.Execute(CloseSource.GlobalSearch);
          return;
        }
        
        //modify it to look like it came from the database so it will be shown on the favorites panel
        contact.CreatedBy = _userInfoCacheService.Value.UserName;
        contact.Id = createdContactId;
        contact.IsFavorite = true;
        // Clearing IsOutlook means a later add of the same object skips the repository insert.
        contact.IsOutlook = false;
      }
      else
      {
        _logService.Kpi("Adding contact " + contact.FullName + " from global search result.");
      }

      // The page can be null for a contact that is on no page, which is the same case that makes
      // CanAddContact true.
      var page = _paginationService.GetPage(contact.Key);
      var wrapper = new ContactInfoWrapper(contact, page, contact.IsOwned(_userInfoCacheService));

      _contactService.SubscribeCommand.Execute(wrapper);
      // The host is closed only after the subscribe command has been executed.
      closable.CloseCommand.Execute(CloseSource.GlobalSearch);
    }
  }
}
