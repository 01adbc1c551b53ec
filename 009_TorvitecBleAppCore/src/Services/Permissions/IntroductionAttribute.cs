/*
 * Attribute for fields that holds a rationale introduction text, passed through Guard.NotNull
 * before it is stored and exposed read-only.
 */
using System;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Services.Permissions
{
    [AttributeUsage(AttributeTargets.Field)]
    internal class IntroductionAttribute : Attribute
    {
        public string RationaleIntroduction { get; }

        public IntroductionAttribute(string rationaleIntroduction)
        {
            Guard.NotNull(rationaleIntroduction, nameof(rationaleIntroduction));

            RationaleIntroduction = rationaleIntroduction;
        }
    }
}
