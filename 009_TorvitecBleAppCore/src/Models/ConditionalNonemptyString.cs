using System;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// A <see cref="NonemptyString"/> whose validity depends on a condition as well, e.g. a number
    /// and its country code.
    /// </summary>
    public abstract class ConditionalNonemptyString<TCondition> : NonemptyString
    {
        protected ConditionalNonemptyString(string value, TCondition condition) : base(value)
        {
            Condition = condition;
            SetValue(value, condition);
        }

        public TCondition Condition { get; }

        /// <summary>
        /// The base constructor runs before the condition is known: the value is set and checked
        /// by <see cref="SetValue(string, TCondition)"/> afterwards.
        /// </summary>
        protected override void SetValue(string value)
        {
        }

        protected virtual void SetValue(string value, TCondition condition) => base.SetValue(value);
    }
}
