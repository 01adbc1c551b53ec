/*
 * Defines the common base for parsed BlueControl notifications: each one carries its type and the
 * shared IOCache it writes into, and a small header record pairs a type with a length. Subclasses
 * implement ReadStream, which BlueControlReader calls after it has consumed the header bytes.
 */
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;

namespace SAL.BlueConnect.IO.BlueControl.reader
{
	internal abstract class BlueControlNotificationBase
	{
		/// <summary>
		/// Shared placeholder whose ReadStream reads nothing from the stream and returns a state
		/// built from true.
		/// </summary>
		public static readonly BlueControlNotificationBase Empty = new DummyNotification();

		private class DummyNotification : BlueControlNotificationBase
		{
			public DummyNotification() : base(BlueControlNotificationType.UNKNOWN, null)
			{
			}

			internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
			{
				return new IOResponseState(true);
			}
		}

		protected BlueControlNotificationBase(BlueControlNotificationType type, IOCache cache)
		{
			Type = type;
			Cache = cache;
		}

		public BlueControlNotificationType Type { get; private set; }

		protected IOCache Cache { get; private set; }

		internal abstract IOResponseState ReadStream(RemoteDevice device, Stream stream);
	}

	internal class BluecontrolNotificationHeader
	{
		public static BluecontrolNotificationHeader Empty = new BluecontrolNotificationHeader()
		{
			Type = BlueControlNotificationType.UNKNOWN,
			Length = 0
		};

		public BlueControlNotificationType Type;
		public byte Length;
	}
}
