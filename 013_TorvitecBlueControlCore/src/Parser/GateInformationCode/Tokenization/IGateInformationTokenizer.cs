namespace Torvitec.BlueControl.Core.Parser.GateInformationCode.Tokenization
{
	/// <summary>
	/// Encodes tag/value pairs to extract to an intermediate object.
	/// </summary>
	public interface IGateInformationTokenizer
	{
		/// <summary>
		/// Splits a code into tag and value tokens.
		/// </summary>
		TokenizationResult Tokenize(string code);
	}
}
