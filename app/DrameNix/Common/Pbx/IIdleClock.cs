/*
 * Clock with Start and Stop plus a readable CurrentTime.
 */
using System;

namespace DrameNix.Common.Pbx
{
    public interface IIdleClock
    {
        void Start();
        void Stop();
        DateTime CurrentTime { get; }
    }
}
