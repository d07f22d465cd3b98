/*
 * Plain settings holder for one filter, whose type starts as PEAK and whose enable flag starts
 * false.
 */
using MineTra.Contracts;

namespace MineTra.Components.NativeAppBridge
{
    public class C9FilterParams
    {
        public C9FilterType type = C9FilterType.PEAK;
        public bool enable;
        public double fc;
        public double gaindB;
        public double Q;
    }
}
