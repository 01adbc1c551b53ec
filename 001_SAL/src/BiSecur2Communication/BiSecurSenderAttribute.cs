using System;
using System.Linq;

namespace SAL.BiSecur2Communication
{
    /// <summary>
    /// kann an Sender methoden angehängt werden
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public sealed class BiSecurSenderAttribute : Attribute, IBiSecurAttribute
    {
        /// <summary>
        /// Set only through the constructor, so the description cannot change after construction.
        /// </summary>
        private readonly string _description;

        public BiSecurSenderAttribute(string description)
        {
            this._description = description;
        }

        /// <summary>
        /// Gibt die Textbeschreibung des Attributs zurück.
        /// </summary>
        public string Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Defaults to 0 unless set as a named argument.
        /// </summary>
        public int NamedInt { get; set; }
    }
}
