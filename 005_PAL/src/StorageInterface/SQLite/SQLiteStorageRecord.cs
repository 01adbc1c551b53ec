using PAL.StorageInterface.Interfaces;
using System;
using System.Collections.Generic;
using UTIL.Logging;


namespace PAL.StorageInterface.SQLite
{
	/// <summary>
	/// This record is a cache of all current column names and types in <see cref="SQLiteStorage"/> and may not match the real DB setup
	/// </summary>
	public class SQLiteStorageRecord : StorageRecord
	{
		/// <summary>
		/// Values are stored as given to Set; conversion happens only on read in Get.
		/// </summary>
		private IDictionary<string, object> _data;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:SQLiteStorageRecord"/> class
		/// </summary>
		/// <param name="table">The table this record gets created for</param>
		public SQLiteStorageRecord(StorageTable table) : base(table)
		{
			_data = new Dictionary<string, object>();
		}

		/// <summary>
		/// Gets the value with the specified key. If no value is found, null is returned 
		/// <param name="key">Key.</param>
		/// </summary>
		public override T Get<T>(string key)
		{
			// Any failed conversion or cast is logged at debug level and returns default(T), never
			// an exception.
			try
			{
				object obj = null;
				if (_data.TryGetValue(key, out obj))
				{

					if (typeof(T) == typeof(DateTime) && obj is DateTime) 
					{
						return (T) obj;
					}
					else if (typeof(T) == typeof(DateTime)) 
					{
						// A DateTime asked for from a non-DateTime value is parsed from its string
						// form using the current culture.
						return (T) (object) DateTime.Parse (obj.ToString ());
					}
					else if (typeof(T) == typeof(Guid) && obj is string)
					{
						return (T) (object) Guid.Parse(obj.ToString());
					}
					else if(typeof(T) == typeof(string)&& !(obj is string))
					{
						return (T) (object) obj.ToString();
					}else 
					{
						// A direct cast; a boxed int read as long, for example, throws and ends in
						// default(T).
						return (T)obj;
					}
				}
			}catch(Exception ex){Log.Debug(ex.Message.ToString ());return default(T);}
			return default(T);
		}

		/// <summary>
		/// Sets the key to value
		/// </summary>
		/// <returns>this</returns>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public override StorageRecord Set<T>(string key, T value)
		{
			// "id" is read-only, so it can only hold a value if it was present before, as in Copy.
			if (key == "id")
			{
        Log.Warn("Can not update Value! (The key 'id' can only be read)");
				return this;
			}

			// Keys not in the table are dropped with a warning, so the table schema must be known
			// first.
			if (Table.HasKey(key))
			{
				_data[key] = value;
			}
			else
			{
        Log.Warn("Can not update Value! (Table " + Table.Name + " has no Key " + key + ")");
			}
			return this;
		}

		/// <summary>
		/// Equals the specified compares records obj.
		/// </summary>
		/// <returns><c>true</c>, if records <c>equal</c> was compared, <c>false</c> otherwise.</returns>
		/// <param name="obj">Object.</param>
		public bool Equals(SQLiteStorageRecord obj)
		{
			// Compares only the "id" values; records without an id both read as default and
			// compare equal. A null argument throws.
			return obj.GetInt("id") == GetInt("id");
		}

		public SQLiteStorageRecord Copy()
		{
			// Shallow copy: the dictionary is new, but arrays and other reference values are
			// shared.
			return new SQLiteStorageRecord (Table) { 
				_data = new Dictionary<string, object>(this._data)
			}; 
		}
	}
}
