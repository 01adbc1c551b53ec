using System;
using System.Linq;

namespace SAL.BiSecur2Communication
{
    /// <summary>
    /// Attribut was an ein Empfängerobjekt an den Methoden gehängt werden kann.
    /// Diese sollen die empfangbaren Befehle beschreiben
    /// kann an Empfänger methoden angehängt werden
    /// </summary>
    [AttributeUsage(AttributeTargets.All ,Inherited = false, AllowMultiple = true)]
    public sealed class BiSecurReceiverAttribute : Attribute, IBiSecurAttribute
    {
        /// <summary>
        /// The description is fixed at construction. AllowMultiple lets several receiver
        /// descriptions sit on the same target.
        /// </summary>
        private readonly string _description;

        public BiSecurReceiverAttribute(string description)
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
        /// NamedInt is an optional named argument and defaults to 0 when it is not set.
        /// </summary>
        public int NamedInt { get; set; }
    }
}
