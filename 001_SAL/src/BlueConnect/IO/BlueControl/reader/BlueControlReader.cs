/*
 * Parses one raw BlueControl notification package. ReadPackage skips a three-byte preamble, reads
 * a two-byte type and a one-byte length, then passes the same stream to a handler chosen by type.
 * A new handler is built for each package with the shared IOCache, so data parsed from successive
 * packages lands in the same cache. The handler's ReadStream result is returned to the caller
 * unchanged.
 */
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;
using SAL.BlueConnect.IO.BlueControl.reader.Notifications;
using UTIL.Logging;

namespace SAL.BlueConnect.IO.BlueControl.reader
{
	internal class BlueControlReader
	{
		/// <summary>
		/// Passed to every handler; the reader itself never reads or writes it.
		/// </summary>
		private readonly IOCache _cache;

		public BlueControlReader(IOCache cache)
		{
			_cache = cache;
		}

		/// <summary>
		/// Needs the whole package in a seekable stream, because Position is set absolutely and the
		/// preamble bytes are never checked. Example: bytes xx xx xx 34 12 0A give type 0x1234,
		/// since BinaryReader reads little-endian. The length byte 0A is discarded, so handlers
		/// start at offset 6 and rely on their own counts or fixed sizes.
		/// </summary>
		public IOResponseState ReadPackage(RemoteDevice device, Stream notificationStream)
		{
			BlueControlNotificationType notificationType;
			var notification = BlueControlNotificationBase.Empty;
			
			//Skip Preamble
			notificationStream.Position = 3;
					
			// Not disposed here; disposing a BinaryReader would also close the stream the handler
			// reads next.
			var br = new BinaryReader(notificationStream);
			notificationType = (BlueControlNotificationType) br.ReadUInt16();
			br.ReadByte(); // Skip Package Length

			notification = CreateNotificationByType(notificationType);
			Log.Debug($"Notifcation: {notification}");
			return notification.ReadStream(device, notificationStream);
		}

		/// <summary>
		/// Several types share one handler class, for example the three that map to
		/// ErrorNotification. Chunked data types come in pairs: the bool argument is false for the
		/// data type and true for its _END type, and that handler returns this flag as its result.
		/// UNKNOWN, and any value without a case, get EmptyNotification.
		/// </summary>
		private BlueControlNotificationBase CreateNotificationByType(BlueControlNotificationType type)
		{
			switch (type)
			{
				case BlueControlNotificationType.INITAL_STARTUP_STARTED:
					return new InitialStartupStarted(type, _cache);

				case BlueControlNotificationType.ERROR:
					return new ErrorNotification(type, _cache);

				case BlueControlNotificationType.NOTIFICATION_ENABLED:
					return new EnabledNotification(type, _cache);

				case BlueControlNotificationType.PROPERTIES:
					return new PropertiesNotification(type, _cache, false);

				case BlueControlNotificationType.PROPERTIES_END:
					return new PropertiesNotification(type, _cache, true);

				case BlueControlNotificationType.READ_MENU_HISTORY:
					return new ServicePropertyHistoryNotification(type, _cache, false);

				case BlueControlNotificationType.READ_MENU_HISTORY_END:
					return new ServicePropertyHistoryNotification(type, _cache, true);

				case BlueControlNotificationType.PROPERTIES_ERROR:
					return new ErrorNotification(type, _cache);

				case BlueControlNotificationType.PROPERTIES_OK:
					return new EmptyNotification(type, _cache);
					
				case BlueControlNotificationType.PROTOCOL_ERROR:
					return new ErrorNotification(type, _cache);

				case BlueControlNotificationType.SEQUENCE_EVENT_ERROR:
					return new SequenceEventNotification(type, _cache);

				case BlueControlNotificationType.SEQUENCE_EVENT_OK:
					return new SequenceEventNotification(type, _cache);

				case BlueControlNotificationType.SERVICE_MAINTENANCE_STARTED:
					return new ServiceMaintenanceStarted(type, _cache);

				case BlueControlNotificationType.UUID_OK:
					return new EmptyNotification(type, _cache);

				case BlueControlNotificationType.SEQUENCE_EVENT_RUNNING:
					return new SequenceEventNotification(type, _cache);

				case BlueControlNotificationType.INITIAL_STARTUP_CONTINUED:
					return new ContinueNotification(type, _cache);

				case BlueControlNotificationType.SERVICE_MAINTENANCE_CONTINUED:
					return new ContinueNotification(type, _cache);

				case BlueControlNotificationType.UNKNOWN:
					return new EmptyNotification(type, _cache);

				case BlueControlNotificationType.SERVICE_MAINTENANCE_DATA:
					return new ServiceMaintenanceNotification(type, _cache, false);

				case BlueControlNotificationType.SERVICE_MAINTENANCE_DATA_END:
					return new ServiceMaintenanceNotification(type, _cache, true);

				case BlueControlNotificationType.SERVICE_FACTORY_RESET_DATA:
					return new FactoryResetNotification(type, _cache, false);

				case BlueControlNotificationType.SERVICE_FACTORY_RESET_DATA_END:
					return new FactoryResetNotification(type, _cache, true);

				case BlueControlNotificationType.SERVICE_DATA:
					return new ServiceNotification(type, _cache, false);

				case BlueControlNotificationType.SERVICE_DATA_END:
					return new ServiceNotification(type, _cache, true);

				case BlueControlNotificationType.SERVICE_ERROR_DATA:
					return new ServiceErrorNotification(type, _cache, false);

				case BlueControlNotificationType.SERVICE_ERROR_DATA_END:
					return new ServiceErrorNotification(type, _cache, true);

				case BlueControlNotificationType.INITIAL_STARTUP_FINISHED:
					return new EmptyNotification(type, _cache);

				case BlueControlNotificationType.SERVICE_MAINTENANCE_FINISHED:
					return new EmptyNotification(type, _cache);
				case BlueControlNotificationType.READ_DOP_NUMBER:
					return new ReadDOPNumber(type, _cache);
				case BlueControlNotificationType.SOFTWARE_VERSION:
					return new SoftwareVersionNotification(type, _cache);
				case BlueControlNotificationType.EENUMBER_BUILDGROUP_CONTROL_UNIT:
					return new SoftwareVersionNotification(type, _cache);
				case BlueControlNotificationType.SERIAL_NUMBER:
					// Uses the same handler and 25-byte length as SAP_MANUFACTURER_NUMBER. Both
					// write Cache.StringNotification, so whichever arrives later overwrites the
					// other.
					return new StringNotification(type, _cache, 25);
				case BlueControlNotificationType.DAILY_RIDES:
					return new DailyRidesNotification(type, _cache, false);
				case BlueControlNotificationType.DAILY_RIDES_END:
					return new DailyRidesNotification(type, _cache, true);
				case BlueControlNotificationType.EVENT_NOTIFY:
					return new EventNotification(type, _cache);
				case BlueControlNotificationType.EVENT_NOTIFY_SEQUENCE_NOK:
					return new SequenceEventNotification(type, _cache);
				case BlueControlNotificationType.EVENT_NOTIFY_SEQUENCE_OK:
					return new SequenceEventNotification(type, _cache);
				case BlueControlNotificationType.SIGNAL_ACKNOWLEDGE:
					return new EmptyNotification(type, _cache);
				case BlueControlNotificationType.SAP_MANUFACTURER_NUMBER:
					return new StringNotification(type, _cache, 25);
				default:
					return new EmptyNotification(type, _cache);
			}
		}
	}
}
