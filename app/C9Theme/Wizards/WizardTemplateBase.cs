// Stands in for WizardTemplateBase, which no part holds: the bindable base of the wizard page
// templates, each with its title.
using Prism.Mvvm;

namespace C9Theme.Wizards;

public abstract class WizardTemplateBase : BindableBase
{
    public abstract string Title { get; }
}
