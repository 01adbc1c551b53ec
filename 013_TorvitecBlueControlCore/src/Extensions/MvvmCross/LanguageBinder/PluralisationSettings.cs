/*
 * Picks a localization key for a count by its absolute value: 0 uses Zero, or Many if Zero is
 * null; 1 and -1 use Singular; everything else uses Many.
 */
using System;

namespace Torvitec.BlueControl.Core.Extensions.MvvmCross.LanguageBinder
{
    public class PluralisationSettings
    {
        public string Zero { get; set; }

        public string Singular { get; set; }

        public string Many { get; set; }

        internal string Evaluate(int count)
        {
            switch (Math.Abs(count))
            {
                case 0:
                    return Zero ?? Many;
                case 1:
                    return Singular;
                default:
                    return Many;
            }
        }
    }
}
