/*
 * Supplies the short character "Y" and a MaxLength of 5 to ValdiationCondition.
 */
namespace SAL.BlueConnect.API.Devices.Register.ValidationConditions
{
	class GateHeightCondition : ValdiationCondition
	{

		public override string ShortCharacter => "Y";
		public override int MaxLength => 5;

		public GateHeightCondition() : base() { }
	}
}
