/*
 * Holds an in-memory set of granted entitlements for a context that starts with none, and reports
 * each real change to its owner. Grant and Revoke call NotifyChanged only when the set actually
 * changed, so granting the same entitlement twice notifies once. Dispose clears the set and then
 * calls NotifyDisposed once. After Dispose, every call except a second Dispose throws
 * ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using Torvitec.Core;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Authorization
{
	public sealed class AnonymousAuthorizationContext : IAuthorizationContext, IDisposable
	{
		private readonly IAuthorizationContextOwner _owner;
		private bool _disposed;
		/// <summary>
		/// Every read and write of this set takes a lock on the set itself.
		/// </summary>
		private readonly ISet<IAuthorizationEntitlement> _grantedPermissions = new HashSet<IAuthorizationEntitlement>();

		public AnonymousAuthorizationContext(IAuthorizationContextOwner owner)
		{
			Guard.NotNull(owner, nameof(owner));
			_owner = owner;
		}

		public bool IsGranted(IAuthorizationEntitlement permission)
		{
			EnsureNotDisposed();
			lock (_grantedPermissions)
			{
				return _grantedPermissions.Contains(permission);
			}
		}

		public Task Grant(IAuthorizationEntitlement permission)
		{
			EnsureNotDisposed();
			bool granted;
			lock (_grantedPermissions)
			{
				granted = _grantedPermissions.Add(permission);
			}

			// The owner is notified after the lock is released, so its handlers never run while
			// the set is locked.
			if (granted)
			{
				_owner.NotifyChanged(this);
			}
			return Task.CompletedTask;
		}

		public Task Revoke(IAuthorizationEntitlement permission)
		{
			EnsureNotDisposed();
			bool changed;
			lock (_grantedPermissions)
			{
				changed = _grantedPermissions.Remove(permission);
			}
			if (changed)
			{
				_owner.NotifyChanged(this);
			}
			return Task.CompletedTask;
		}

		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}
			// The flag is set before clearing, so a repeated Dispose returns early and the owner
			// hears of the disposal only once.
			_disposed = true;
			lock (_grantedPermissions)
			{
				_grantedPermissions.Clear();
			}
			_owner.NotifyDisposed(this);
		}

		private void EnsureNotDisposed()
		{
			if (_disposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
		}
	}
}
