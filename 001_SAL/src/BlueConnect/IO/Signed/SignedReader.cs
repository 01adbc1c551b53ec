/*
 * Parses one incoming signed package. It reads a 12-byte header (an eight-byte challenge, a
 * two-byte notification type and a two-byte length) and stores the challenge in the IOCache. It
 * then picks a notification class for the type and lets that class read the rest of the stream.
 * The IOResponseState returned comes entirely from that notification's ReadStream, and every
 * notification gets the same cache instance.
 */
using System;
using System.IO;
using SAL.BlueConnect.Cache;
using SAL.BlueConnect.IO.Signed.reader.Notifications;
using UTIL.Logging;

namespace SAL.BlueConnect.IO.Signed {
    class SignedReader {

        /// <summary>
        /// This is the cache of the SignedIO that created this reader, and it is passed into every
        /// notification built here.
        /// </summary>
        private readonly IOCache cache;

        public SignedReader( IOCache cache ) {
            this.cache = cache;
        }

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event EventHandler<SignedNotificationEventArgs> OnNotificationRead = (a, b) => { };
        public event EventHandler OnNotificationReadFailed = (a, b) => { };

        /// <summary>
        /// Reading starts at the stream's current position: this method takes the header and the
        /// notification reads the payload after it. ReadUInt16 throws EndOfStreamException if the
        /// stream ends inside the type or length field.
        /// </summary>
        public IOResponseState ReadPackage( PAL.RemoteDevices.RemoteDevice device, Stream notificationStream ) {
            byte[] challenge;
            SignedNotificationType type;

            var notification = SignedNotificationBase.Empty;
            var br = new BinaryReader( notificationStream );

            // READ CHALLENGE
            challenge = br.ReadBytes( 8 );

            // READ TYPE
            type = (SignedNotificationType) br.ReadUInt16();
            // The length value is discarded; each notification class decides how many payload
            // bytes it reads.
            br.ReadUInt16(); // skip length

            // The challenge is stored before the type is examined, so even an unknown type
            // replaces the cached challenge.
            cache.Challenge = challenge;

            notification = CreateNotificationByType( type );
            Log.Debug( $"Notifcation: {notification}" );

            // The BinaryReader is not disposed, which leaves notificationStream open for
            // ReadStream to use.
            return notification.ReadStream( device, notificationStream );
        }

