using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ObsaTra
{
    public static class HardwareInfo
    {
        /// <summary>
        /// The machine id of this computer for the given app: the machine's name, processor
        /// count and OS version hashed with the app code, as five groups of four hex digits.
        /// </summary>
        public static string GenerateUID(string appCode)
        {
            string facts = Environment.MachineName + "|" + Environment.ProcessorCount + "|" + Environment.OSVersion + "|" + appCode;
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(facts));
            }
            string hex = string.Concat(hash.Take(10).Select(b => b.ToString("X2")));
            return string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 4, 4)));
        }
    }
}
