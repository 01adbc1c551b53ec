namespace Torvitec.BleApp.Core.ViewModels.Contacts
{
    /// <summary>
    /// Kind of a contact entry.
    /// </summary>
    public enum ContactDataType
    {
        PHONE_NUMBER,
        E_MAIL,
        Phone = PHONE_NUMBER,
        Email = E_MAIL,
    }
}
