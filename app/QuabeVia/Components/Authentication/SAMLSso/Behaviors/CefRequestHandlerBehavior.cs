/*
 * Lets XAML bind a CefSharp RequestHandler onto the ChromiumWebBrowser this behavior is attached
 * to. The handler is copied to the browser in two places: when the bound value changes and when
 * the behavior attaches. As a result, the value reaches the browser whether the binding resolves
 * before or after attachment.
 */
using CefSharp;
using CefSharp.Handler;
using CefSharp.Wpf;
using System.Windows;
using System.Windows.Interactivity;

namespace QuabeVia.Components.Authentication.SAMLSso.Behaviors
{
    public class CefRequestHandlerBehavior : Behavior<ChromiumWebBrowser>
    {
        #region Dependency properties

        public static readonly DependencyProperty PropertyTypeProperty =
            DependencyProperty.Register(
                "RequestHandler",
                typeof(RequestHandler),
                typeof(CefRequestHandlerBehavior),
                new PropertyMetadata(
                    null,
                    PropertyChangedCallback
                    )
                );

        /// <summary>
        /// Runs on every value change; a sender that is not this behavior is ignored.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as CefRequestHandlerBehavior;
            if (behavior != null)
            {
                behavior.UpdateRequestHandlerValue(e.NewValue as RequestHandler);
            }
        }

        #endregion Dependency properties

        private void UpdateRequestHandlerValue(RequestHandler requestHandlerValue)
        {
            // Null is skipped, so clearing the binding leaves the browser's current handler in
            // place. Before attachment there is no browser yet, so the value waits for OnAttached.
            if (this.AssociatedObject != null && requestHandlerValue != null)
            {
                AssociatedObject.RequestHandler = requestHandlerValue;
            }
        }

        public RequestHandler RequestHandler
        {
            get { return (RequestHandler)GetValue(PropertyTypeProperty); }
            set { SetValue(PropertyTypeProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Applies a value that was bound before the browser was attached.
            UpdateRequestHandlerValue(RequestHandler);
        }
    }
}