        /// <summary>
        /// Maps each notification type to the class that parses its payload. Most constructors take
        /// (type, cache[, flag]), but NamesList, PropertyListItem and SignatureNotification take
        /// (cache, flag, type), so check the argument order when adding a case.
        /// </summary>
        private SignedNotificationBase CreateNotificationByType( SignedNotificationType type ) {

            switch ( type ) {
                case SignedNotificationType.GATE_STATE:
                    return new StatusInfoNotification( SignedNotificationType.GATE_STATE, cache );
                case SignedNotificationType.ROOT_KEY:
                    return new RootKeyNotification( SignedNotificationType.ROOT_KEY, cache );
                case SignedNotificationType.CLOCK_DATA:
                    // The flag separates the two clock formats: false for CLOCK_DATA, true for
                    // CLOCKDATA_TIMEZONE.
                    return new DeviceTimeNotification ( SignedNotificationType.CLOCK_DATA, cache, false );

                case SignedNotificationType.ENABLED:
                    return new EnabledNotification( SignedNotificationType.ENABLED, cache );
                case SignedNotificationType.REQUEST_CLOCK:
                    return new RequestClockNotification( SignedNotificationType.REQUEST_CLOCK, cache );
                case SignedNotificationType.LOG:
                    return new LogEntryNotification( SignedNotificationType.LOG, cache, false );
                case SignedNotificationType.LOG_END:
                    // LOG_END, FACTORY_RESET, PROPERTY_ACCEPTED and ROOT_REGISTRATION_POSSIBLE all
                    // map to EmptyNotification, each keeping its own type.
                    return new EmptyNotification( SignedNotificationType.LOG_END, cache );
                case SignedNotificationType.BLOCK_ROOT:
                    // All three block types share BlockKeyNotification, which receives the
                    // specific type it was read with.
                    return new BlockKeyNotification( SignedNotificationType.BLOCK_ROOT, cache );
                case SignedNotificationType.BLOCK_USER:
                    return new BlockKeyNotification( SignedNotificationType.BLOCK_USER, cache );
                case SignedNotificationType.BLOCK_OTK:
                    return new BlockKeyNotification( type, cache );
                case SignedNotificationType.BLOCK_LIST:
                    // Paged lists come in pairs: the plain type passes false and its _END type
                    // passes true. Names, properties, signatures, service data and service errors
                    // follow the same pattern.
                    return new BlockListNotification( SignedNotificationType.BLOCK_LIST, cache, false );
                case SignedNotificationType.BLOCK_LIST_END:
                    return new BlockListNotification( SignedNotificationType.BLOCK_LIST_END, cache, true );
                case SignedNotificationType.NAMES_LIST:
                    return new NamesList( cache, false, type );
                case SignedNotificationType.NAMES_LIST_END:
                    return new NamesList( cache, true, type );
                case SignedNotificationType.FACTORY_RESET:
                    return new EmptyNotification( type, cache );
                case SignedNotificationType.SOFTWARE_VERSION:
                    return new DeviceSoftwareNotification( type, cache );
                case SignedNotificationType.UNKNOWN_ACTION:
                    // Thirteen types map to ErrorNotification, each keeping its own value:
                    // UNKNOWN_ACTION, MAX_USER, INTERNAL_ERROR, FAILED, ADMIN_INVALID,
                    // USER_OR_OTK_INVALID, SECURITY_ERROR, TIME_EXPIRED, TIME_INVALID,
                    // OTK_BLOCKLIST_FULL, PROPERTIES_INVALID, IMPULS_INVALID_CLOCK and
                    // TIMEZONE_NOK.
                    return new ErrorNotification( type, cache );
                case SignedNotificationType.MAX_USER:
                    return new ErrorNotification( type, cache );
                case SignedNotificationType.INTERNAL_ERROR:
                    return new ErrorNotification( type, cache );
                case SignedNotificationType.FAILED:
                    return new ErrorNotification( type, cache );
                case SignedNotificationType.ADMIN_INVALID:
                    return new ErrorNotification( type, cache );
                case SignedNotificationType.USER_OR_OTK_INVALID:
                    return new ErrorNotification( type, cache );
                case SignedNotificationType.SECURITY_ERROR:
                    return new ErrorNotification( type, cache );
                case SignedNotificationType.TIME_EXPIRED:
                    return new ErrorNotification( type, cache );
                case SignedNotificationType.TIME_INVALID:
                    return new ErrorNotification( type, cache );
                case SignedNotificationType.OTK_BLOCKLIST_FULL:
                    return new ErrorNotification( type, cache );
                case SignedNotificationType.PROPERTIES_LIST:
                    return new PropertyListItem( cache, false, type );
                case SignedNotificationType.PROPERTIES_LIST_END:
                    return new PropertyListItem( cache, true, type );
                case SignedNotificationType.PROPERTY_ACCEPTED:
                    return new EmptyNotification( type, cache );
                case SignedNotificationType.PROPERTIES_INVALID:
                    return new ErrorNotification( type, cache );
                case SignedNotificationType.ROOT_REGISTRATION_POSSIBLE:
                    return new EmptyNotification( type, cache );
                case SignedNotificationType.IMPULS_INVALID_CLOCK:
                    return new ErrorNotification( type, cache );
                case SignedNotificationType.SIGNATURE:
                    return new SignatureNotification( cache, false, type );
                case SignedNotificationType.SIGNATURE_END:
                    return new SignatureNotification( cache, true, type );
                case SignedNotificationType.SERVICE_DATA:
                    return new ServiceNotification( type, cache, false );
                case SignedNotificationType.SERVICE_DATA_END:
                    return new ServiceNotification( type, cache, true );
                case SignedNotificationType.SERVICE_ERROR:
                    return new ServiceErrorNotification( type, cache, false );
                case SignedNotificationType.SERVICE_ERROR_END:
                    return new ServiceErrorNotification( type, cache, true );
                case SignedNotificationType.SOFTWARE_VERSION_DISPLAY:
                    // The display and control unit software versions share SoftwareVersionEE, and
                    // the two production data types share ProductionDataNotification; the type
                    // passed in keeps them distinct.
                    return new SoftwareVersionEE( type, cache );
                case SignedNotificationType.SOFTWARE_VERSION_CONTROL_UNIT:
                    return new SoftwareVersionEE( type, cache );
                case SignedNotificationType.PRODUCTION_DATA_CONTROL_UNIT:
                    return new ProductionDataNotification( type, cache );
                case SignedNotificationType.PRODUCTION_DATA_DISPLAY:
                    return new ProductionDataNotification( type, cache );
                case SignedNotificationType.TIMEZONE_NOK:
                    return new ErrorNotification( type, cache );
                case SignedNotificationType.CLOCKDATA_TIMEZONE:
                    return new DeviceTimeNotification( type, cache, true );
                default: // unknown notification
                    // The cast of the raw ushort accepts any number, so values with no case end up
                    // here and get the shared Empty instance.
                    return SignedNotificationBase.Empty;
            }
        }
    }
}
