/*
 * Keeps the current authorization context, starting with an anonymous one, and raises
 * CurrentContextChanged when it is replaced or when it reports a change. Contexts created here
 * call back through NotifyChanged and NotifyDisposed, and the disposal of any context swaps in a
 * fresh anonymous context.
 */
using System;

namespace Torvitec.BlueControl.Core.Authorization
{
	public class AuthorizationService : IAuthorizationService, IAuthorizationContextOwner
	{
		public event EventHandler<AuthorizationContextEventArgs> CurrentContextChanged;

		private IAuthorizationContext _currentContext;
		public IAuthorizationContext CurrentContext
		{
			get => _currentContext;
			private set
			{
				// Reference comparison, so only a different instance raises the event.
				if (!ReferenceEquals(_currentContext, value))
				{
					_currentContext = value;
					RaiseCurrentContextChanged();
				}
			}
		}

		public AuthorizationService()
		{
			// The field is set directly, so no event fires during construction.
			_currentContext = NewAnonymousAuthorizationContext();
		}

		private IAuthorizationContext NewAnonymousAuthorizationContext()
		{
			return new AnonymousAuthorizationContext(this);
		}

		public void NotifyChanged(IAuthorizationContext context)
		{
			// Changes reported by a context that is no longer current are ignored.
			if (ReferenceEquals(_currentContext, context))
			{
				RaiseCurrentContextChanged();
			}
		}

		public void NotifyDisposed(IAuthorizationContext context)
		{
			CurrentContext = NewAnonymousAuthorizationContext();
		}

		private void RaiseCurrentContextChanged()
		{
			CurrentContextChanged?.Invoke(this, new AuthorizationContextEventArgs(_currentContext));
		}
	}
}
