/*
 * Visitor contract that receives a condition together with its menu and lifecycle.
 */
using Torvitec.BlueControl.Core.Menus.Concept;

namespace Torvitec.BlueControl.Core.Menus.Conditions.Visitors
{
	public interface IConditionVisitor
	{
		void Visit(ICondition condition, Menu menu, IMenuLifecycle lifecycle);
	}
}
