using System;

namespace ProjectPangServer.MIEnvironment
{
    /// <summary>
    /// Server side string cipher; the same 3DES as gFunction.EnscriptionMD5/DescriptionMD5.
    /// </summary>
    public static class MIEncrypt
    {
        /// <summary>
        /// Decodes a value written by gFunction.EnscriptionMD5. A value that does not decode gives "".
        /// </summary>
        public static string DecryptString(string s)
        {
            try
            {
                return gFunction.DescriptionMD5(s);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
