/*
 * Exercises the Prism pieces the app relies on: the community fly-out service resolved from a bare
 * Unity container, and the GlobalRelease event of the event aggregator. The fly-out tests show a
 * test view and view model through the service, then watch its PropertyChanged notices, view, view
 * model and close command. The event test subscribes once on the publisher's thread and once on a
 * background thread.
 */
using System.Collections.Generic;
using System.Threading;
using DrameNix.Common.Events;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using QuabeVia.Components.Community.FlyOut;
using Xunit;

namespace DrameNix.Tests.Prism
{
    public class PrismMechanismTests
    {
        public class FlyOutView
        {
        }

        /// <summary>
        /// Keeps the parameter the service hands to Load, so the test can see it arrived.
        /// </summary>
        public class FlyOutViewModel : ICommunityFlyOutViewModel
        {
            public object Loaded;

            public void Load(object parameter) => Loaded = parameter;
        }

        [Fact]
        public void TheFlyOutServiceBuiltByTheContainerRaisesPropertyChangedForWhatItShows()
        {
            // CommunityFlyOutService is not registered; Unity builds the concrete type on Resolve.
            var container = new UnityContainerExtension();
            var service = container.Resolve<CommunityFlyOutService>();
            var raised = new List<string>();
            service.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            service.ShowFlyOut(typeof(FlyOutView), typeof(FlyOutViewModel), "contact");

            Assert.Equal(new[] { "View", "ViewModel", "IsFlyOutShown" }, raised);
            Assert.IsType<FlyOutView>(service.View);
            Assert.Equal("contact", ((FlyOutViewModel)service.ViewModel).Loaded);
        }

        [Fact]
        public void TheCloseCommandRunsItsDelegateAndClearsTheFlyOut()
        {
            var service = new UnityContainerExtension().Resolve<CommunityFlyOutService>();
            service.ShowFlyOut(typeof(FlyOutView), typeof(FlyOutViewModel), null);

            Assert.True(service.CloseCommand.CanExecute(null));
            service.CloseCommand.Execute(null);

            Assert.False(service.IsFlyOutShown);
            Assert.Null(service.View);
            Assert.Null(service.ViewModel);
        }

        [Fact]
        public void AGlobalReleaseReachesItsSubscribersOnTheirThreads()
        {
            IEventAggregator aggregator = new EventAggregator();
            string onPublisher = null;
            string onBackground = null;
            using var received = new ManualResetEventSlim();
            // Without a thread option, Prism delivers on the publisher's thread, so this value is
            // set by the time Publish returns; the background subscriber runs on a pool thread,
            // hence the wait of up to five seconds.
            aggregator.GetEvent<GlobalRelease>().Subscribe(p => onPublisher = p);
            aggregator.GetEvent<GlobalRelease>().Subscribe(p => { onBackground = p; received.Set(); }, ThreadOption.BackgroundThread);

            aggregator.GetEvent<GlobalRelease>().Publish("desk 4");

            Assert.Equal("desk 4", onPublisher);
            Assert.True(received.Wait(5000));
            Assert.Equal("desk 4", onBackground);
        }
    }
}
