/*
 * A closable main view that can also close its open interfaces.
 */
using DrameNix.Common.Controls.Dialog;

namespace DrameNix.Common.Wpf.Components
{
    public interface ICloseableMainView : IClosable
    {
        void CloseOpenInterfaces();
    }
}
