/*
 * Code-behind for the intercom invite view, whose constructor only loads the XAML-defined layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Prism.Events;
using Prism.Ioc;

namespace QuabeVia.Components.Community.ConnectionInvite;

[ExcludeFromCodeCoverage]
public partial class IntercomInviteView
{
    public IntercomInviteView()
    {
        InitializeComponent();
    }
}
