/*
 * Parses the text of a registration QR code into a serial number, the product class as hex text, a
 * registration key and, from version 3 on, a customer ID. The first two characters give the format
 * version in hex. ParseDeviceData dispatches to one parser per version, and each parser reads
 * fixed-width fields by advancing a position index. A parser stops early and leaves later
 * properties unset when the text is too short. Non-numeric fields make the Parse calls throw.
 */
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.Info;
using System;
using System.Text;
using System.Globalization;

namespace SAL.BlueConnect.API.Devices.Register
{
	/// <summary>
	/// Register device data.
	/// </summary>
	public class RegisterDeviceData : IRegisterDeviceData
	{
		byte[] _qrCodeBytes;
		string _qrCodeContent;

		internal RegisterDeviceData(string data)
		{
			// Created before parsing because versions 2 to 4 write ProductClass, ProductID and
			// SerialNo into this existing instance.
			SerialNumber = new SerialNumber();
			ParseDeviceData(data);
		}

		#region Public methods

		public SerialNumber SerialNumber { get; set; }
		public string DeviceProductClassInHex { get; private set; }
		public string RegistrationKey { get; private set; }
		public CustomerID CustomerID { get; private set; }

		/// <summary>
		/// Public, so it can run again on the same object. Properties that a later call does not
		/// reach keep their earlier values.
		/// </summary>
		public void ParseDeviceData(string data)
		{
			if (data == null)
				return;

			_qrCodeContent = data;
			_qrCodeBytes = Encoding.ASCII.GetBytes(data);

			// At least three characters are needed before the version field is read.
			if (_qrCodeBytes.Length == 0 || _qrCodeContent.Length <= 2)
				return;

			// Check version
			switch (int.Parse(data.Substring(0, 2), NumberStyles.HexNumber))
			{
				case 1:
					ParseDataForVersion1();
					break;
				case 2:
					ParseDataForVersion2();
					break;
				case 3:
					ParseDataForVersion3();
					break;
				case 4:
					ParseDataForVersion4();
					break;
			}


		}

		#endregion  // Public methods

		#region Private methods

		/// <summary>
		/// Parses QR code data of version 1: product class in hex, serial number fragments and registration key.
		/// </summary>
		void ParseDataForVersion1()
		{
			// The product class text occupies characters 2 to 5, so serial data starts at index 6.
			var offsetPos = 4;

			// The text needs at least seven characters before the four-character product field is
			// read.
			if (_qrCodeContent.Length <= 2 + offsetPos)
				return;

			int pos = 2 + offsetPos;

			// Duplicated code begin >>> ParseDataForVersion1 + ParseDataForVersion2 + QrCodeVersion1
			DeviceProductClassInHex = _qrCodeContent.Substring(2, offsetPos);

			// Version 1 fills the object from SerialNumber.Empty and assigns it only after all
			// fragments parse. A short text therefore updates DeviceProductClassInHex but not
			// SerialNumber.
			var devSn = SerialNumber.Empty;
			devSn.ProductClass = (byte)int.Parse(DeviceProductClassInHex.Substring(0, 2), NumberStyles.HexNumber);
			devSn.ProductID = (byte)int.Parse(DeviceProductClassInHex.Substring(2), NumberStyles.HexNumber);

			// The four decimal fragments take 14 characters, so at least 21 are needed, which
			// leaves at least one for the key.
			if (_qrCodeContent.Length <= pos + 9 + 5)
				return;

			var firstFragmentOfSn = ushort.Parse(_qrCodeContent.Substring(pos, 3)); pos += 3;
			var secondFragmentOfSn = ushort.Parse(_qrCodeContent.Substring(pos, 2)); pos += 2;
			var thirdFragmentOfSn = ushort.Parse(_qrCodeContent.Substring(pos, 2)); pos += 2;
			var fourthFragmentOfSn = uint.Parse(_qrCodeContent.Substring(pos, 7)); pos += 7;

			// Concat shifts by the digit count of each fragment's value. For example, 123, 45, 67
			// and 1234567 give 12345671234567. A fragment with leading zeros adds fewer digits
			// than the characters it occupies.
			devSn.SerialNo = firstFragmentOfSn;
			devSn.SerialNo = Concat(devSn.SerialNo, secondFragmentOfSn);
			devSn.SerialNo = Concat(devSn.SerialNo, thirdFragmentOfSn);
			devSn.SerialNo = Concat(devSn.SerialNo, fourthFragmentOfSn);
			SerialNumber = devSn;
			// <<< ParseDataForVersion1 + ParseDataForVersion2 + QrCodeVersion1 Ende.

			RegistrationKey = _qrCodeContent.Substring(pos);
		}

