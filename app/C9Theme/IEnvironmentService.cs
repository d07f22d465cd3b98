// Stands in for IEnvironmentService, which no part holds: the environment the program runs
// against and the diagnose switch, as EnvironmentService and its callers use them.
namespace C9Theme
{
    public interface IEnvironmentService
    {
        Env Environment { get; }

        bool ShowDiagnose { get; set; }
    }
}
