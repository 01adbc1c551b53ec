using System;

namespace SAL.BiSecur2Communication
{
    /// <summary>
    /// Attribut das mittels des Enums <see cref="ParameterType"/> den Typ angibt welcher Parameter als primäre Nummer behandlet wird
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false, AllowMultiple = true)]
    public sealed class BiSecurParameterAttribute : Attribute, IBiSecurParameterAttribute
    {
        private readonly string _description;
        private readonly ParameterType _type;

        /// <summary>
        /// When no type is given, the parameter is marked with ParameterType.Default.
        /// </summary>
        public BiSecurParameterAttribute(string description, ParameterType type = ParameterType.Default)
        {
            _description = description;
            _type = type;
        }

        public string Description
        {
            get { return _description; }
        }

        public ParameterType ParameterType
        {
            get { return _type; }
        }

        /// <summary>
        /// Optional named argument that defaults to 0 when not set.
        /// </summary>
        public int NamedInt { get; set; }
    }
}
