namespace UTIL.Cypher.KeyParameters
{
    /// <summary>
    /// Key material handed to an <see cref="UTIL.Asymetric.ICryptoEngine"/> (e.g. <see cref="RSAKeyParameters"/>).
    /// </summary>
    public interface IKeyParameters
    {
    }
}
