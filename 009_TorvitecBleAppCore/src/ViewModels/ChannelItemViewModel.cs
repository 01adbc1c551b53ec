/*
 * Wraps one channel of a connected appliance for display as a button. It exposes the channel's
 * name, category and priority, forwards presses to a command supplied by the owner, and marks the
 * channel as highlighted when it matches the gate's current state. Gate state arrives either
 * through a weak subscription to the connectivity object's property changes or through
 * UpdateViewState called by the owner. Both paths end in ResolveHighlightingState, which
 * recomputes IsHighlighted and raises its change.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Torvitec.App.Core;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.Core;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.WeakSubscription;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class ChannelItemViewModel : BaseItemViewModel
    {
        private readonly IChannel _channel;
        private IApplianceConnectivity _connectivity;
        /// <summary>
        /// The owner's command that performs the relay action; this item only supplies its channel
        /// and the trigger source.
        /// </summary>
        private readonly IMvxAsyncCommand<(IChannel Channel, ChannelExecutionSource ChannelExecutionSource)> _forwardRelayTrigger;
        private IMvxAsyncCommand<ChannelExecutionSource> _triggerRelayCommand;
        private bool _triggeringRelay;
        private bool _isHighlighted;
        private bool _isEnabled;
        /// <summary>
        /// Last state used for highlighting; the event handler compares new states against it to
        /// skip redundant updates.
        /// </summary>
        private GateState _gateState;
        /// <summary>
        /// True when the channel's name equals the ChannelNameSilentdriveCHANNEL3 string resource;
        /// fixed at construction.
        /// </summary>
        public readonly bool IsParcelPosition;

        public string Name => this._channel.Name.ToString();

        public int Priority
        {
            get => this._channel.Priority;
            set
            {
                this._channel.Priority = value;
                // Writes through to the channel and raises the change itself, since there is no
                // backing field.
                this.RaisePropertyChanged<int>(() => this.Priority);
            }
        }

        public bool IsEnabled
        {
            get => this._isEnabled;
            set => this.SetProperty<bool>(ref this._isEnabled, value, nameof(IsEnabled));
        }

        /// <summary>
        /// Has no setter; ResolveHighlightingState updates the field and raises the change.
        /// </summary>
        public bool IsHighlighted => this._isHighlighted;

        public IChannel Channel => this._channel;

        public bool TriggeringRelay
        {
            get => this._triggeringRelay;
            set => this.SetProperty<bool>(ref this._triggeringRelay, value, nameof(TriggeringRelay));
        }

        public ChannelCategory Category => this._channel.Category;

        /// <summary>
        /// Reads the channel's own IsEnabled flag, which is separate from this item's IsEnabled
        /// property.
        /// </summary>
        public bool IsVisible => this._channel.IsEnabled;

        public IMvxAsyncCommand<ChannelExecutionSource> TriggerRelayCommand => this._triggerRelayCommand ?? (this._triggerRelayCommand = new MvxAsyncCommand<ChannelExecutionSource>(new Func<ChannelExecutionSource, Task>(this.TriggerRelay)));

        public ChannelItemViewModel(
          IChannel channel,
          IApplianceConnectivity connectivity,
          IMvxAsyncCommand<(IChannel Channel, ChannelExecutionSource ChannelExecutionSource)> triggeredRelay)
        {
            Guard.NotNull(channel, nameof(channel), null);
            Guard.NotNull(connectivity, nameof(connectivity), null);
            Guard.NotNull(triggeredRelay, nameof(triggeredRelay), null);
            this._channel = channel;
            this._connectivity = connectivity;
            this._forwardRelayTrigger = triggeredRelay;
            // A weak subscription, so the connectivity object's event does not keep this item
            // alive.
            _connectivity.WeakSubscribe(new EventHandler<PropertyChangedEventArgs>(this.OnIsConnectedChanged));
            this._gateState = this._connectivity.GateState;
            // Sets the initial highlight from the state present at construction.
            this.ResolveHighlightingState(this._gateState);
            this.IsParcelPosition = this._channel.Name.Equals(Strings.ChannelNameSilentdriveCHANNEL3);
        }

        private void OnIsConnectedChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(!(e.PropertyName == "GateState")) return;
            // Ignores GateState notifications where neither the opening state nor the light has
            // changed.
            if(this._gateState.OpeningState == this._connectivity.GateState.OpeningState && this._gateState.LightOn == this._connectivity.GateState.LightOn) return;
            this._gateState = this._connectivity.GateState;
            this.ResolveHighlightingState(this._gateState);
        }

        private async Task TriggerRelay(ChannelExecutionSource channelExecutionSource)
        {
            this.TriggeringRelay = true;
            try
            {
                // TriggeringRelay stays true while the owner's command runs and is reset in
                // finally even if it throws.
                await this._forwardRelayTrigger.ExecuteAsync((this._channel, channelExecutionSource)).ConfigureAwait(false);
            }
            finally
            {
                this.TriggeringRelay = false;
            }
        }

        /// <summary>
        /// Maps opening state to category: Opening highlights Close, Closing highlights Open,
        /// Intermediate highlights Stop, Ventilation highlights VentilationPosition, and any other
        /// state highlights nothing. Light channels ignore the opening state and follow LightOn,
        /// e.g. a gate that is opening with the light on highlights both the Close and the Light
        /// channel.
        /// </summary>
        private void ResolveHighlightingState(GateState gateState)
        {
            this._isHighlighted = false;
            switch(gateState.OpeningState)
            {
                case OpeningState.Opening:
                    if(this._channel.Category == ChannelCategory.Close)
                    {
                        this._isHighlighted = true;
                        break;
                    }
                    break;
                case OpeningState.Closing:
                    if(this._channel.Category == ChannelCategory.Open)
                    {
                        this._isHighlighted = true;
                        break;
                    }
                    break;
                case OpeningState.Intermediate:
                    if(this._channel.Category == ChannelCategory.Stop)
                    {
                        this._isHighlighted = true;
                        break;
                    }
                    break;
                case OpeningState.Ventilation:
                    if(this._channel.Category == ChannelCategory.VentilationPosition)
                    {
                        this._isHighlighted = true;
                        break;
                    }
                    break;
                default:
                    this._isHighlighted = false;
                    break;
            }
            // Applied after the switch, so for Light channels it decides the result on its own.
            if(this._channel.Category == ChannelCategory.Light && gateState.LightOn)
                this._isHighlighted = true;
            else if(this._channel.Category == ChannelCategory.Light && !gateState.LightOn)
                this._isHighlighted = false;
            this.RaisePropertyChanged<bool>(() => this.IsHighlighted);
        }

        /// <summary>
        /// Disposes the connectivity object if it is disposable and drops the reference.
        /// </summary>
        public void Dispose()
        {
            IApplianceConnectivity connectivity = this._connectivity;
            if(connectivity != null) { connectivity.DisposeIfDisposable(); }
            this._connectivity = null;
        }

        public void UpdateViewState(GateState gateState)
        {
            // Unlike the event path, this always recomputes and raises IsHighlighted, even when
            // the state is unchanged.
            this._gateState = gateState;
            this.ResolveHighlightingState(this._gateState);
        }
    }
}
