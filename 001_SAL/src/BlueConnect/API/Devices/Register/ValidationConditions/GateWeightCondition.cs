/*
 * Supplies the short character "W" and a MaxLength of 4 to ValdiationCondition.
 */
namespace SAL.BlueConnect.API.Devices.Register.ValidationConditions
{
	class GateWeightCondition : ValdiationCondition
	{


		public override string ShortCharacter => "W";
		public override int MaxLength => 4;

		public GateWeightCondition() : base() { }
	}
}
