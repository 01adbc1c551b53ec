namespace UTIL.Cypher.KeyParameters
{
    public class RSAKeyParameters : IKeyParameters
    {
        /// <summary>
        /// Wenn gesetzt entspricht dies einem public key
        /// In Verbindung mit Modulus
        /// </summary>
        public byte[] Exponent;

        /// <summary>
        /// Notwendige Parameter für einen Private key
        /// </summary>
        public byte[] InverseQ;
        public byte[] DQ;
        public byte[] DP;
        public byte[] Q;
        public byte[] P;
        public byte[] Modulus;
        public byte[] D;

        /// <summary>
        /// Gibt an ob der Public Key spezifiziert ist
        /// </summary>
        public bool PublicKeySpecified
        {
            get
            {
                // Only null counts as missing, so empty arrays pass as specified.
                if (this.Exponent == null || this.Modulus == null)
                    return false;

                return true;
             }
        }

        /// <summary>
        /// Gibt an ob der Private Key spezifiziert ist
        /// </summary>
        public bool PrivateKeySpecified
        {
            get
            {
                // This includes Exponent, so every key passing this check also satisfies
                // PublicKeySpecified.
                if (this.Exponent == null ||
                    this.InverseQ == null || 
                    this.DQ == null || 
                    this.DP == null || 
                    this.Q == null || 
                    this.P == null || 
                    this.Modulus == null || 
                    this.D == null)
                    return false;

                return true;
            }
        }
    }
}
