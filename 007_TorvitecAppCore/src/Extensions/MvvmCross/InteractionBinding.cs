using System;
using MvvmCross.Base;
using MvvmCross.ViewModels;

namespace Torvitec.App.Core.Extensions.MvvmCross
{
    /// <summary>
    /// Swaps the interaction behind a bound property: the handler leaves the old interaction and
    /// follows the new one; null only unhooks.
    /// </summary>
    public static class InteractionBinding
    {
        public static void Update(ref IMvxInteraction field, IMvxInteraction value, EventHandler handler)
        {
            if (field != null)
                field.Requested -= handler;

            field = value;
            if (field != null)
                field.Requested += handler;
        }

        public static void Update<T>(ref IMvxInteraction<T> field, IMvxInteraction<T> value, EventHandler<MvxValueEventArgs<T>> handler)
        {
            if (field != null)
                field.Requested -= handler;

            field = value;
            if (field != null)
                field.Requested += handler;
        }
    }
}
