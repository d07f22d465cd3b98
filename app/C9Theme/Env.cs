// Stands in for Env, which no part holds: the environments that EnvironmentService and its
// callers name.
namespace C9Theme
{
    public enum Env
    {
        Product,
        Prod,
        Prod15,
        Prod16,
        Staging,
        Release,
        Demo,
        Development,
        Dev,
        Qa,
        QA
    }
}
