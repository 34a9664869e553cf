/*
 * Supplies symmetric algorithm names as strings taken from the System.Security.Cryptography base
 * class names, with None as the empty string.
 */
using System.Security.Cryptography;

namespace Sage.LinkedSourceCodeFiles
{
    internal static class CryptoAlgorithmName
    {
        #region Public Properties
        public static string None
        {
            get { return string.Empty; }
        }

        public static string DES
        {
            // typeof(DES).Name yields the simple class name, without its namespace.
            get { return typeof(DES).Name; }
        }

        public static string RC2
        {
            get { return typeof(RC2).Name; }
        }

        public static string Rijndael
        {
            get { return typeof(Rijndael).Name; }
        }

        public static string TripleDES
        {
            get { return typeof(TripleDES).Name; }
        }
        #endregion
    }
}
