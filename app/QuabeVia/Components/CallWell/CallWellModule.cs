/*
 * Registers the call well's dial pad service, button display service and both strategy factories
 * with the dependency builder, each mapped to its interface and shared as a single instance.
 */
using DrameNix.Common;
using DrameNix.Common.CallWell;

namespace QuabeVia.Components.CallWell
{
    public class CallWellModule : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<TraderDialPadService>().As<ITraderDialPadService>().SingleInstance();
            builder.RegisterType<ButtonDisplayService>().As<IButtonDisplayService>().SingleInstance();
            builder.RegisterType<CallWellStrategyFactory>().As<ICallWellStrategyFactory>().SingleInstance();
            builder.RegisterType<CallWellDialPadButtonPadStrategyFactory>().As<ICallWellDialPadButtonPadStrategyFactory>().SingleInstance();
        }
    }
}
