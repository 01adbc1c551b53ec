namespace Torvitec.App.Core.Menuconcept
{
    /// <summary>
    /// Stored as ushort; values match the numeric codes declared here.
    /// </summary>
    public enum FunctionalType : ushort
    {
        STANDARD = 0x00,
        PARAMETER_FOLGEABLAUF = 0x01,
        PARAMETER_LERNFAHRT = 0x02, // Lernfahrt immer an, zustands-abhängig
        PARAMETER_EINSTELLUNG_FOLGEABLAUF = 0x03, // Einstellung von Folgeabläufen für freie Kanäle
        PARAMETER_LERNFAHRT_ERFORDERLICH = 0x04 // Einstellungen benötigen eine Lernfahrt
    } ;
}
