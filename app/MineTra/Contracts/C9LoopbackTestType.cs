namespace MineTra.Contracts
{
    public enum C9LoopbackTestType
    {
        /// <summary>
        /// C9_ConnectionOnly is 0, the default when no test type is set.
        /// </summary>
        C9_ConnectionOnly,
        C9_FullQos,

        // Added from the callers: the two tests under the names the loopback test uses.
        EstablishConnection = C9_ConnectionOnly,
        ProcessQosTest = C9_FullQos
    }
}
