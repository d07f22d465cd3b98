/*
 * Contract with one asynchronous call that logs system information.
 */
using System.Threading.Tasks;

namespace DrameNix.Common.ErrorHandling
{
    public interface ISystemInfoLoggerService
    {
        Task LogSystemInfo();
    }
    }
