/*
 * Forwards login state updates to a context set through SetStateTracker, which must be called
 * first because every Publish call uses it. Each Publish returns the publisher so that calls can
 * be chained. WithBuilder<T> casts this same instance and throws InvalidCastException when it is
 * not a T.
 */
namespace QuabeVia.Components.Authentication.LoginServices.Context
{
	public class LoginStateContextPublisher : ILoginStateContextPublisher
	{
		public ILoginStateContext StateContext { get; private set; }

		public void SetStateTracker(ILoginStateContext stateContext)
		{
			StateContext = stateContext;
		}

		public virtual ILoginStateContextPublisher Publish(string displayMessage, bool isDisplayMessageError)
		{
			StateContext.SetDisplayMessage(displayMessage, isDisplayMessageError);
			return this;
		}

		public virtual ILoginStateContextPublisher Publish(LoginProgressState loginProgressState)
		{
			StateContext.SetLoginProgressState(loginProgressState);
			return this;
		}
		public virtual ILoginStateContextPublisher Publish(LoginSteps.LoginStatus loginStatus, bool append = false)
		{
			if (append)
			{
				// Append combines the values with XOR, so a status value that is already present
				// is removed rather than kept.
				StateContext.SetLoginStatus(StateContext.LoginStatus ^ loginStatus);
			}
			else
			{
				StateContext.SetLoginStatus(loginStatus);
			}
			return this;
		}

		public virtual ILoginStateContextPublisher WithBuilder()
		{
			return this;
		}

		public T WithBuilder<T>() where T : ILoginStateContextPublisher
		{
			return (T)WithBuilder();
		}

		public virtual void PublishAll()
		{
		}
	}
}
