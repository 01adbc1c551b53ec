using System;
using System.Linq;

namespace SAL.BiSecur2Communication
{
    /// <summary>
    /// Attribut das an Methoden gehängt werden kann. Diese sollen die Anzahl und Art von zwei Parameter angeben die der Methode übergeben werden müssen
    /// kann an Sender methoden angehängt werden
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public sealed class BiSecurControlAttribute : Attribute, IBiSecurAttribute
    {
        /// <summary>
        /// Set only through the constructor. AllowMultiple lets one method carry several of these
        /// descriptions.
        /// </summary>
        private readonly string _description;

        public BiSecurControlAttribute(string description)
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
        /// Optional named argument that defaults to 0.
        /// </summary>
        public int NamedInt { get; set; }
    }

    
}
