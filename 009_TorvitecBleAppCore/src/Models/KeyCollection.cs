/*
 * Holds a fixed set of authentication keys and derives from them access levels, validity states
 * and localized texts. At construction it keeps only the four visible key types and drops repeated
 * Ids. GetAccessLevelFromKey is the core rule: it combines a key's type, its validity at the
 * current local time and, for root access keys, the state of the first root key into a
 * UserAccessLevel. UserAccessLevel then takes the minimum of that value over all keys.
 * GetKeySummary runs one key through the private state helpers and packs the results into a
 * KeySummary, with every text looked up through the injected language binder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Torvitec.App.Core.Calendar;
using Torvitec.Core;
using MvvmCross.Localization;
using SAL.BlueConnect.API.Keys;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// Implements an ordered <see cref="IKeyCollection"/> of key objects.
    /// </summary>
    public class KeyCollection : ReadOnlyCollection<AuthenticationKey>, IKeyCollection
    {
        /// <summary>
        /// All key types that are visible to the application are contained in this array.
        /// </summary>
        public static readonly KeyType[] VisibleKeytypes = new KeyType[] { KeyType.ROOT_KEY, KeyType.ROOT_ACCESS_KEY, KeyType.USER_KEY, KeyType.ONE_TIME_KEY };

        /// <summary>
        /// Every user-visible string in this class is resolved through this binder; the constructor
        /// rejects null via Guard.NotNull.
        /// </summary>
        private readonly IMvxLanguageBinder _languageBinder;

        /// <summary>
        /// May be null. Culture then falls back to the current UI culture, which is read again on
        /// each access rather than captured once.
        /// </summary>
        private readonly CultureInfo _culture;

        private CultureInfo Culture => _culture ?? CultureInfo.CurrentUICulture;

        private DateTimeFormatInfo Format => Culture.DateTimeFormat;

        /// <summary>
        /// Re-evaluated on every read, so separate checks within one GetKeySummary call may see
        /// slightly different instants. The value is the local time of DateTimeReference.Now, not
        /// UTC.
        /// </summary>
        private DateTime ValidityReferenceDateTime => DateTimeReference.Now.LocalDateTime;

        /// <summary>
        /// RootID 1 backs HasPrimaryRootKey and RootID 2 backs HasSecondaryRootKey. Only ROOT_KEY
        /// entries count, whatever their validity.
        /// </summary>
        private bool HasRootKeyWithRootID(int id) => this.Any(k => k.Type == KeyType.ROOT_KEY && k.RootID == id);

        /// <summary>
        /// Returns the validity timespan for an unlimited key (validity [start : +infinity]).
        /// </summary>
        public static DateTimeSpan UnlimitedValidity { get; } =
            new DateTimeSpan(DateTimeSpan.ReferenceStart, DateTimeSpan.NegativeInfiniteDate);

        /// <summary>
        /// Returns whether the collection has a primary root key.
        /// </summary>
        public bool HasPrimaryRootKey => this.HasRootKeyWithRootID(1);

        /// <summary>
        /// Returns whether the collection has a secondary (admin-generated) root key.
        /// </summary>
        public bool HasSecondaryRootKey => this.HasRootKeyWithRootID(2);

        /// <summary>
        /// Initializes the list with the given <paramref name="keys"/>.
        /// </summary>
        public KeyCollection(IMvxLanguageBinder languageBinder, IEnumerable<AuthenticationKey> keys, CultureInfo culture = null)
            : base(keys == null ? new List<AuthenticationKey>() :
                  new List<AuthenticationKey>(UniqueKeys(keys.Where(IsVisibleKey))))
        {
            // The binder is checked here, after the base list has been built, so invisible or
            // duplicate keys are already filtered even when this guard throws.
            Guard.NotNull(languageBinder, nameof(languageBinder));
            _languageBinder = languageBinder;
            _culture = culture;
        }

        /// <inheritdoc/>
        public bool HasRootAccess => this.UserAccessLevel == UserAccessLevel.Admin;

        /// <inheritdoc/>
        public UserAccessLevel UserAccessLevel => Count > 0
            ? this.Select(this.GetAccessLevelFromKey).Min() : UserAccessLevel.NoValidKeys;

        /// <summary>
        /// Initializes the list with the given <paramref name="key"/> and their validity state.
        /// </summary>
        public KeySummary GetKeySummary(AuthenticationKey key, Func<AuthenticationKey, string> getKeyName)
        {
            // Each helper below recomputes its own state from the key. The summary fields are
            // derived independently rather than from one another, except that the inaccessible
            // flag and message both come from the single accessibility value computed here.
            var accessibility = this.CheckAccessibility(key);
            var dateValidityDetail = this.GetDateSpanDetail(key);
            bool hasUsageInformation = this.HasUsageInformation(key);
            string dateValidity = this.GetDateSpanType(key);
            string usageInformation = this.GetUsageInformation(key);
            var accessLevel = this.GetAccessLevelFromKey(key);
            bool isInaccessible = this.IsInaccessible(accessibility);
            // The caller-supplied getKeyName is used only here, to put the key's display name into
            // the inaccessibility text. For an accessible key the message is empty.
            string inaccessibleMessage = this.InaccessabilityMessage(getKeyName(key), accessibility);
            // Root access keys and keys without a span or with the unlimited span get no date span
            // shown.
            bool showDateSpan = this.HasDateLimitation(key);

            return new KeySummary()
            {
                DateValidityDetail = dateValidityDetail,
                HasUsageInformation = hasUsageInformation,
                DateValidityPrefix = dateValidity,
                UsageInformation = usageInformation,
                AccessLevel = accessLevel,
                IsInaccessible = isInaccessible,
                InaccessabilityMessage = inaccessibleMessage,
                ShowDateSpan = showDateSpan,
            };
        }

        /// <inheritdoc/>
        public string GetUserAccessLevelSummary()
        {
            // UserAccessLevel is recomputed over all keys on each read, so this chain may evaluate
            // it twice.
            if (this.UserAccessLevel == UserAccessLevel.Admin)
            {
                return this._("user_accesslevel_root");
            }
            else if (this.UserAccessLevel == UserAccessLevel.NoValidKeys)
            {
                return this._("user_accesslevel_nokeys");
            }
            else
            {
                return this._("user_accesslevel_user");
            }
        }

        /// <inheritdoc/>
        public bool IsCurrentlyValid(AuthenticationKey key)
        {
            Guard.NotNull(key, nameof(key));

            // The time check uses the local reference time, so a key whose range has ended before
            // now is reported invalid even if it is otherwise unblocked.
            return key.IsValid(this.ValidityReferenceDateTime);
        }

        /// <inheritdoc/>
        public bool TryGetValiditySpanForKey(AuthenticationKey key, out DateTimeSpan span)
        {
            Guard.NotNull(key, nameof(key));

            // Only UserKey and OneTimeKey carry ValidFrom/ValidUntil. Every other key type falls
            // through to the false result below with a default span.
            try
            {
                if (key is UserKey userKey)
                {
                    span = new DateTimeSpan(userKey.ValidFrom, userKey.ValidUntil);
                    return true;
                }

                if (key is OneTimeKey otkKey)
                {
                    span = new DateTimeSpan(otkKey.ValidFrom, otkKey.ValidUntil);
                    return true;
                }
            }
            catch (ArgumentException)
            {
                // If DateTimeSpan rejects the key's dates with an ArgumentException, the key is
                // handled exactly like a key that has no span.
                span = default;
                return false;
            }

            span = default;
            return false;
        }

        /// <inheritdoc/>
        public bool IsUnlimitedValiditySpan(DateTimeSpan span)
        {
            // Only From is converted to UTC before comparing; Until is passed through unchanged. A
            // span therefore matches UnlimitedValidity only when its UTC start equals
            // DateTimeSpan.ReferenceStart and its end equals NegativeInfiniteDate.
            var normaliezedSpan = new DateTimeSpan(span.From.ToUniversalTime(), span.Until);
            return normaliezedSpan.Equals(UnlimitedValidity);
        }

        /// <inheritdoc/>
        public bool TryIsKeyUnlimited(AuthenticationKey key)
        {
            Guard.NotNull(key, nameof(key));

            return this.TryGetValiditySpanForKey(key, out var span) && this.IsUnlimitedValiditySpan(span);
        }

        /// <inheritdoc/>
        public UserAccessLevel GetAccessLevelFromKey(AuthenticationKey key)
        {
            // The branch order matters. Root access keys are decided before the validity check, so
            // their own dates never matter, and every other key must pass IsValid before its type
            // is looked at.
            var keyType = key.Type;
            // Root access is unlimited, but expires when the signing key expires
            if (keyType == KeyType.ROOT_ACCESS_KEY)
            {
                // HasOneValidRootKey calls back into this method with a ROOT_KEY, which never
                // reaches this branch, so the recursion stops after one level.
                if (!this.HasOneValidRootKey())
                {
                    return UserAccessLevel.NoValidKeys;
                }
                return UserAccessLevel.Admin;
            }

            // Now all other keys can only be limited or unlimited in their application
            // Nobody can use them, when they are expired :)
            if (!key.IsValid(this.ValidityReferenceDateTime))
            {
                return UserAccessLevel.NoValidKeys;
            }

            if (keyType == KeyType.ROOT_KEY)
            {
                // Root keys only unlock the admin capabilities ?
                return UserAccessLevel.Admin;
            }

            if (keyType == KeyType.ONE_TIME_KEY)
            {
                // One-time and user keys split on whether their span equals UnlimitedValidity. A
                // key whose span cannot be built counts as limited.
                return this.TryIsKeyUnlimited(key)
                    ? UserAccessLevel.UnlimitedOneTime : UserAccessLevel.LimitedOneTime;
            }

            if (keyType == KeyType.USER_KEY)
            {
                return this.TryIsKeyUnlimited(key) ? UserAccessLevel.UnlimitedUser : UserAccessLevel.LimitedUser;
            }

            // Reached only for key types outside the four handled above, for example a key passed
            // in that did not come from this collection's filtered list.
            return UserAccessLevel.Unknown;
        }

        /// <inheritdoc/>
        public bool IsAffectingContingent(AuthenticationKey key)
        {
            // Root access keys always count. User keys count if they are valid now or will be
            // valid when their range starts. All other types never count.
            if (key is RootAccessKey)
            {
                return true;
            }
            else if (key is UserKey)
            {
                // This uses DateTime.Now rather than ValidityReferenceDateTime. Example: a user
                // key valid from tomorrow 08:00 moves the reference time to 08:00 tomorrow, so it
                // counts if IsValid holds then.
                DateTime referenceTime = DateTime.Now;

                //Check of the validity starts in future
                if (this.TryGetValiditySpanForKey(key, out DateTimeSpan validity) && (validity.From > referenceTime))
                {
                    referenceTime = validity.From;
                }

                return key.IsValid(referenceTime);
            }

            return false;
        }

        #region implementation

        private bool HasValidRootKey(AuthenticationKey authenticationKey)
        {
            // Matches only a ROOT_KEY in this collection that equals the given key under ==. It
            // yields false for non-root keys and for keys that are not in the list.
            var rootKey = this.FirstOrDefault(key => key.Type == KeyType.ROOT_KEY && key == authenticationKey);
            return rootKey != null ? this.GetAccessLevelFromKey(rootKey) == UserAccessLevel.Admin : false;
        }

        private bool HasOneValidRootKey()
        {
            // Despite the name, only the first ROOT_KEY in collection order is checked; later root
            // keys are not consulted.
            var rootKey = this.FirstOrDefault(key => key.Type == KeyType.ROOT_KEY);
            return rootKey != null ? this.GetAccessLevelFromKey(rootKey) == UserAccessLevel.Admin : false;
        }

        private static IEnumerable<AuthenticationKey> UniqueKeys(IEnumerable<AuthenticationKey> keys)
        {
            // A lazy iterator that keeps the first key for each Id and skips later ones. Example:
            // inputs with Ids A, A, B yield the first A and then B.
            var ids = new HashSet<Guid>();

            foreach (var key in keys)
            {
                if (ids.Add(key.Id))
                {
                    yield return key;
                }
            }
        }

        private static bool IsVisibleKey(AuthenticationKey key)
        {
            // Runs for every element while the constructor filters, so a null entry in the input
            // sequence fails construction.
            Guard.NotNull(key, nameof(key));

            return Array.IndexOf(VisibleKeytypes, key.Type) != -1;
        }

        #region Localization helpers

        /// <summary>
        /// Two overloads: the second forwards args as format arguments for the translated text's
        /// placeholders.
        /// </summary>
        private string _(string key) => this._languageBinder.GetText(key);

        private string _(string key, params object[] args) => this._languageBinder.GetText(key, args);

        private string GetNoKeysValiditySummary() => this._("keyvalidity_nokeys");

        private string InaccessabilityMessage(string keyName, AccessibilityState accessibility)
        {
            switch (accessibility)
            {
                case AccessibilityState.BlockedByAdmin:
                    return this._("keyvalidity_inaccessible_blocked_admin", keyName);
                case AccessibilityState.Expired:
                    return this._("keyvalidity_inaccessible_expired", keyName);
                case AccessibilityState.BlockedOnDevice:
                    return this._("keyvalidity_inaccessible_blocked_weltario", keyName);
                case AccessibilityState.OtkUsed:
                    return this._("keyvalidity_inaccessible_used", keyName);
                // Accessible, and any state not listed here, yields an empty string.
                default:
                    return string.Empty;
            }
        }

        private string DateFormat(DateTime value, string format) => value.ToString(format, Culture);

        /// <summary>
        /// Joins the culture's short date and short time patterns with a single space.
        /// </summary>
        private string ShortDateTimePattern(DateTime value) =>
            this.DateFormat(value, this.Format.ShortDatePattern) + " " + this.DateFormat(value, this.Format.ShortTimePattern);

        #endregion

        #region State calculation

        private AccessibilityState CheckAccessibility(AuthenticationKey key)
        {
            KeyState state = key.State;

            // Checks run in a fixed precedence: used one-time key, then admin block, then device
            // block, then expiry. Example: a one-time key that is both used and admin-blocked
            // reports OtkUsed.
            if (state.HasFlag(KeyState.KEY_USED) && key.Type == KeyType.ONE_TIME_KEY)
            {
                return AccessibilityState.OtkUsed;
            }

            if (state.HasFlag(KeyState.KEY_BLOCKED_BY_ADMIN_BLOCK))
            {
                return AccessibilityState.BlockedByAdmin;
            }

            if (state.HasFlag(KeyState.KEY_BLOCKED_ON_DEVICE))
            {
                return AccessibilityState.BlockedOnDevice;
            }

            if (this.HasExpired(key))
            {
                return AccessibilityState.Expired;
            }

            return AccessibilityState.Accessible;
        }

        private bool IsInaccessible(AccessibilityState accessibility) => accessibility != AccessibilityState.Accessible;

        private bool HasExpired(AuthenticationKey key)
        {
            // Expired means the key has a span, the span is not the unlimited one, the span ends
            // before the reference time, and the key is not a root access or root key.
            return this.TryGetValiditySpanForKey(key, out DateTimeSpan validity) 
                && !this.IsUnlimitedValiditySpan(validity)
                && validity.Until < this.ValidityReferenceDateTime 
                && key.Type != KeyType.ROOT_ACCESS_KEY
                && key.Type != KeyType.ROOT_KEY;

        }

        private KeyDateValidity GetKeyDateValidity(AuthenticationKey key)
        {
            DateTime now = this.ValidityReferenceDateTime;

            if (this.TryGetValiditySpanForKey(key, out DateTimeSpan validity))
            {
                // A key without a span returns Unknown below. Otherwise the key is CurrentlyValid
                // if the span contains now, NotYetValid if the span compares greater than now, and
                // Invalid in any other case.
                if (validity.Contains(now))
                {
                    return KeyDateValidity.CurrentlyValid;
                }
                else if (validity > now)
                {
                    return KeyDateValidity.NotYetValid;
                }

                return KeyDateValidity.Invalid;
            }

            return KeyDateValidity.Unknown;
        }

        private string GetUsageInformation(AuthenticationKey key)
        {
            // The first branch catches root keys that do not resolve to Admin, and root access
            // keys when the first root key is not valid; both get the reset text.
            if ((!HasValidRootKey(key) && key.Type == KeyType.ROOT_KEY) || (key.Type == KeyType.ROOT_ACCESS_KEY && !this.HasOneValidRootKey()))
            {
                return this._("keyvalidity_inaccessible_reset");
            }
            else if (key.Type == KeyType.ROOT_KEY || (key.Type == KeyType.USER_KEY && this.TryIsKeyUnlimited(key)))
            {
                return this._("keyvalidity_unlimitedaccess_unlimitedvalidity");
            }
            else if (this.TryGetValiditySpanForKey(key, out DateTimeSpan validity))
            {
                if (key.Type == KeyType.ROOT_ACCESS_KEY)
                {
                    return this._("keyvalidity_rootaccesskey", this.DateFormat(validity.Until, this.Format.ShortDatePattern), this.DateFormat(validity.Until, this.Format.ShortTimePattern));
                }
                else if (key is OneTimeKey)
                {
                    return this._("keyvalidity_onetimeaccess_unlimitedvalidity");
                }
            }
            else
            {
                // Reached for keys without a span, for example root access keys, since this class
                // only builds spans for UserKey and OneTimeKey.
                return this._("keyvalidity_nokeys");
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the usage text a second time; an empty result means no usage information.
        /// </summary>
        private bool HasUsageInformation(AuthenticationKey key) => this.GetUsageInformation(key) != string.Empty;

        private string GetDateSpanType(AuthenticationKey key)
        {
            Guard.NotNull(key, nameof(key));

            switch (this.GetKeyDateValidity(key))
            {
                case KeyDateValidity.NotYetValid: return this._("keyvalidity_date_span");
                case KeyDateValidity.CurrentlyValid: return this._("keyvalidity_date_valid_until_prefix");
                case KeyDateValidity.Invalid: return this._("keyvalidity_date_invalid");
            }

            // Unknown date validity, meaning no span, gives an empty prefix.
            return "";
        }

        private string GetDateSpanDetail(AuthenticationKey key)
        {
            Guard.NotNull(key, nameof(key));

            var keyDateValidity = this.GetKeyDateValidity(key);
            if (this.TryGetValiditySpanForKey(key, out DateTimeSpan validity))
            {
                if (keyDateValidity == KeyDateValidity.NotYetValid)
                {
                    // For a future span within one day, the until date is left out and only its
                    // time is shown; otherwise both ends are shown with date and time.
                    if (!validity.IsSameDay())
                    {
                        return this._("keyvalidity_date_future", this.DateFormat(validity.From, this.Format.ShortDatePattern), this.DateFormat(validity.From, this.Format.ShortTimePattern),
                                                                  this.DateFormat(validity.Until, this.Format.ShortDatePattern), this.DateFormat(validity.Until, this.Format.ShortTimePattern));
                    }
                    else
                    {
                        return this._("keyvalidity_date_future_sameday", this.DateFormat(validity.From, this.Format.ShortDatePattern), this.DateFormat(validity.From, this.Format.ShortTimePattern),
                                                                          this.DateFormat(validity.Until, this.Format.ShortTimePattern));
                    }
                }
                else if (keyDateValidity == KeyDateValidity.CurrentlyValid)
                {
                    return this._("keyvalidity_date_valid_until", this.DateFormat(validity.Until, this.Format.ShortDatePattern), this.DateFormat(validity.Until, this.Format.ShortTimePattern));
                }
            }

            // An Invalid date state, or a key without a span, gives an empty detail.
            return string.Empty;
        }

        private bool HasDateLimitation(AuthenticationKey key)
        {
            Guard.NotNull(key, nameof(key));
            if (!this.TryGetValiditySpanForKey(key, out var span))
            {
                return false;
            }

            return !this.IsUnlimitedValiditySpan(span) && key.Type != KeyType.ROOT_ACCESS_KEY;
        }

        #endregion

        #region implementation summaries

        private string GetMultiKeysValiditySummary(IList<AuthenticationKey> keys)
        {
            // A single currently valid key is enough for the "access permitted" text; an empty
            // list yields "access denied".
            if (keys.Any(this.IsCurrentlyValid))
            {
                return this._("keyvalidity_multiplekeys_accesspermitted");
            }

            return this._("keyvalidity_multiplekeys_accessdenied");
        }

        #endregion

        #endregion
    }
}
