/*
 * Value ranges an input can map between, with None at zero, which is also the default.
 */
namespace InControl
{
	public enum InputRangeType : int
	{
		None = 0,
		MinusOneToOne,
		OneToMinusOne,
		ZeroToOne,
		ZeroToMinusOne,
		OneToZero,
		MinusOneToZero,
		ZeroToNegativeInfinity,
		ZeroToPositiveInfinity,
		Everything
	}
}
