// Stand-in for CefSharp.Wpf.ChromiumWebBrowser (package CefSharp.Wpf): a WPF control with the
// Address and RequestHandler that the sign-in pages set. It shows nothing and loads nothing.
using System;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IWebBrowser, IDisposable
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            nameof(Address), typeof(string), typeof(ChromiumWebBrowser), new PropertyMetadata(null));

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public IRequestHandler RequestHandler { get; set; }

        public void Dispose()
        {
        }
    }
}
