using System.Text;
using UTIL.Extensions;

namespace UTIL.Versioning
{
	public static class VersioningService
	{
		/// <summary>
		/// Returns the version unchanged unless it contains the marker part; otherwise formats
		/// "A.B[.HHHH]" as "EE" plus A padded to six digits, a dash, B as two digits, e.g. "123.4"
		/// gives "EE000123-04".
		/// </summary>
		public static string ConcreteVersioningNumber(string version, string immutableEENumberPart)
		{
			//if our EE-Number is not contained within our Version, we need to handle a generic string
			if (!version.Contains(immutableEENumberPart))
			{
				return version;
			}

			//we should be handling a EE-Number -> split dot seperated string in 3 parts
			var splitString = version.Split('.');
			// Assumes at least two dot-separated parts with a numeric second part; Convert.ToInt16
			// throws on non-numeric text or values outside Int16.
			var concreteVersion = "EE" + splitString[0].PadLeft(6, '0') + "-" + $"{System.Convert.ToInt16(splitString[1]):D2}";

			/*
			     if there is are symbols after the second seperator -> parse hexstring
			     to be more backwards compatible && handle the case there are no symbols after seperator 2
			*/
			if (splitString.Length >= 3 && splitString[2].Length == 4)
			{
				var hexString = splitString[2].HexToArray();
				concreteVersion += "." + Encoding.ASCII.GetString(hexString).ToLower();
			}

			return concreteVersion;
		}
	}
}
