/*
 * Supplies the short character "X" and a MaxLength of 5 to ValdiationCondition.
 */
namespace SAL.BlueConnect.API.Devices.Register.ValidationConditions
{
	class GateWidthCondition : ValdiationCondition
	{

		public override string ShortCharacter => "X";
		public override int MaxLength => 5;

		public GateWidthCondition() : base() { }
	}
}
