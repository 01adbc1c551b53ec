// Stands in for MvvmCross (core): the static entry point Mvx and the singleton base.
using System;
using System.Collections.Generic;
using MvvmCross.Exceptions;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        /// <summary>The container made by MvxIoCProvider.Initialize; null before.</summary>
        public static IMvxIoCProvider IoCProvider => MvxSingleton<IMvxIoCProvider>.Instance;
    }

    public abstract class MvxSingleton : IDisposable
    {
        private static readonly List<MvxSingleton> Singletons = new List<MvxSingleton>();

        protected MvxSingleton()
        {
            lock (Singletons) Singletons.Add(this);
        }

        public static void ClearAllSingletons()
        {
            MvxSingleton[] all;
            lock (Singletons) { all = Singletons.ToArray(); Singletons.Clear(); }
            foreach (var singleton in all) singleton.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }
    }

    public abstract class MvxSingleton<TInterface> : MvxSingleton where TInterface : class
    {
        protected MvxSingleton()
        {
            if (Instance != null)
                throw new MvxException("You cannot create more than one instance of MvxSingleton<{0}>", typeof(TInterface).Name);
            Instance = this as TInterface;
        }

        public static TInterface Instance { get; private set; }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && ReferenceEquals(Instance, this)) Instance = null;
            base.Dispose(isDisposing);
        }
    }
}
