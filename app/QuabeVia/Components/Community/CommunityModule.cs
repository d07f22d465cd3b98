/*
 * Registers the community screens and their services with the dependency builder.
 * CommunityViewModel is mapped to its interface as one shared instance and marked AutoActivate.
 * The invitation, contact, connection and intercom types are each mapped to their interfaces as
 * shared instances, so every consumer asking for one of those interfaces gets the same object. The
 * Community and NewConnection views are registered under their own types without SingleInstance.
 */
namespace QuabeVia.Components.Community
{
    using DrameNix.Common;

    /// <summary>QuabeVia dependency container.</summary>
    public class CommunityModule : IC9ServiceModule
    {
        /// <inheritdoc />
        public void Load(C9DependencyBuilderHost builder)
        {
            // Community module
            builder.RegisterType<CommunityViewModel>().As<ICommunityViewModel>().SingleInstance().AutoActivate();
            // Registered under its concrete type only, with no interface mapping and no
            // SingleInstance, unlike the view models around it.
            _ = builder.RegisterType<QuabeVia.Components.Community.Community>();

            // Request and accept invitation module
            _ = builder.RegisterType<QuabeVia.Components.RequestInvitation.ButtonConnectionManager>().As<QuabeVia.Components.RequestInvitation.IButtonConnectionManager>().SingleInstance();
            // One invitation service is shared by CommunityViewModel and
            // AcceptInvitationViewModel. Both therefore read the same Invitations collection,
            // including the newest-first sort that AcceptInvitationViewModel adds to its default
            // view.
            _ = builder.RegisterType<QuabeVia.Components.RequestInvitation.InvitationService>().As<QuabeVia.Components.RequestInvitation.IInvitationService>().SingleInstance();
            _ = builder.RegisterType<QuabeVia.Components.RequestInvitation.ButtonPositionViewModel>().As<QuabeVia.Components.RequestInvitation.IButtonPositionViewModel>().SingleInstance();
            _ = builder.RegisterType<QuabeVia.Components.RequestInvitation.CommunityContactService>().As<QuabeVia.Components.RequestInvitation.ICommunityContactService>().SingleInstance();

            // Connection Invite module
            _ = builder.RegisterType<QuabeVia.Components.Community.ConnectionInvite.CreateConnectionViewModel>().As<QuabeVia.Components.Community.ConnectionInvite.ICreateConnectionViewModel>().SingleInstance();
            // These intercom invite types live in the C9CallTypes.Intercom.Wpf namespace but are
            // registered here alongside the community view models.
            _ = builder.RegisterType<C9CallTypes.Intercom.Wpf.IntercomInvite.IntercomInviteService>().As<C9CallTypes.Intercom.Wpf.IntercomInvite.IIntercomInviteService>().SingleInstance();
            _ = builder.RegisterType<C9CallTypes.Intercom.Wpf.IntercomInvite.IntercomInviteViewModel>().As<C9CallTypes.Intercom.Wpf.IntercomInvite.IIntercomInviteViewModel>().SingleInstance();
            _ = builder.RegisterType<QuabeVia.Components.Community.ConnectionInvite.CreateConnectionViewModel>().As<QuabeVia.Components.Community.ConnectionInvite.ICreateConnectionViewModel>().SingleInstance();

            // Accept connection invite
            _ = builder.RegisterType<AcceptInvitationViewModel>().As<IAcceptInvitationViewModel>().SingleInstance();

            // Sip Dynamic Intercom button
            _ = builder.RegisterType<C9CallTypes.Intercom.Wpf.IntercomInvite.SipDynamicIntercomConfirmationViewModel>().As<C9CallTypes.Intercom.Wpf.IntercomInvite.ISipDynamicIntercomConfirmationViewModel>().SingleInstance();

            // My Connection module
            _ = builder.RegisterType<MyConnectionsViewModel>().As<IMyConnectionsViewModel>().SingleInstance();

            // Accept connection invite
            _ = builder.RegisterType<QuabeVia.Components.Community.ConnectionInvite.NewConnectionViewModel>().As<QuabeVia.Components.Community.ConnectionInvite.INewConnectionViewModel>().SingleInstance();
            // Like Community, this view is registered by its concrete type without SingleInstance,
            // while its view model above is shared.
            _ = builder.RegisterType<QuabeVia.Components.Community.ConnectionInvite.NewConnection>();

            // Update button module
            _ = builder.RegisterType<C9CallTypes.Intercom.Wpf.IntercomInvite.IntercomConfirmationViewModel>().As<C9CallTypes.Intercom.Wpf.IntercomInvite.IIntercomConfirmationViewModel>().SingleInstance();
            // This view is registered as one shared instance mapped to an interface, unlike the
            // two other views in this module.
            _ = builder.RegisterType<QuabeVia.Components.Community.ConnectionInvite.IntercomConfirmationView>().As<QuabeVia.Components.Community.ConnectionInvite.IIntercomConfirmationView>().SingleInstance();

            // Contact Module
            _ = builder.RegisterType<QuabeVia.Components.Community.Contacts.AddOrEditContactViewModel>().As<QuabeVia.Components.Community.Contacts.IAddOrEditContactViewModel>().SingleInstance();
        }
    }
}
