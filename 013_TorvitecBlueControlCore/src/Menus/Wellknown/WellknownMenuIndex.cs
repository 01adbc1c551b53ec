/*
 * Byte constants that name fixed menu indexes used across the code.
 */
namespace Torvitec.BlueControl.Core.Menus.Wellknown
{
	public static class WellknownMenuIndex
	{
		public const byte Uhrzeit = 1;

		public const byte DatumJahr = 2;

		public const byte DatumTagMonat = 3;

		public const byte Torart = 4;

		public const byte Montageart = 5;

		public const byte Beschlagsart = 6;

		public const byte Hoeherfuehrung = 7;

		public const byte Torblattgewicht = 8;

		public const byte Kettenbox = 9;

		public const byte Schliesskantensicherung = 10;

		public const byte Betriebsart = 11;

		public const byte Endlagen = 12;

		public const byte Lernfahrten = 13;

		/// <summary>
		/// Indexes 14 to 18 have no constant; the list jumps from 13 to 19.
		/// </summary>
		public const byte KraftbegrenzungTorAuf = 19;

		/// <summary>
		/// The highest constant, 99, stands apart from the others.
		/// </summary>
		public const byte RuecksetzenVonDaten = 99;
	}
}
