/*
 * Immutable description of a BLE problem: a message and, when the user can act on it, an action
 * label and command. Value equality over these fields lets the view model skip raising a warning
 * identical to the current one.
 */
using Torvitec.Core;
using MvvmCross.Commands;
using System;
using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Bluetooth
{
	public class BleAvailabilityWarning : IEquatable<BleAvailabilityWarning>
	{
		public string Message { get; }

		public bool UserResolvable { get; }

		public string ResolveMessage { get; }

		public IMvxAsyncCommand ResolveCommand { get; }

		public BleAvailabilityWarning(string message)
		{
			Guard.NotNull(message, nameof(message));

			Message = message;
			// ResolveMessage and ResolveCommand stay null for this kind of warning.
			UserResolvable = false;
		}

		public BleAvailabilityWarning(string message, string resolveMessage, IMvxAsyncCommand resolveCommand)
		{
			Guard.NotNull(message, nameof(message));
			Guard.NotNull(resolveMessage, nameof(resolveMessage));
			Guard.NotNull(resolveCommand, nameof(resolveCommand));

			Message = message;
			ResolveMessage = resolveMessage;
			ResolveCommand = resolveCommand;
			UserResolvable = true;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as BleAvailabilityWarning);
		}

		public bool Equals(BleAvailabilityWarning other)
		{
			if (other == null)
			{
				return false;
			}

			// The command is compared by reference, so two warnings are equal only if they share
			// the same command instance.
			return Message == other.Message &&
				   ResolveMessage == other.ResolveMessage &&
				   ResolveCommand == other.ResolveCommand &&
				   UserResolvable == other.UserResolvable;
		}

		/// <summary>
		/// Handles null on the left side. A non-null x with a null y reaches Equals, which returns
		/// false.
		/// </summary>
		public static bool operator ==(BleAvailabilityWarning x, BleAvailabilityWarning y)
		{
			if (x is null)
			{
				if (y is null)
				{
					return true;
				}

				return false;
			}

			return x.Equals(y);
		}

		public static bool operator !=(BleAvailabilityWarning x, BleAvailabilityWarning y)
		{
			return !(x == y);
		}

		public override int GetHashCode()
		{
			// ResolveCommand is left out of the hash. Equal warnings still hash the same, because
			// they also have equal messages and the same flag.
			var hashCode = -568264445;
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Message);
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ResolveMessage);
			hashCode = hashCode * -1521134295 + UserResolvable.GetHashCode();
			return hashCode;
		}
	}
}
