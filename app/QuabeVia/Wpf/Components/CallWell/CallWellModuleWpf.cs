/*
 * Binds five call well and dial pad types to their interfaces, each marked SingleInstance: the
 * dial pad strategy, the trader dial pad service, the button display service and two strategy
 * factories. None is marked AutoActivate, unlike the main, button pad and community view models
 * registered by the neighbouring modules.
 */
using C9CallTypes.CloudDialTone.Contracts;
using DrameNix.Common;
using DrameNix.Common.CallWell;
using DrameNix.Common.Services;
using DrameNix.Common.UserInterfaceControl;
using DrameNix.Contracts;
using QuabeVia.Components.CallWell;
using C9CallTypes.CloudDialTone.Contracts.Services;

namespace QuabeVia.Wpf.Components.CallWell
{
    public class CallWellModuleWpf : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<DialPadStrategy>().As<IDialPadStrategy>().SingleInstance();
            builder.RegisterType<TraderDialPadService>().As<ITraderDialPadService>().SingleInstance();
            builder.RegisterType<ButtonDisplayService>().As<IButtonDisplayService>().SingleInstance();
            builder.RegisterType<CallWellStrategyFactory>().As<ICallWellStrategyFactory>().SingleInstance();
            builder.RegisterType<CallWellDialPadButtonPadStrategyFactory>().As<ICallWellDialPadButtonPadStrategyFactory>().SingleInstance();
        }
    }
}
