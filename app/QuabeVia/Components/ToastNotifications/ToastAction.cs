/*
 * Internal, so visible only in its own assembly, and None is 0, which makes it the default.
 */
namespace QuabeVia.Components.ToastNotifications
{
    internal enum ToastAction
    {
        None,
        AcceptCall,
        IgnoreCall,
        AcceptDialTone,
        SilenceDialTone,
        LogOffAccept,
        LogOffExtend
    }
}
