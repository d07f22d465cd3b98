/*
 * Wizard page template that supplies only a fixed title, overriding the base Title.
 */
using System.Diagnostics.CodeAnalysis;

namespace C9Theme.Wizards;

[ExcludeFromCodeCoverage]
public class DualHandsetWizardTemplate : WizardTemplateBase
{
    public override string Title => "Dalmemex - Multi-Channel Device Support";
}
