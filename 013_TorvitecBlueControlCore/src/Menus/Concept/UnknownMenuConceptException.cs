namespace Torvitec.BlueControl.Core.Menus.Concept
{
    using System;

    /// <summary>
    /// Raised when a menu concept cannot be identified.
    /// </summary>
    public class UnknownMenuConceptException : Exception
    {
        public UnknownMenuConceptException(string message) : base(message) { }
    }
}