		/// <summary>
		/// Parses QR code data of version 2: product class in hex, serial number fragments and registration key.
		/// </summary>
		void ParseDataForVersion2()
		{

			// Serves as the width of the two short fragments, so this version reads them as two
			// digits each.
			var qrCodeVersion = 2;
			var offsetPos = 4;

			if (_qrCodeContent.Length <= 2 + offsetPos)
				return;

			int pos = 2 + offsetPos;

			// Duplicated code begin >>> ParseDataForVersion1 + ParseDataForVersion2 + QrCodeVersion1
			DeviceProductClassInHex = _qrCodeContent.Substring(2, offsetPos);
			// Product class and ID are written to the existing SerialNumber even when the text
			// turns out too short for the serial fragments.
			SerialNumber.ProductClass = (byte)int.Parse(DeviceProductClassInHex.Substring(0, 2), NumberStyles.HexNumber);
			SerialNumber.ProductID = (byte)int.Parse(DeviceProductClassInHex.Substring(2), NumberStyles.HexNumber);

			// Fragments of 7, 2, 2, 5 and 7 digits take 23 characters, so at least 30 are needed.
			if (_qrCodeContent.Length <= pos + 9 + 14)
				return;

			var txtSerialNo = uint.Parse(_qrCodeContent.Substring(pos, 7)); pos += 7;
			var firstFragmentOfSn = ushort.Parse(_qrCodeContent.Substring(pos, qrCodeVersion)); pos += qrCodeVersion;
			var secondFragmentOfSn = ushort.Parse(_qrCodeContent.Substring(pos, qrCodeVersion)); pos += qrCodeVersion;
			var thirdFragmentOfSn = uint.Parse(_qrCodeContent.Substring(pos, 5)); pos += 5;
			var fourthFragmentOfSn = uint.Parse(_qrCodeContent.Substring(pos, 7)); pos += 7;


			// Only the low byte of the seven-digit number is kept, so 300 becomes 44.
			var firstDevSerialFragment = (byte)(txtSerialNo & 0xff);
			SerialNumber.SerialNo = firstDevSerialFragment;
			// Fixed widths keep leading zeros. For example, 44 followed by 12, 34, 00056 and
			// 0000789 gives 441234000560000789.
			SerialNumber.SerialNo = ConcatForQrVersion2(SerialNumber.SerialNo, firstFragmentOfSn, 2);
			SerialNumber.SerialNo = ConcatForQrVersion2(SerialNumber.SerialNo, secondFragmentOfSn, 2);
			SerialNumber.SerialNo = ConcatForQrVersion2(SerialNumber.SerialNo, thirdFragmentOfSn, 5);
			SerialNumber.SerialNo = ConcatForQrVersion2(SerialNumber.SerialNo, fourthFragmentOfSn, 7);

			// <<< ParseDataForVersion1 + ParseDataForVersion2 + QrCodeVersion1 Ende.

			RegistrationKey = _qrCodeContent.Substring(pos);
		}

		/// <summary>
		/// Parses QR code data of version 3: product class in hex, serial number fragments, customer ID and registration key.
		/// </summary>
		void ParseDataForVersion3()
		{
			// The width here is qrCodeVersion - 1, again two digits, so the serial layout matches
			// version 2.
			var qrCodeVersion = 3;
			var offsetPos = 4;

			if (_qrCodeContent.Length <= 2 + offsetPos)
				return;

			int pos = 2 + offsetPos;

			// Duplicated code begin >>> ParseDataForVersion1 + ParseDataForVersion2 + QrCodeVersion1
			DeviceProductClassInHex = _qrCodeContent.Substring(2, offsetPos);
			SerialNumber.ProductClass = (byte)int.Parse(DeviceProductClassInHex.Substring(0, 2), NumberStyles.HexNumber);
			SerialNumber.ProductID = (byte)int.Parse(DeviceProductClassInHex.Substring(2), NumberStyles.HexNumber);

			if (_qrCodeContent.Length <= pos + 9 + 14)
				return;

			var txtSerialNo = uint.Parse(_qrCodeContent.Substring(pos, 7)); pos += 7;
			var firstFragmentOfSn = ushort.Parse(_qrCodeContent.Substring(pos, qrCodeVersion - 1)); pos += (qrCodeVersion - 1);
			var secondFragmentOfSn = ushort.Parse(_qrCodeContent.Substring(pos, qrCodeVersion - 1)); pos += (qrCodeVersion - 1);
			var thirdFragmentOfSn = uint.Parse(_qrCodeContent.Substring(pos, 5)); pos += 5;
			var fourthFragmentOfSn = uint.Parse(_qrCodeContent.Substring(pos, 7)); pos += 7;


			var firstDevSerialFragment = (byte)(txtSerialNo & 0xff);
			SerialNumber.SerialNo = firstDevSerialFragment;
			SerialNumber.SerialNo = ConcatForQrVersion2(SerialNumber.SerialNo, firstFragmentOfSn, qrCodeVersion - 1);
			SerialNumber.SerialNo = ConcatForQrVersion2(SerialNumber.SerialNo, secondFragmentOfSn, qrCodeVersion - 1);
			SerialNumber.SerialNo = ConcatForQrVersion2(SerialNumber.SerialNo, thirdFragmentOfSn, 5);
			SerialNumber.SerialNo = ConcatForQrVersion2(SerialNumber.SerialNo, fourthFragmentOfSn, 7);

			// <<< ParseDataForVersion1 + ParseDataForVersion2 + QrCodeVersion1 Ende.
			if (_qrCodeContent.Length <= pos + 2)
				return;

			// Get CustomerID
			CustomerID = (CustomerID)byte.Parse(_qrCodeContent.Substring(pos, 2));
			pos += 2;

			// The rest after the two-digit customer ID is the key. The preceding length check
			// ensures it has at least one character.
			RegistrationKey = _qrCodeContent.Substring(pos);
		}

