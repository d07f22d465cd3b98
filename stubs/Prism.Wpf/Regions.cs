// Stands in for the regions of the Prism.Wpf package (Prism.Regions): IRegionManager and RegionManager with the
// RegionName attached property. A region shows one view at a time in the ContentControl named for it, the first
// host of that name to be loaded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate);

        void RequestNavigate(string regionName, Uri source);
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        // The hosts named in the views and the view each region shows, shared by the region managers.
        private static readonly Dictionary<string, ContentControl> Hosts = new Dictionary<string, ContentControl>();
        private static readonly Dictionary<string, object> ActiveViews = new Dictionary<string, object>();

        private readonly IContainerProvider _container;
        private readonly Dictionary<string, List<object>> _views = new Dictionary<string, List<object>>();

        public RegionManager(IContainerProvider container)
        {
            _container = container;
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ContentControl host) || !(e.NewValue is string name))
                return;

            // As in Prism, the region is created once its host is loaded, and a region already created keeps
            // its host: a host that is never shown takes no region.
            host.Loaded += (sender, args) =>
            {
                if (Hosts.ContainsKey(name))
                    return;

                Hosts[name] = host;
                if (ActiveViews.TryGetValue(name, out var view))
                    host.Content = view;
            };
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate)
        {
            AddView(regionName, getContentDelegate());
            return this;
        }

        public void RequestNavigate(string regionName, Uri source)
        {
            var target = source.OriginalString;
            var views = ViewsOf(regionName);
            // A view already in the region whose type is named so is shown again; else one is built from the
            // registration made for navigation under that name.
            var view = views.FirstOrDefault(v => v.GetType().Name == target || v.GetType().FullName == target);
            if (view == null)
            {
                view = _container.Resolve(typeof(object), target);
                views.Add(view);
            }

            Activate(regionName, view);
        }

        private void AddView(string regionName, object view)
        {
            var views = ViewsOf(regionName);
            views.Add(view);
            // The first view in a region is the one it shows.
            if (views.Count == 1)
                Activate(regionName, view);
        }

        private List<object> ViewsOf(string regionName)
        {
            if (!_views.TryGetValue(regionName, out var views))
            {
                views = new List<object>();
                _views[regionName] = views;
            }

            return views;
        }

        private static void Activate(string regionName, object view)
        {
            ActiveViews[regionName] = view;
            if (Hosts.TryGetValue(regionName, out var host))
                host.Content = view;
        }
    }
}
