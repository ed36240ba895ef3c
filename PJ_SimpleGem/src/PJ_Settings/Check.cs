using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Security;
using System.Web;
using System.Linq;
using System.Globalization;

namespace PJ_Settings
{
    /// <summary>
    /// Licence and trial check. State is static, so a validated licence and the shown trial prompt
    /// persist across calls within one session.
    /// </summary>
    class Check
    {
        static string m_license_key; // leave null until users specifies a valid key
        static bool m_license_key_isvalid; // false until license is validated
        const int trialTime = 90;  //Length of trial period
        static bool trial_date_checked; // trial date has been checked

        public static string version = "0.0.9";

        /// <summary>
        /// Implements harsh licensing scheme so that users
        /// don't loan or share their Rhino serial number or license file
        /// <para> 1. Validates install / purchase date.</para>
        /// </summary>
        /// <returns></returns>
        public static bool Run()
        {

            // 0. Init
            string user = Rhino.RhinoApp.LicenseUserName;
            // Falls back to the serial number when there is no licence user name. This value names
            // both files and is the pass for decrypting the licence key.
            if (string.IsNullOrEmpty(user)) user = Rhino.RhinoApp.SerialNumber;

            // Stores the licence key as entered, one file per user.
            string settingsl_name = "settings" + "l_" + user + ".3dr";
            string settingsl_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages", settingsl_name);

            // Stores the encrypted date of first run, keyed to the plug-in id.
            string settingsd_name = "settings" + "d_" + user + ".3dr";
            string settingsd_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages", settingsd_name);

            bool trialOver = false;

            // 1. Skip if already validated this runing session
            if (m_license_key_isvalid) return true;
            // Reset so that a failed read below leaves null, which ValidateLicenseKey rejects.
            m_license_key = null;

            // 2. First check if already licensed

            try
            {
                // A missing or unreadable file is swallowed by the empty catch and leaves the key
                // null.
                using (StreamReader sr = new StreamReader(settingsl_path))
                {
                    m_license_key = sr.ReadToEnd();
                }
            }
            catch
            {

            }

            // A key is valid only if it decrypts with the user value to exactly the plug-in id
            // string.
            m_license_key_isvalid = ValidateLicenseKey(m_license_key, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString(), user);
            if (m_license_key_isvalid) return true; // already validated, it's a full license

            // 3. If not licensed:  read the package data, if package is not found create it and don't do anything else

            DateTime packageDate = new DateTime();
            // Any failure to read, decrypt or parse lands in the catch, which restarts the date at
            // today.
            try
            {
                using (StreamReader sr = new StreamReader(settingsd_path))
                {
                    string install = sr.ReadToEnd();
                    install = Decrypt(install, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString());
                    packageDate = DateTime.Parse(install, CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                // write current date to package data (settings data)
                DateTime temp = DateTime.Now; temp = temp.Date;
                // Invariant culture keeps the write and the later Parse independent of the machine
                // locale.
                string install = temp.ToString(CultureInfo.InvariantCulture);
                install = Encrypt(install, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString());
                // The trailing newline from WriteLine is harmless, since FromBase64String ignores
                // whitespace.
                using (StreamWriter sw = new StreamWriter(settingsd_path))
                {
                    sw.WriteLine(install);
                    sw.Close();
                }
                // read date back from package again
                using (StreamReader sr = new StreamReader(settingsd_path))
                {
                    // Reads the file back so a new date goes through the same decrypt-and-parse
                    // path as an existing one.
                    install = sr.ReadToEnd();
                    install = Decrypt(install, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString());
                    packageDate = DateTime.Parse(install, CultureInfo.InvariantCulture);
                }
            }


            // Get actual date
            DateTime now = DateTime.Now; now = now.Date;
            // Round-tripping through the invariant string keeps a date-only value, so span.Days
            // counts whole days.
            string newDate = now.ToString(CultureInfo.InvariantCulture);
            DateTime date = DateTime.Parse(newDate, CultureInfo.InvariantCulture);
            TimeSpan span = date - packageDate;
            // A package date 30 days back gives totspan 30 and daysleft 60.
            int totspan = span.Days;

            // decide if it is still within the trial period
            if (totspan < trialTime) trialOver = true;

            // days left to use
            int daysleft = trialTime - totspan;

            // message dialog show only once during runtime
            if (trial_date_checked) return true;

            // 4. TRIAL ONLY, no licensed validated:

            if (trialOver && !trial_date_checked)
            {
                if (trial_date_checked) return true;

                string msg1 = @"You have " + daysleft.ToString() + " day(s) left \nWould you want to specify a license key?";
                Rhino.UI.ShowMessageResult res1 = Rhino.UI.Dialogs.ShowMessage(msg1, @"AllaRia4Rhino Trial License", Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Information);
                // Set before checking the answer, so the prompt appears once per session whatever
                // is chosen.
                trial_date_checked = true; // only display once
                // Answering No during the trial returns true without a key.
                if (res1 == Rhino.UI.ShowMessageResult.No) return true;
            }

            // 5. ACTUAL LICENSE: save in Rhinoceros package

            if (!m_license_key_isvalid)
            {
                // This is reached after Yes at the trial prompt, or once totspan reaches
                // trialTime.
                string msg1 = "A valid license key was not found.\nWould you like to specify/purchase a license key?";
                Rhino.UI.ShowMessageResult res1 = Rhino.UI.Dialogs.ShowMessage(msg1, pj, Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Question);
                if (res1 == Rhino.UI.ShowMessageResult.No) return false;

                msg1 = "Do you already have a license key?";
                res1 = Rhino.UI.Dialogs.ShowMessage(msg1, pj, Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Question);
                if (res1 == Rhino.UI.ShowMessageResult.No)
                {
                    // The request holds user name, serial, installation type, only the first
                    // character of the version string and a platform tag, encrypted with the
                    // plug-in id.
                    string mds1 = Rhino.RhinoApp.LicenseUserName + " :: " + Rhino.RhinoApp.SerialNumber + " :: " + Rhino.RhinoApp.InstallationTypeString + " :: " + Rhino.RhinoApp.Version.ToString()[0].ToString() + @" :: win";
                    string md1 = Encrypt(mds1, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString());
                    string UserDesktopFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    string mda = Path.Combine(UserDesktopFolder, "AllaRiaGet.license");
                    using (StreamWriter sw = new StreamWriter(mda))
                    {
                        sw.Write(md1);
                        sw.Close();
                    }
                    msg1 = "Send the AllaRiaGet.license file created on your DESKTOP to license@gemplugin.example to obtain a license";
                    Rhino.UI.Dialogs.ShowMessage(msg1, @"Buy license", Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Information);
                    return false;
                }

                // try three times
                for (int i = 0; i < 3; i++)
                {
                    msg1 = "Please enter a valid license key.";
                    bool rc = Rhino.UI.Dialogs.ShowEditBox(pj, msg1, null, false, out string key);
                    if (rc)
                    {
                        // save the validate license key to disk
                        m_license_key_isvalid = ValidateLicenseKey(key, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString(), user);
                        if (m_license_key_isvalid)
                        {
                            m_license_key = key;
                            // Overwrites the licence file, which step 2 reads on the next session.
                            using (StreamWriter sw = new StreamWriter(settingsl_path))
                            {
                                sw.Write(key);
                                sw.Close();
                            }
                            Rhino.UI.Dialogs.ShowMessage("Thank you!", "Your license has been validated.");
                            break;
                        }
                        else
                        {
                            msg1 = "The license key you specified is invalid.";
                            Rhino.UI.Dialogs.ShowMessage(msg1, pj, Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Warning);
                        }
                    }
                }
            }
            // Reached after three invalid or cancelled attempts.
            if (!m_license_key_isvalid)
            {
                string msg1 = "A valid license key was not found. AllaRia will not run without a valid license.";
                Rhino.UI.Dialogs.ShowMessage(msg1, pj, Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Error);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Caption for the licence dialogs.
        /// </summary>
        const string pj = @"AllaRia4Rhino";


        /// <summary>
        /// Verifies license key validity. 
        /// The key is the product id (pass) ecrypted with the user license name (or serial number)
        /// Limitation: all pj4r versions are locked to a single serial number
        /// </summary>
        /// <param name="pText"></param>
        /// <returns></returns>
        static bool ValidateLicenseKey(string pText, string pass, string usr)
        {
            // parameter check first
            if (string.IsNullOrEmpty(pText) || pText.Length < 8)
                return false;

            // Decrypting with the wrong user value usually throws on padding or yields text that
            // does not equal pass. Both return false.
            string plainText;
            try
            {
                plainText = Decrypt(pText, usr);
            }
            catch
            {
                return false;
            }

            // compare decrypted text with product id

            if (plainText.Equals(pass)) return true;

            if (!plainText.Equals(pass)) return false; // check if decryption failed, encryption key would be different

            return false;
        }

        /// <summary>
        /// Encrypt a given text string with a pass phrase
        /// </summary>
        /// <param name="clearText">text to encrypt</param>
        /// <param name="pass">pass phrase</param>
        /// <returns>encrypted, base64 encoded string</returns>
        static string Encrypt(string clearText, string pass)
        {
            // UTF-16 bytes. Decrypt must use the same encoding.
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);
            using (Aes encryptor = Aes.Create())
            {
                // The fixed salt and 1000 iterations make key and IV depend only on pass, so equal
                // text and pass always give equal output.
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pass, new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c }, 1000, HashAlgorithmName.SHA256);
                // The first 32 bytes form the AES-256 key and the next 16 the IV. This order must
                // match Decrypt.
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        // Close flushes the final padded block before ms.ToArray is read.
                        cs.Close();
                    }
                    // Base64 lets the result be stored and read as text.
                    clearText = Convert.ToBase64String(ms.ToArray());
                }
            }
            return clearText;
        }

        /// <summary>
        /// Decrypt a given text string with a pass phrase
        /// </summary>
        /// <param name="cipherText">text to decrypt (encoded as a base46 stirng)</param>
        /// <param name="pass">pass phrase</param>
        /// <returns>decrypted text as string</returns>
        static string Decrypt(string cipherText, string pass)
        {
            // Throws FormatException on non-Base64 input, which callers catch.
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pass, new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c }, 1000, HashAlgorithmName.SHA256);
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    // Close flushes the final block. A wrong key typically throws here on invalid
                    // padding.
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        cs.Close();
                    }
                    cipherText = Encoding.Unicode.GetString(ms.ToArray());
                }
            }
            return cipherText;
        }


    }
}
