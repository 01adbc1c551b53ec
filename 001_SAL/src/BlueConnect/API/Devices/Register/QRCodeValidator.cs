/*
 * Checks that registration QR text has the expected shape and throws InvalidFormatException with a
 * reason type at the first failed check. The checks run in order: null or empty, under 20
 * characters, a leading letter, text that looks like gate data, and a first two characters that
 * are not a byte or are 0. A code that passes every check returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAL.BlueConnect.API.Devices.Register.ValidationConditions;

namespace SAL.BlueConnect.API.Devices.Register
{
    public static class QRCodeValidator
    {
        public static bool Validate(string qrCode)
        {
            if (string.IsNullOrEmpty(qrCode))
            {
                throw new InvalidFormatException("The length of the Qr Code seems to be invalid", InvalidFormatExceptionType.LengthNotCorrect);
            }

            if (qrCode.Length < 20)
            {
                throw new InvalidFormatException("The length of the Qr Code seems to be invalid", InvalidFormatExceptionType.LengthNotCorrect);
            }

            if (char.IsLetter(qrCode[0]))
            {
                throw new InvalidFormatException("The Qr Code starts with a letter", InvalidFormatExceptionType.StartsWithLetter);
            }

            var isMaybeAGate = IsPossibleGateDataQRCode(qrCode);

            if (isMaybeAGate)
            {
                throw new InvalidFormatException("The Qr Code seems to be a Gate Data Qr Code", InvalidFormatExceptionType.PossibleGateDataQrCode);
            }

            // Parses the first two characters as a byte, so "01" passes while "00" and "AB" throw.
            if (byte.TryParse(qrCode.Substring(0, 2), out var version))
            {
                if (version == 0)
                {
                    throw new InvalidFormatException("The Qr Code starts with Version 0", InvalidFormatExceptionType.StartsWithInvalidCharacters);
                }
            }
            else
            {
                throw new InvalidFormatException("The Qr Code starts with unknown characters", InvalidFormatExceptionType.StartsWithInvalidCharacters);
            }

            return !isMaybeAGate;
        }

        /// <summary>
        /// Splits the text on '$' and treats it as gate data only when, for each of the four
        /// conditions, some section starts with that condition's ShortCharacter, compared
        /// ordinally, and is no longer than the prefix plus MaxLength.
        /// </summary>
        private static bool IsPossibleGateDataQRCode(string qrCode)
        {
            var gateQrCodeValidators = new List<ValdiationCondition>();
            gateQrCodeValidators.Add(new GateWeightCondition());
            gateQrCodeValidators.Add(new GateHeightCondition());
            gateQrCodeValidators.Add(new GateWidthCondition());
            gateQrCodeValidators.Add(new GateFittingCondition());


            var sections = qrCode.Split('$');
            // With fewer sections than conditions, such as "a$b$c", the text is not gate data and
            // no prefix is checked.
            if (sections.Length < gateQrCodeValidators.Count)
            {
                return false;
            }


            foreach (var validator in gateQrCodeValidators)
            {
                // Only the first section with the prefix is examined; a later, shorter one with
                // the same prefix is not tried.
                var section = sections.FirstOrDefault(candidate => candidate.StartsWith(validator.ShortCharacter, StringComparison.Ordinal));

                if (section == null)
                {
                    return false;
                }

                if (section.Length > (validator.ShortCharacter.Length + validator.MaxLength))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
