/*
 * Defines four error correction levels as a plain enumeration.
 */
namespace QRCodeEncoderLibrary
{
	/// <summary>
	/// Members take the default underlying values 0 through 3, in declaration order.
	/// </summary>
	public enum ErrorCorrection
	{
		L,
		M,
		Q,
		H
	}
}
