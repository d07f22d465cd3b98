/*
 * Holds the current environment and a diagnostics flag as bindable properties that raise change
 * notifications through Prism's SetProperty. Each new instance starts in Env.Product and registers
 * itself as the static Default, so ReadonlyEnv reads whichever instance was constructed last.
 */
using System.Diagnostics.CodeAnalysis;
using DrameNix.Common.Components;
using Prism.Mvvm;

namespace C9Theme
{
    [ExcludeFromCodeCoverage]
    public class EnvironmentService : BindableBase, IEnvironmentService
    {
        private Env _environment;
        private bool _showDiagnose;
        public EnvironmentService()
        {
            _environment = Env.Product;
            Default = this;
        }
        public static IEnvironmentService Default { get; set; }
        public static Env ReadonlyEnv => Default.Environment;

        public Env Environment 
        {
            get => _environment;
            set => SetProperty(ref _environment, value);
        }

        public bool ShowDiagnose
        {
            get => _showDiagnose;
            set => SetProperty(ref _showDiagnose, value);
        }
    }
}
