/*
 * Keeps lists of active and inactive wearables and raises events for them. Sending only logs under
 * the tag given at registration, and discovery completes at once. Activating a device moves it
 * between the lists and raises the activation event, which is the only event raised here.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Util;
using HAL.Wearable;
using HAL.Wearable.Events;
using UTIL.DependencyService;

namespace HAL.Android.WearOS
{
    /// <summary>
    /// The link to the wearables (Wear OS) that carry the Wear app, found under the capability
    /// tag that app announces. The Android host here offers no Wear OS node API, so discovery
    /// finds no wearable and what is sent reaches none (it is logged).
    /// </summary>
    public class WearAdapter : IWearableAdapter
    {
        /// <summary>
        /// Bundles the Android context and the log tag, so registration can hand both to the
        /// constructor as one object.
        /// </summary>
        public class WearAdapterProperties
        {
            public WearAdapterProperties(Context context, string tag)
            {
                Context = context;
                Tag = tag;
            }

            public Context Context { get; }

            public string Tag { get; }
        }

        public static void RegisterDependency(Context context, string tag)
        {
            DependencyService.Register<IWearableAdapter, WearAdapter>(true, new WearAdapterProperties(context, tag));
        }

        private readonly WearAdapterProperties _properties;

        public WearAdapter(WearAdapterProperties properties)
        {
            _properties = properties;
        }

        /// <summary>
        /// Each event starts with an empty delegate, so raising it needs no null check even when
        /// nobody subscribed.
        /// </summary>
        public event EventHandler<WearableEventArgs> OnWearableActivated = delegate { };
        public event EventHandler<WearableEventArgs> OnWearableDeactivated = delegate { };
        public event EventHandler<WearableEventArgs> OnWearableErrorReceived = delegate { };
        public event EventHandler<WearableMessageReceivedEventArgs> OnWearableMessageReceived = delegate { };

        public IList<IWearableDevice> ActiveWearables { get; } = new List<IWearableDevice>();

        public IList<IWearableDevice> InActiveWearables { get; } = new List<IWearableDevice>();

        public void ActivateWearable(IWearableDevice wearable)
        {
            // List.Remove just returns false for a device not in the inactive list, so a device
            // seen for the first time can be activated too.
            InActiveWearables.Remove(wearable);
            ActiveWearables.Add(wearable);
            OnWearableActivated(this, new WearableEventArgs(wearable));
        }

        public void SendMessage(IWearableDevice wearable, string message)
        {
            // The null-conditional makes a null wearable log an empty id instead of throwing.
            Log.Debug(_properties.Tag, "No wearable reachable for message to " + wearable?.Id + ": " + message);
        }

        public void SendFile(IWearableDevice wearable, Uri path, Dictionary<string, object> metadata = null)
        {
            Log.Debug(_properties.Tag, "No wearable reachable for file " + path + " to " + wearable?.Id);
        }

        public void SendFile(Uri path, Dictionary<string, object> metadata = null)
        {
            Log.Debug(_properties.Tag, "No wearable reachable for file " + path);
        }

        public Task DiscoverWearablesAsync()
        {
            // Completes at once without touching either list, so both stay as callers filled them.
            return Task.CompletedTask;
        }
    }
}
