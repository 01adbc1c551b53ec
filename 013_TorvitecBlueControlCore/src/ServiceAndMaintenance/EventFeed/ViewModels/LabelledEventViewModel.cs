/*
 * Base for events described by one text line. Two such entries are equal when Timestamp and Text
 * match, whatever their concrete subclass or EventType, and the hash combines the same two values
 * so it agrees with equality.
 */
using System;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels {

    public abstract class LabelledEventViewModel : EventViewModel, IEquatable<LabelledEventViewModel> {
        protected LabelledEventViewModel(DateTimeOffset timestamp) : base(timestamp) { }

        public abstract string Text { get; }

        public override string ToString() {
            return base.ToString() + " " + Text;
        }

        public bool Equals(LabelledEventViewModel other) {
            if (other is null) return false;

            return Timestamp.Equals(other.Timestamp) && Text.Equals(other.Text);
        }

        public override bool Equals(object obj) {
            return obj is LabelledEventViewModel other && Equals(other);
        }

        public override int GetHashCode() {
            return Timestamp.GetHashCode() ^ Text.GetHashCode();
        }
    }
}