		/// <summary>
		/// Parses QR code data of version 4: product class in hex, serial number fragments and customer ID.
		/// </summary>
		void ParseDataForVersion4()
		{
			// The width is qrCodeVersion - 2, again two digits, so the serial layout equals
			// versions 2 and 3. After the serial, this version reads only the customer ID and sets
			// no RegistrationKey.
			var qrCodeVersion = 4;
			var offsetPos = 4;

			if (_qrCodeContent.Length <= 2 + offsetPos)
				return;

			int pos = 2 + offsetPos;

			// Duplicated code begin >>> ParseDataForVersion1 + ParseDataForVersion2 + QrCodeVersion1
			DeviceProductClassInHex = _qrCodeContent.Substring(2, offsetPos);
			SerialNumber.ProductClass = (byte)int.Parse(DeviceProductClassInHex.Substring(0, 2), NumberStyles.HexNumber);
			SerialNumber.ProductID = (byte)int.Parse(DeviceProductClassInHex.Substring(2), NumberStyles.HexNumber);

			if (_qrCodeContent.Length <= pos + 9 + 14)
				return;

			var txtSerialNo = uint.Parse(_qrCodeContent.Substring(pos, 7)); pos += 7;
			var firstFragmentOfSn = ushort.Parse(_qrCodeContent.Substring(pos, qrCodeVersion - 2)); pos += (qrCodeVersion - 2);
			var secondFragmentOfSn = ushort.Parse(_qrCodeContent.Substring(pos, qrCodeVersion - 2)); pos += (qrCodeVersion - 2);
			var thirdFragmentOfSn = uint.Parse(_qrCodeContent.Substring(pos, 5)); pos += 5;
			var fourthFragmentOfSn = uint.Parse(_qrCodeContent.Substring(pos, 7)); pos += 7;


			var firstDevSerialFragment = (byte)(txtSerialNo & 0xff);
			SerialNumber.SerialNo = firstDevSerialFragment;
			SerialNumber.SerialNo = ConcatForQrVersion2(SerialNumber.SerialNo, firstFragmentOfSn, qrCodeVersion - 2);
			SerialNumber.SerialNo = ConcatForQrVersion2(SerialNumber.SerialNo, secondFragmentOfSn, qrCodeVersion - 2);
			SerialNumber.SerialNo = ConcatForQrVersion2(SerialNumber.SerialNo, thirdFragmentOfSn, 5);
			SerialNumber.SerialNo = ConcatForQrVersion2(SerialNumber.SerialNo, fourthFragmentOfSn, 7);

			// <<< ParseDataForVersion1 + ParseDataForVersion2 + QrCodeVersion1 Ende.
			if (_qrCodeContent.Length < pos + 2)
				return;

			// Get CustomerID
			CustomerID = (CustomerID)byte.Parse(_qrCodeContent.Substring(pos, 2));
			pos += 2;
		}

		/// <summary>
		/// Appends the decimal digits of b to a.
		/// </summary>
		/// <returns>The concatenated number.</returns>
		/// <param name="a">The leading number.</param>
		/// <param name="b">The number to append.</param>
		static ulong Concat(ulong a, ulong b)
		{
			// Picks the power of ten that matches b's digit count, so Concat(12, 345) is 12345. A
			// b of 0 counts as one digit.
			if (b < 10)
				return 10 * a + b;
			if (b < 100)
				return 100 * a + b;
			if (b < 1000)
				return 1000 * a + b;
			if (b < 10000)
				return 10000 * a + b;
			if (b < 100000)
				return 100000 * a + b;
			if (b < 1000000)
				return 1000000 * a + b;
			if (b < 10000000)
				return 10000000 * a + b;
			if (b < 100000000)
				return 100000000 * a + b;
			return 1000000000 * a + b;

		}
		static ulong ConcatForQrVersion2(ulong a, ulong b, int expectedLenght)
		{
			// Shifts by a fixed width instead of b's own length, so (44, 7, 2) gives 4407. The
			// double from Math.Pow is exact for the widths used here, which are at most 7.
			return (ulong)Math.Pow(10, expectedLenght) * a + b;
		}
		#endregion  // Private methods

	}
}
