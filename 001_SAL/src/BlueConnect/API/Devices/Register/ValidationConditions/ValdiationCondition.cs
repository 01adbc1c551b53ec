/*
 * Abstract base that requires each condition to supply a short character and a MaxLength.
 */
namespace SAL.BlueConnect.API.Devices.Register.ValidationConditions
{
	abstract class ValdiationCondition
	{
		public abstract string ShortCharacter { get; }
		public abstract int MaxLength { get; }

		protected ValdiationCondition() { }
	}
}
