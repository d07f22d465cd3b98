// Stands in for the non-generic IStateMachinePreconditionsGenerator, which no part holds: the base that
// IStateMachinePreconditionsGenerator<T, M> names; no caller uses a member of it.
namespace QuabeVia.Components.DialBoard.SoParsing
{
    public interface IStateMachinePreconditionsGenerator
    {
    }
}
