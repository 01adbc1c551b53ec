/*
 * Records one setting change: the menu group number, the old and new short values, and when the
 * change happened. All four fields are readonly and set once in the DateTime constructor. The raw
 * constructor first decodes the uint timestamp with TorvitecDateTime, passing the last-month flag,
 * and then chains to it.
 */
using System;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using UTIL.Helper;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance
{
	/// <summary>
	/// Service property history.
	/// </summary>
	public class ServicePropertyHistory : IServicePropertyHistory
	{
		#region Private Members

		readonly byte _menuGroupNumber;
		readonly short _valueOld;
		readonly short _valueNew;
		readonly DateTime _timestamp;

		#endregion

		#region ctor

		public ServicePropertyHistory(byte menuGroupNumber, short valueOld, short valueNew, uint timestamp, bool isLastMonthError = false) : this(menuGroupNumber, valueOld, valueNew, TorvitecDateTime.FromTorvitecTimeStamp(timestamp, isLastMonthError)) { }

		public ServicePropertyHistory(byte menuGroupNumber, short valueOld, short valueNew, DateTime timestamp)
		{
			_menuGroupNumber = menuGroupNumber;
			_valueOld = valueOld;
			_valueNew = valueNew;
			_timestamp = timestamp;

		}

		#endregion

		#region Interface implementation IServicePropertyHistory

		public byte MenuGroupNumber
		{
			get { return _menuGroupNumber; }
		}

		public short ValueOld
		{
			get { return _valueOld; }
		}

		public short ValueNew
		{
			get { return _valueNew; }
		}

		public DateTime Timestamp
		{
			get { return _timestamp; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// String representation
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			// The labels are fixed German text. The timestamp uses DateTime's default ToString, so
			// its format follows the current culture.
			return "Menu: " + MenuGroupNumber.ToString() + " Alter Wert: " + ValueOld.ToString() + " Neuer Wert: " + ValueNew.ToString() + " Änderungsdatum: " + Timestamp.ToString();
		}

		#endregion
	}
}
