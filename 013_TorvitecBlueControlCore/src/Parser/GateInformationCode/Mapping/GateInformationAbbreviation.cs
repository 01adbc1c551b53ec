namespace Torvitec.BlueControl.Core.Parser.GateInformationCode.Mapping
{
	/// <summary>
	/// Abbreviations identifying a gate information attribute in the scanned code.
	/// </summary>
	/// <remarks>Handle it case insinsitive, usually upper case oriented.</remarks>
	public static class GateInformationAbbreviation
	{
		/// <summary>
		/// Identifies type of door.
		/// </summary>
		/// <remarks>
		///		Sectional dorr = S
		///		Up/Down = G
		///		Side = U
		/// </remarks>
		public const char Torart = 'A';

		/// <summary>
		/// Identifies n-th type of a multiple choice option.
		/// </summary>
		/// <remarks>Usually referres to Menu Concept and applicable number of parameters.</remarks>
		public const char Beschlagsart = 'B';

		/// <summary>
		/// Identifies a spring category/tractive power.
		/// </summary>
		public const char Beschlagsgroesse = 'G';

		/// <summary>
		/// Identifies lifting height.
		/// </summary>
		public const char Hoeherfuehrung = 'H';

		/// <summary>
		/// Lower case is used here, unlike all other abbreviations, so case-insensitive matching
		/// would clash with X.
		/// </summary>
		public const char TorbreiteHoehe = 'x';

		/// <summary>
		/// Abbreviations for door leaf weight, series, depth, chain box transmission, language and
		/// top speed.
		/// </summary>
		public const char Torblattgewicht = 'W';

		public const char Baureihe = 'R';

		public const char Bautiefe = 'D';

		public const char Kettenboxuebersetzung = 'I';

		/// <summary>
		/// Identifies type of safety edge guard.
		/// </summary>
		public const char SKS = 'S';

		public const char Sprache = 'L';

		public const char Topspeed = 'T';
	}
}
