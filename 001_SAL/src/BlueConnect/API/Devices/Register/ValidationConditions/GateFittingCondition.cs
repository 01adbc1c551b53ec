/*
 * Supplies the short character "B" and a MaxLength of 2 to ValdiationCondition.
 */
namespace SAL.BlueConnect.API.Devices.Register.ValidationConditions
{
	class GateFittingCondition : ValdiationCondition
	{

		public override string ShortCharacter => "B";
		public override int MaxLength => 2;

		public GateFittingCondition() : base() { }
	}
}
