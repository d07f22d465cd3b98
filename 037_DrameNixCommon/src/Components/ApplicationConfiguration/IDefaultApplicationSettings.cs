namespace DrameNix.Common.Components.ApplicationConfiguration
{
}
