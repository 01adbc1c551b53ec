using System;
using System.ComponentModel;
using SAL.BlueConnect.API.Devices.Config;

namespace SAL.BlueConnect.API.Keys
{
	/// <summary>
	/// Base of every key of the key chain: identity, key material, owning device and state.
	/// A change of State raises PropertyChanged, so the key list can write the key back to storage.
	/// </summary>
	public abstract class AuthenticationKey : INotifyPropertyChanged
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private KeyState _state;

		/// <summary>
		/// Stands for "no key"; its Data is null.
		/// </summary>
		public static readonly AuthenticationKey Empty = new EmptyKey();

		public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };

		public KeyInfo KeyInfo { get; protected set; }

		public Guid Id { get; protected set; }

		public KeyType Type { get; protected set; }

		public ushort RootID { get; protected set; }

		public byte[] Data { get; protected set; }

		public DateTime Created { get; protected set; }

		public KeyState State
		{
			get { return _state; }
			set
			{
				if (_state == value) return;
				_state = value;
				PropertyChanged(this, new PropertyChangedEventArgs(nameof(State)));
			}
		}

		protected AuthenticationKey(KeyInfo keyInfo, DateTime creationDate, byte[] keyData, ushort rootId)
		{
			KeyInfo = keyInfo;
			Created = creationDate;
			Data = keyData;
			RootID = rootId;
		}

		protected AuthenticationKey(KeyInfo keyInfo, DateTime creationDate, byte[] keyData, KeyState keyState)
		{
			KeyInfo = keyInfo;
			Created = creationDate;
			Data = keyData;
			_state = keyState;
		}

		/// <summary>
		/// Seconds since 1970-01-01 UTC, as the device counts time; earlier dates give 0.
		/// </summary>
		public ulong GetUtcTimeStamp(DateTime dateTime)
		{
			return (ulong)Math.Max(0, (dateTime.ToUniversalTime() - Epoch).TotalSeconds);
		}

		/// <summary>
		/// True when the key's time window holds the time stamp and it is neither blocked, used nor
		/// of invalid signature.
		/// </summary>
		public bool IsValid(DateTime datetimeStamp)
		{
			KeyState state = KeyValidity(datetimeStamp);
			const KeyState refused = KeyState.KEY_BLOCKED_BY_ADMIN_BLOCK | KeyState.KEY_BLOCKED_ON_DEVICE | KeyState.KEY_USED | KeyState.KEY_SIGNATURE_INVALID;
			return state.HasFlag(KeyState.KEY_IS_VALID) && (state & refused) == 0;
		}

		/// <summary>
		/// Writes the key into the exchange format read back by CreateKeyFromSerialization.
		/// </summary>
		public KeyExchange ExportKey()
		{
			var exchange = new KeyExchange
			{
				KeyType = (int)Type,
				KeyId = Id.ToString(),
				CreationDate = Created,
				RootId = RootID,
				KeyData = Data,
				KeyState = (int)State
			};
			AddKeyPropertiesToJsonExchange(exchange);
			return exchange;
		}

		/// <summary>
		/// Builds the key an exchange describes; null for a key type with no class.
		/// </summary>
		public static AuthenticationKey CreateKeyFromSerialization(KeyInfo keyInfo, KeyExchange exchange)
		{
			Guid id = Guid.Parse(exchange.KeyId);
			KeyState state = (KeyState)exchange.KeyState;
			switch ((KeyType)exchange.KeyType)
			{
				case KeyType.ROOT_KEY:
					return new RootKey(keyInfo, id, exchange.CreationDate, exchange.KeyData, state);
				case KeyType.USER_KEY:
					return new UserKey(keyInfo, exchange.CreationDate, exchange.KeyData, id, exchange.ValidFrom, exchange.ValidUntil, state);
				case KeyType.ONE_TIME_KEY:
					return new OneTimeKey(keyInfo, exchange.CreationDate, exchange.KeyData, id, exchange.ValidFrom, exchange.ValidUntil, state);
				case KeyType.ROOT_ACCESS_KEY:
					return new RootAccessKey(keyInfo, exchange.CreationDate, exchange.KeyData, id, exchange.ValidFrom, exchange.ValidUntil, state);
				case KeyType.REGISTER_KEY:
					return new RegisterKey(keyInfo, id, exchange.CreationDate, exchange.KeyData, state);
				case KeyType.PUBLIC_REGISTRATION_KEY:
					return new PublicRegistrationKey(keyInfo, id, exchange.CreationDate, exchange.KeyData, state);
				case KeyType.ACCESS_CODE_KEY:
					return new AccessCodeKey(keyInfo, id, exchange.CreationDate, exchange.KeyData, state);
				default:
					return null;
			}
		}

		/// <summary>
		/// Valid from validFrom to validUntil, both included; a validUntil of DateTime.MinValue has no
		/// end (the device reads it as eight 0xFF bytes).
		/// </summary>
		protected bool CheckTimeStamps(DateTime validFrom, DateTime validUntil, DateTime datetimeStamp)
		{
			return validFrom <= datetimeStamp && (datetimeStamp <= validUntil || validUntil == DateTime.MinValue);
		}

		protected internal abstract byte[] GetBlockInformation();

		protected abstract void AddKeyPropertiesToJsonExchange(KeyExchange exchange);

		protected internal abstract KeyState KeyValidity(DateTime datetimeStamp);

		protected internal abstract bool TimeSpanValid(DateTime datetimeStamp);

		private class EmptyKey : AuthenticationKey
		{
			public EmptyKey() : base(new KeyInfo(), DateTime.MinValue, null, KeyState.KEY_IS_NOT_VALID)
			{
				Type = KeyType.UNKNOWN;
			}

			protected internal override byte[] GetBlockInformation() => new byte[0];

			protected override void AddKeyPropertiesToJsonExchange(KeyExchange exchange) { }

			protected internal override KeyState KeyValidity(DateTime datetimeStamp) => State;

			protected internal override bool TimeSpanValid(DateTime datetimeStamp) => false;
		}
	}
}
