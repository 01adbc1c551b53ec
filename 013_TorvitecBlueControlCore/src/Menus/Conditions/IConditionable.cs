namespace Torvitec.BlueControl.Core.Menus.Conditions
{
	/// <summary>
	/// Contains an optional condition.
	/// </summary>
	public interface IConditionable
	{
		/// <summary>
		/// A null condition means the object is always available.
		/// </summary>
		ICondition Condition { get; set; }
	}
}
