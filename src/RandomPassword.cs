using System.Security.Cryptography;
using System.Text;

namespace SolvoRix
{
    /// <summary>
    /// Random codes of upper-case letters and digits (the serial number's suffix).
    /// </summary>
    class RandomPassword
    {
        private const string Chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        public static string Generate(int Length)
        {
            byte[] RandomBytes = new byte[Length];
            new RNGCryptoServiceProvider().GetBytes(RandomBytes);
            StringBuilder Password = new StringBuilder();
            foreach (byte b in RandomBytes) Password.Append(Chars[b % Chars.Length]);
            return Password.ToString();
        }
    }
}
