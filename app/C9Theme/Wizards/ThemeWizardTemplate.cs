/*
 * Wizard page template that supplies only a fixed title, overriding the base Title.
 */
using System.Diagnostics.CodeAnalysis;

namespace C9Theme.Wizards;

[ExcludeFromCodeCoverage]
public class ThemeWizardTemplate : WizardTemplateBase
{
    public override string Title => "Dalmemex - Please Choose your Theme";
}
