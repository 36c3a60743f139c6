/*
 * Algorithm kinds, with PlainText as the zero default value.
 */
namespace SolnoLix.Core.Security
{
	public enum AlgorithmType
	{
		PlainText = 0,
		Encrypted,
		BS1,
		BS2
	}
}
