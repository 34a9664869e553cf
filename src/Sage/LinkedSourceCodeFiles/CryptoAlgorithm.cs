/*
 * Lists the encryption algorithms that can be chosen by number, where zero means none.
 */
namespace Sage.LinkedSourceCodeFiles
{
	internal enum CryptoAlgorithm
	{

		None = 0,
		DES = 1,
		RC2 = 2,
		Rijndael = 3,
		TripleDES = 4,
	}
}
