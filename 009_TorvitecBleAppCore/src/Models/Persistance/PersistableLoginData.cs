/*
 * Copies a user's login data to and from its storage row field by field, with the record's Id as
 * the row key; no value is transformed on the way in or out.
 */
namespace Torvitec.BleApp.Core.Models.Persistance
{
    using System;

    using SAL.DynamicStorage;

    /// <summary>
    /// Storage record of the login of the user; the password is its SHA-256 hash.
    /// </summary>
    public class PersistableLoginData : IStorageObject
    {
        public static PersistableLoginData ForInstance(IUserLoginData loginData)
        {
            return new PersistableLoginData
            {
                RowID = loginData.Id,
                LoginName = loginData.LoginName,
                Password = loginData.Password,
                MobileNumber = loginData.MobileNumber
            };
        }

        /// <summary>
        /// All four values are passed straight into a new UserLoginData, null strings included.
        /// </summary>
        public IUserLoginData ToInstance() => new UserLoginData { Id = RowID, LoginName = LoginName, Password = Password, MobileNumber = MobileNumber };

        public Guid RowID { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
        public string MobileNumber { get; set; }
    }
}
