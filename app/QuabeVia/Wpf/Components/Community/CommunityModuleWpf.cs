/*
 * Registers the community feature: connection and invitation services, intercom invite and
 * confirmation, contact editing and sharing, the contact detail fly-out and the enhanced
 * directory. Nearly every type is bound to an interface and marked SingleInstance, views included,
 * so a view such as ContactDetailFlyOutView or IntercomConfirmationView is one object shared
 * through its interface. The Community and NewConnection views are registered under their concrete
 * types only, and CommunityViewModel is the only registration here also marked AutoActivate.
 */
using C9CallTypes.Intercom.Wpf.IntercomInvite;
using DrameNix.Common;
using QuabeVia.Components.Community;
using QuabeVia.Components.Community.ConnectionInvite;
using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.RequestInvitation;
using DrameNix.Common.EnhancedDirectory;

namespace QuabeVia.Wpf.Components.Community
{
    public class CommunityModuleWpf : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<ButtonConnectionManager>().As<IButtonConnectionManager>().SingleInstance();
            builder.RegisterType<InvitationService>().As<IInvitationService>().SingleInstance();
            builder.RegisterType<ButtonPositionViewModel>().As<IButtonPositionViewModel>().SingleInstance();
            builder.RegisterType<CommunityContactService>().As<ICommunityContactService>().SingleInstance();
            builder.RegisterType<CreateConnectionViewModel>().As<ICreateConnectionViewModel>().SingleInstance();
            builder.RegisterType<IntercomInviteService>().As<IIntercomInviteService>().SingleInstance();
            builder.RegisterType<IntercomInviteViewModel>().As<IIntercomInviteViewModel>().SingleInstance();
            builder.RegisterType<CreateConnectionViewModel>().As<ICreateConnectionViewModel>().SingleInstance();
            builder.RegisterType<AcceptInvitationViewModel>().As<IAcceptInvitationViewModel>().SingleInstance();
            builder.RegisterType<SipDynamicIntercomConfirmationViewModel>().As<ISipDynamicIntercomConfirmationViewModel>().SingleInstance();
            builder.RegisterType<MyConnectionsViewModel>().As<IMyConnectionsViewModel>().SingleInstance();
            builder.RegisterType<NewConnectionViewModel>().As<INewConnectionViewModel>().SingleInstance();
            builder.RegisterType<IntercomConfirmationViewModel>().As<IIntercomConfirmationViewModel>().SingleInstance();
            builder.RegisterType<AddOrEditContactViewModel>().As<IAddOrEditContactViewModel>().SingleInstance();
            builder.RegisterType<CommunitySharedContactsViewModel>().As<ICommunitySharedContactsViewModel>().SingleInstance();
            builder.RegisterType<ContactDetailFlyOutViewModel>().As<IContactDetailFlyOutViewModel>().SingleInstance();
            builder.RegisterType<EnhancedDirectoryContainer>().As<IEnhancedDirectoryContainer>().SingleInstance();
            builder.RegisterType<ContactDetailFlyOutView>().As<IContactDetailFlyOutView>().SingleInstance();
            // Named in full to take EnhancedDirectoryViewModel from
            // QuabeVia.Components.Community.EnhancedDirectory, a namespace that is not imported at
            // the top.
            builder.RegisterType<QuabeVia.Components.Community.EnhancedDirectory.EnhancedDirectoryViewModel>().As<IEnhancedDirectoryViewModel>().SingleInstance();
            // Named in full because, inside namespace QuabeVia.Wpf.Components.Community, a bare
            // Community would bind to the Community namespace rather than to this class. It has no
            // interface and no SingleInstance, so it is resolved by its concrete type.
            builder.RegisterType<QuabeVia.Components.Community.Community>();
            // AutoActivate asks for this view model to be created when the container is built,
            // without waiting for a consumer to request it.
            builder.RegisterType<CommunityViewModel>().As<ICommunityViewModel>().SingleInstance().AutoActivate();

            // Register other views
            builder.RegisterType<NewConnection>();
            builder.RegisterType<IntercomConfirmationView>().As<IIntercomConfirmationView>().SingleInstance();
            builder.RegisterType<AddOrEditContact>().As<IAddOrEditContact>().SingleInstance();
            builder.RegisterType<ShareContact>().As<IShareContact>().SingleInstance();
            builder.RegisterType<ShareContactViewModel>().As<IShareContactViewModel>().SingleInstance();
        }
    }
}
