/*
 * Stores shared key information as a storage row and restores it. ForInstance writes both dates as
 * text in PersistanceConfiguration.DateTimeFormat. ToInstance parses them back by trying each of
 * PersistanceConfiguration.DateTimeFormats, and it reports any date it cannot read instead of
 * throwing.
 */
using System.Globalization;
using Torvitec.App.Core.Models;
using Microsoft.AppCenter.Crashes;
using SAL.DynamicStorage;

namespace Torvitec.BleApp.Core.Models.Persistance
{
    public class PersistableSharedKeyInformation : IStorageObject
    {
        //Fields
        public Guid RowID { get; set; }
        public string ShareToken { get; set; }
        public string CreatedAt { get; set; }
        public string RetrievableUntil { get; set; }
        public Guid KeyId { get; set; }
        public Guid DeviceId { get; set; }
        public int State { get; set; }

        public static PersistableSharedKeyInformation ForInstance(SharedKeyInformation sharedKeyInfo)
        {
            return new PersistableSharedKeyInformation
            {
                RowID = sharedKeyInfo.ID,
                ShareToken = sharedKeyInfo.ShareToken,
                CreatedAt = sharedKeyInfo.CreatedAt.ToString(PersistanceConfiguration.DateTimeFormat),
                RetrievableUntil = sharedKeyInfo.RetrievableUntil.ToString(PersistanceConfiguration.DateTimeFormat),
                KeyId = sharedKeyInfo.KeyId,
                DeviceId = sharedKeyInfo.DeviceId,
                State = (int)sharedKeyInfo.State
            };
        }

        public SharedKeyInformation ToInstance()
        {
            DateTimeOffset createdAt = default;
            DateTimeOffset retrievableUntil = default;

            // Any stops at the first format that parses. If none does, TryParseExact leaves
            // createdAt at default(DateTimeOffset). The failure is reported to App Center Crashes
            // with the raw text and the culture name, and loading continues.
            if(!PersistanceConfiguration.DateTimeFormats.Any(f => DateTimeOffset.TryParseExact(this.CreatedAt, f, CultureInfo.CurrentCulture, DateTimeStyles.None, out createdAt)))
            {
                Crashes.TrackError(new ArgumentException($"Unrecognized date format: {nameof(CreatedAt)} - with CreatedAtString: {this.CreatedAt} - with Culture: {CultureInfo.CurrentCulture.NativeName}"));
            }

            // Same fallback as CreatedAt: an unreadable value yields default(DateTimeOffset) after
            // the error is reported.
            if(!PersistanceConfiguration.DateTimeFormats.Any(f => DateTimeOffset.TryParseExact(this.RetrievableUntil, f, CultureInfo.CurrentCulture, DateTimeStyles.None, out retrievableUntil)))
            {
                Crashes.TrackError(new ArgumentException($"Unrecognized date format: {nameof(RetrievableUntil)} - with RetrievableUntilString: {this.RetrievableUntil} - with Culture: {CultureInfo.CurrentCulture.NativeName}"));
            }

            // State is stored as the integer value of SharingState and cast back here.
            // RetrievableUntil is set through the initializer because it is not a constructor
            // argument.
            return new SharedKeyInformation(this.RowID, this.ShareToken, createdAt, this.KeyId, this.DeviceId)
            {
                State = (SharingState)this.State,
                RetrievableUntil = retrievableUntil
            };
        }
    }
}
