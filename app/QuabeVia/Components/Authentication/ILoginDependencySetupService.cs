using DrameNix.Common;

namespace QuabeVia.Components.Authentication
{
	/// <summary>
	/// Calling Setup(builder) from the LoginViewModel constructor) because at LoginViewModel:
	/// -Component module is not yet loaded, so view model has no access to DB.
	/// -Class does not override navigateTo, so navigate-away does not even prompt the user.  (again portal is using this so we have to keep that compatibility)
	/// </summary>
	public interface ILoginDependencySetupService
	{
		/// <summary>
		/// Setup registers dependencies before the component module loads.
		/// </summary>
		void Setup(C9DependencyBuilderHost builder);
		void Navigate();
	}
}
