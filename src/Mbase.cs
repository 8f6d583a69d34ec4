/*
 * Static helpers shared across the program. Registry settings are stored as DES-encrypted hex
 * under HKCU\SOFTWARE\AutoEran. A DES pair writes and reads uppercase hex. Other helpers format
 * the first network adapter with a non-empty hardware address, generate random strings, convert
 * Unix timestamps and check for ASCII digits. SetReg and GetReg pass the same key to Encrypt and
 * Decrypt, so stored values round-trip only through this pair. The class also holds Win32
 * window-message, hit-test and window-animation constant values.
 */
using System;
using System.Text;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace SyriNix
{
    public static class Mbase
    {
        /// <summary>
        /// Win32 message, hit-test, system-command and AnimateWindow flag values, for handlers that
        /// process raw window messages.
        /// </summary>
        public const int WM_NCHITTEST = 0x0084;
        public const int HT_LEFT = 10;
        public const int HT_RIGHT = 11;
        public const int HT_TOP = 12;
        public const int HT_TOPLEFT = 13;
        public const int HT_TOPRIGHT = 14;
        public const int HT_BOTTOM = 15;
        public const int HT_BOTTOMLEFT = 16;
        public const int HT_BOTTOMRIGHT = 17;
        public const int HT_CAPTION = 0x2;
        public const int HTCLIENT = 0x1;
        public const int HTCAPTION = 0x2;
        public const int WM_NCLBUTTONDBLCLK = 0xA3;
        public const int WM_SYSCOMMAND = 0x112;
        public const int SC_MAXMIZE = 0xF030;
        public const int WM_NCACTIVATE = 0x0086;
        public const int WM_FALSE = 0;
        public const int WM_TRUE = 1;
        public const int AW_HOR_POSITIVE = 0x00000001;
        public const int AW_HOR_NEGATIVE = 0x00000002;
        public const int AW_VER_POSITIVE = 0x00000004;
        public const int AW_VER_NEGATIVE = 0x00000008;
        public const int AW_CENTER = 0x00000010;
        public const int AW_HIDE = 0x00010000;
        public const int AW_ACTIVATE = 0x00020000;
        public const int AW_SLIDE = 0x00040000;
        public const int AW_BLEND = 0x00080000;
        public const int APPVER = 0;
        public const int BUYVER = 1;

        public static void SetReg(string strName, string strValue)
        {
            // The value is encrypted before storing. SOFTWARE is opened writable, and CreateSubKey
            // opens the subkey when it already exists, so repeated calls overwrite the named
            // value.
            string strValue1 = Encrypt(strValue, "REGKEYPH");
            RegistryKey MyKey = Registry.CurrentUser.OpenSubKey("SOFTWARE", true);
            RegistryKey MyKey2 = MyKey.CreateSubKey("AutoEran");
            MyKey2.SetValue(strName, strValue1);//第一个参数为Key的新值，第二个参数为名称
            MyKey2.Close();
            MyKey.Close();
        }

        public static string GetReg(string strKey)
        {
            RegistryKey MyKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\AutoEran");
            if (MyKey == null) { return null; }
            string[] strs = MyKey.GetValueNames();
            // Names are scanned for an exact, case-sensitive match before reading, so a missing
            // value returns null without calling GetValue; a value that fails to decrypt also
            // comes back as null.
            foreach (string item in strs)
            {
                if (item == strKey)
                {
                    string strValue = Decrypt(MyKey.GetValue(strKey).ToString(), "REGKEYPH");
                    MyKey.Close();
                    return strValue;
                }
            }
            MyKey.Close();
            return null;
        }

        public static bool IsExistReg(string strName)
        {
            RegistryKey MyKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\AutoEran");
            if (MyKey == null) { return false; }
            string[] strs = MyKey.GetValueNames();
            // Closing here is harmless because the value names were already copied into the array.
            MyKey.Close();
            for (int i = 0; i < strs.Length; i++)
            {
                if (strs[i] == strName)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsExistOtherReg()
        {
            // Only the presence of this separate subkey is tested; none of its values are read.
            RegistryKey MyKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\AutoEran64");
            if (MyKey == null) { return false; }
            MyKey.Close();
            return true;
        }

        public static string GetMoAddress()
        {
            string hw = string.Empty;
            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Takes the first adapter, in enumeration order, whose address text is
                    // non-empty; any exception is swallowed and whatever hw holds is returned.
                    if (!ni.GetPhysicalAddress().ToString().Equals(""))
                    {
                        hw = ni.GetPhysicalAddress().ToString();
                        // The insert positions 2, 5, 8, 11 and 14 allow for each dash already
                        // added, so AABBCCDDEEFF becomes AA-BB-CC-DD-EE-FF.
                        for (int i = 1; i < 6; i++)
                        {
                            hw = hw.Insert(3 * i - 1, "-");
                        }
                        break;
                    }
                }
            }
            catch { }
            return hw;
        }

        public static string GetRnd(int length, bool useNum = true, bool useLow = true, bool useUpp = true, bool useSpe = false, string custom = "")
        {
            byte[] b = new byte[4];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            // The alphabet is the custom characters followed by each enabled set, so custom
            // characters raise their own odds. A length of 0 returns null, because s starts as
            // null.
            string s = null; string str = custom;
            if (useNum == true) { str += "0123456789"; }
            if (useLow == true) { str += "abcdefghijklmnopqrstuvwxyz"; }
            if (useUpp == true) { str += "ABCDEFGHIJKLMNOPQRSTUVWXYZ"; }
            if (useSpe == true) { str += @"!@#$%&*//\?"; }
            for (int i = 0; i < length; i++)
            {
                rng.GetBytes(b);
                // Four random bytes give an unsigned value reduced modulo the alphabet length.
                // With the default 62 characters, a value of 100 gives index 38, the letter C.
                // Math.Max avoids a zero divisor, but with an empty alphabet Substring then
                // throws.
                int index = (int)(BitConverter.ToUInt32(b, 0) % (uint)Math.Max(str.Length, 1));
                s += str.Substring(index, 1);
            }
            return s;
        }

        public static string Encrypt(string eString, string eKey = "")
        {
            // An empty key selects the default. Only the first eight characters are used, as both
            // the DES key and the IV. A shorter key makes Substring throw, and like any failure
            // here, including null input, the method returns null.
            string Key = (eKey == "") ? @"DEFKEYPH" : eKey;
            try
            {
                byte[] rgbKey = Encoding.ASCII.GetBytes(Key.Substring(0, 8));
                byte[] rgbIV = rgbKey;
                byte[] inputByteArray = Encoding.UTF8.GetBytes(eString);
                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                StringBuilder ret = new StringBuilder();
                foreach (byte b in mStream.ToArray())
                {
                    // Each cipher byte becomes two uppercase hex digits. PKCS7 padding rounds the
                    // cipher up to whole 8-byte blocks, so a 5-byte input gives 16 hex characters
                    // and an 8-byte input gives 32.
                    ret.AppendFormat("{0:X2}", b);
                }
                return ret.ToString();
            }
            catch { return null; }
        }

        public static string Decrypt(string dString, string dKey = "")
        {
            string Key = (dKey == "") ? @"DEFKEYPH" : dKey;
            try
            {
                // Here the whole key string is used, so it must be exactly eight ASCII characters
                // for DES; any other length makes CreateDecryptor throw, and null is returned.
                byte[] rgbKey = Encoding.ASCII.GetBytes(Key);
                byte[] rgbIV = rgbKey;
                // Hex pairs are parsed back into bytes, and the shift drops an odd trailing
                // character. Non-hex text, a wrong key or bad padding all end in null.
                byte[] inputByteArray = new byte[dString.Length >> 1];
                for (int x = 0; x < dString.Length >> 1; ++x)
                {
                    int i = (Convert.ToInt32(dString.Substring(x * 2, 2), 16));
                    inputByteArray[x] = (byte)i;
                }
                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream,
                    dCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                return Encoding.UTF8.GetString(mStream.ToArray());
            }
            catch { return null; }
        }

        public static System.DateTime TimestampToDateTime(long timestamp)
        {
            // The epoch is converted to local time, so the result is local. The timestamp is in
            // seconds and one second is 10,000,000 ticks, so 60 adds one minute.
            System.DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            TimeSpan toNow = new TimeSpan(timestamp * 10000000);
            return dateTimeStart.Add(toNow);
        }

        public static DateTime GetTime(string timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Appending seven zeros multiplies the seconds by 10,000,000 as text, so "60" becomes
            // 600000000 ticks. Non-numeric input throws here, since nothing catches it.
            long lTime = long.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }

        public static bool IsNumeric(String str)
        {
            if ((str == null) || (str.Length == 0))
                return false;
            // Characters outside ASCII encode as '?', so they fail the check. Only 0 to 9 pass, so
            // signs, decimal points and spaces all give false.
            foreach (byte b in new ASCIIEncoding().GetBytes(str))
            {
                if ((b < 48) || (b > 57))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
