/*
 * Chooses the login strategy from every ILoginStrategy registered in the container. The first one
 * whose CanHandleLogin accepts the configured SymphonyHost wins; when none does, the registration
 * named "LoginStrategyDefault" is resolved.
 */
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.NetStandard;
using Prism.Ioc;
using System.Linq;
using Unity;

namespace QuabeVia.Components.Authentication.LoginServices.Strategy
{
	public class LoginFactory : ILoginFactory
	{
		private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
		private readonly IContainerProvider _containerProvider;

		public LoginFactory(IApplicationSettingsCacheService applicationSettingsCacheService, IContainerProvider containerProvider)
		{
			_applicationSettingsCacheService = applicationSettingsCacheService;
			_containerProvider = containerProvider;
		}

		public ILoginStrategy GetLoginStrategy()
		{
			// Candidates are tried in ResolveAll order, so that order breaks ties when several
			// strategies accept the host.
			var strategy = _containerProvider.GetContainer().ResolveAll<ILoginStrategy>()
				.FirstOrDefault(s =>
					s.CanHandleLogin(new LoginParameters(_applicationSettingsCacheService.ApplicationParameters
						.SymphonyHost)));

			return strategy ?? _containerProvider.GetContainer().Resolve<ILoginStrategy>("LoginStrategyDefault");
		}
	}
}
