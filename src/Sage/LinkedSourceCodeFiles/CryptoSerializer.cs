/*
 * Reads files that were encrypted with a symmetric algorithm, chosen by number and created by the
 * name CryptoAlgorithmName gives it, and returns their text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Sage.LinkedSourceCodeFiles
{
	internal static class CryptoSerializer
	{
		public static string DecryptBinaryFileToString(string fileName, CryptoAlgorithm algorithm, byte[] key, byte[] iv)
		{
			using (SymmetricAlgorithm crypto = SymmetricAlgorithm.Create(AlgorithmName(algorithm)))
			using (ICryptoTransform decryptor = crypto.CreateDecryptor(key, iv))
			using (CryptoStream stream = new CryptoStream(new MemoryStream(File.ReadAllBytes(fileName)), decryptor, CryptoStreamMode.Read))
			using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}

		private static string AlgorithmName(CryptoAlgorithm algorithm)
		{
			switch (algorithm)
			{
				case CryptoAlgorithm.DES: return CryptoAlgorithmName.DES;
				case CryptoAlgorithm.RC2: return CryptoAlgorithmName.RC2;
				case CryptoAlgorithm.Rijndael: return CryptoAlgorithmName.Rijndael;
				case CryptoAlgorithm.TripleDES: return CryptoAlgorithmName.TripleDES;
				default: throw new ArgumentOutOfRangeException("algorithm");
			}
		}
	}
}
