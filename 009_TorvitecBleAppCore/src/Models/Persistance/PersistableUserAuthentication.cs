/*
 * Converts a user authentication to a storage row and back. The expiry is written as text in one
 * format and read back by trying each accepted format in turn, so any listed format can be loaded.
 */
namespace Torvitec.BleApp.Core.Models.Persistance
{
    using System;
    using System.Globalization;
    using System.Linq;

    using Torvitec.App.Core.Models;

    using SAL.DynamicStorage;

    public class PersistableUserAuthentication : IStorageObject
    {
        public static PersistableUserAuthentication ForInstance(IUserAuthentication userAuth)
        {
            return new PersistableUserAuthentication
                       {
                           RowID = userAuth.Id,
                           LoginName = userAuth.LoginName,
                           Token = userAuth.Token,
                           ValidUntil = userAuth.ValidUntil.ToString(PersistanceConfiguration.DateTimeFormat)
                       };
        }

        public IUserAuthentication ToInstance()
        {
            DateTimeOffset validUntilDateTime = default(DateTimeOffset);
            // Any stops at the first format that parses, and the out variable then holds that
            // result. Both directions use the current culture, so text written under one culture
            // may not parse under another.
            if (!PersistanceConfiguration.DateTimeFormats.Any(f =>
                DateTimeOffset.TryParseExact(
                    ValidUntil,
                    f,
                    CultureInfo.CurrentCulture,
                    DateTimeStyles.None,
                    out validUntilDateTime)))
            {
                    // A null ValidUntil also ends here, because TryParseExact returns false for
                    // it.
                    throw new ArgumentException("Unrecognized date format");
            }

            return new UserAuthentication
                       {
                           Id = RowID,
                           LoginName = LoginName,
                           Token = Token,
                           ValidUntil = validUntilDateTime
                       };
        }

        /// <summary>
        /// Holds the authentication's Id.
        /// </summary>
        public Guid RowID { get; set; }

        public string LoginName { get; set; }

        public string Token { get; set; }

        public string ValidUntil { get; set; }
    }
}
