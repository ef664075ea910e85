/*
 * Node-kind tags for a binary JSON encoding, numbered from one, so zero matches none.
 */
namespace SimpleJSON
{
	public enum JSONBinaryTag
	{
		Array 		= 1,
		Class 		= 2,
		Value		= 3,
		IntValue	= 4,
		DoubleValue	= 5,
		BoolValue	= 6,
		FloatValue	= 7,
	}
}
