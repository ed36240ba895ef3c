/*
 * Decides whether a plugin command may run, accepting either a saved per-user license key or a
 * trial period counted from a first-use date kept in an encrypted file. Run derives both file
 * names from the Rhino license user name, checks any saved key through ValidateLicenseKey, then
 * reads or creates the start date and leads the user through trial, request-file and key-entry
 * dialogs. Encrypt and Decrypt share one password-based AES scheme, so text comes back only under
 * the password it was written with. Static fields keep the outcome for the session: a validated
 * key, or a trial prompt already shown, makes later calls return true without dialogs.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Rhino;
using Rhino.Commands;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.DocObjects;
using Rhino.PlugIns;

namespace PJ_Settings
{
    internal class Check
    {
        public static string version = "0.0.9";
        /// <summary>
        /// Trial length in whole days. The trial holds while fewer than this many days have passed
        /// since the stored start date, so on day 90 it has ended.
        /// </summary>
        const int trialTime = 90;
        /// <summary>
        /// Holds the key most recently read from the license file or typed in and accepted.
        /// </summary>
        static string m_license_key;
        /// <summary>
        /// Cached across calls. Once this is true, Run returns immediately.
        /// </summary>
        static bool m_license_key_isvalid;
        /// <summary>
        /// Set when the trial dialog has been shown. From then on, Run returns true for the rest of
        /// the session, whatever the day count.
        /// </summary>
        static bool trial_date_checked = false;
        /// <summary>
        /// Used as the title of the key-entry box.
        /// </summary>
        const string pj = "AllaRia4Rhino";

        /// <summary>
        /// Turns text into Base64 AES ciphertext. The UTF-16 bytes are encrypted with a 32-byte key
        /// and then a 16-byte IV, read in that order from one PBKDF2 stream (SHA-256, 1000 rounds)
        /// over the password and a fixed salt. The same text and password therefore give the same
        /// output, and Decrypt recovers the text by repeating the same derivation.
        /// </summary>
        static string Encrypt(string clearText, string pass)
        {
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pass, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }, 1000, HashAlgorithmName.SHA256);
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        // Closing writes the final padded block into ms. ToArray is read only
                        // afterwards, so the Base64 covers the whole ciphertext.
                        cs.Close();
                    }

                    clearText = Convert.ToBase64String(ms.ToArray());
                }
            }
            return clearText;
        }

        /// <summary>
        /// Reverses Encrypt. Malformed Base64 or a wrong password can throw, and the callers catch
        /// that to treat the input as invalid.
        /// </summary>
        static string Decrypt(string cipherText, string pass)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pass, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }, 1000, HashAlgorithmName.SHA256);
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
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

        public static bool Run()
        {
            // The user name keys both file names and the license check. The serial number stands
            // in when no user name is set.
            string sUserName = Rhino.RhinoApp.LicenseUserName;
            if (string.IsNullOrEmpty(sUserName))
                sUserName = Rhino.RhinoApp.SerialNumber;

            string fl = "settingsl_" + sUserName + ".3dr";
            // Both files live in a packages folder under the roaming application data directory.
            string flpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages", fl);

            string fd = "settingsd_" + sUserName + ".3dr";
            string fdpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages", fd);

            bool trial_mode = false;

            // A key validated earlier in this session ends the check without touching the files.
            if (m_license_key_isvalid)
                return true;

            // Cleared first so that a missing or unreadable file leaves null, which
            // ValidateLicenseKey rejects.
            m_license_key = null;

            try
            {
                using (StreamReader sr = new StreamReader(flpath))
                {
                    m_license_key = sr.ReadToEnd();
                }
            }
            catch { }

            // A saved key counts only if it decrypts, with the user name as password, to the
            // plugin's id string. This binds it to both this user and this plugin.
            m_license_key_isvalid = ValidateLicenseKey(m_license_key, PlugIn.IdFromName("PJ_Settings").ToString(), sUserName);

            if (m_license_key_isvalid)
                return true;

            DateTime d1 = new DateTime();

            // Any failure to read, decrypt or parse the date file lands in the catch. The catch
            // stores today's date, making today the trial's first day.
            try
            {
                using (StreamReader sr = new StreamReader(fdpath))
                {
                    string t = sr.ReadToEnd();
                    t = Decrypt(t, PlugIn.IdFromName("PJ_Settings").ToString());
                    d1 = DateTime.Parse(t, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                string t = DateTime.Now.Date.ToString(System.Globalization.CultureInfo.InvariantCulture);
                t = Encrypt(t, PlugIn.IdFromName("PJ_Settings").ToString());
                // WriteLine adds a line break, which Convert.FromBase64String skips as whitespace
                // when the file is read back.
                using (StreamWriter sw = new StreamWriter(fdpath))
                {
                    sw.WriteLine(t);
                    sw.Close();
                }
                // Re-reading goes through the same steps as a normal start. Errors here are not
                // caught and leave Run as an exception.
                using (StreamReader sr = new StreamReader(fdpath))
                {
                    t = sr.ReadToEnd();
                    t = Decrypt(t, PlugIn.IdFromName("PJ_Settings").ToString());
                    d1 = DateTime.Parse(t, System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            // Today's date is sent through the invariant string form so both dates are midnight
            // values and diff.Days counts whole days. For example, a start date 10 days back gives
            // dd 10, trial mode and rem 80.
            string d2 = DateTime.Now.Date.ToString(System.Globalization.CultureInfo.InvariantCulture);
            DateTime final = DateTime.Parse(d2, System.Globalization.CultureInfo.InvariantCulture);
            TimeSpan diff = final - d1;
            int dd = diff.Days;
            if (dd < trialTime) trial_mode = true;
            int rem = trialTime - (dd);

            if (trial_date_checked)
                return true;

            if (((trial_mode) && (!trial_date_checked)))
            {
                if (trial_date_checked)
                    return true;

                string msg = "You have " + rem.ToString() + " day(s) left \nWould you want to specify a license key?";
                Rhino.UI.ShowMessageResult result = Rhino.UI.Dialogs.ShowMessage(msg, "AllaRia4Rhino Trial License", Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Information);
                trial_date_checked = true;

                // Declining keeps the trial running. Answering yes falls through to the key
                // prompts, where a later no returns false even within the trial.
                if (result == ShowMessageResult.No)
                    return true;

            }

            if (!m_license_key_isvalid)
            {
                string name = "AllaRia4Rhino";

                string msg = "A valid license key was not found.\nWould you like to specify/purchase a license key?";
                Rhino.UI.ShowMessageResult result = Rhino.UI.Dialogs.ShowMessage(msg, name, Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Question);
                // Declining here ends the check as not allowed.
                if (result == ShowMessageResult.No)
                    return false;

                msg = "Do you already have a license key?";
                result = Rhino.UI.Dialogs.ShowMessage(msg, name, Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Question);
                if (result == ShowMessageResult.No)
                {
                    // The request text joins the user name, serial number, installation type, the
                    // first character of the version string and a platform tag. It is then
                    // encrypted under the plugin id and written to the desktop for the user to
                    // send in.
                    string temp = Rhino.RhinoApp.LicenseUserName + " :: " + Rhino.RhinoApp.SerialNumber + " :: " +
                                  Rhino.RhinoApp.InstallationTypeString + " :: " + Rhino.RhinoApp.Version.ToString()[0] + " :: win";

                    var bytelicense = Encrypt(temp, PlugIn.IdFromName("PJ_Settings").ToString());
                    string d = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    string fpath = Path.Combine(d, @"AllaRiaGet.license");
                    using (StreamWriter sw = new StreamWriter(fpath))
                    {

                        sw.Write(bytelicense);
                        sw.Close();
                    }
                    msg = "Send the AllaRiaGet.license file created on your DESKTOP to license@plugin-licensing.example to obtain a license";
                    Rhino.UI.Dialogs.ShowMessage(msg, "Buy license", Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Information);
                    return false;
                }

                // Allows up to three tries. Cancelling the box uses up a try without showing the
                // warning.
                for (int i = 0; i < 3; i++)
                {
                    msg = "Please enter a valid license key.";
                    string licenseKey;
                    bool rc = Rhino.UI.Dialogs.ShowEditBox(pj, msg, null, false, out licenseKey);
                    if (rc)
                    {
                        // A typed key is checked the same way as a saved one. When it passes, it
                        // is written to the license file so the next session validates at startup.
                        m_license_key_isvalid = ValidateLicenseKey(licenseKey, PlugIn.IdFromName("PJ_Settings").ToString(), sUserName);
                        if (m_license_key_isvalid)
                        {
                            m_license_key = licenseKey;
                            using (StreamWriter sw = new StreamWriter(flpath))
                            {
                                sw.Write(licenseKey);
                                sw.Close();
                            }
                            Rhino.UI.Dialogs.ShowMessage("Thank you!", "Your license has been validated.");
                            break;
                        }
                        msg = "The license key you specified is invalid.";
                        Rhino.UI.Dialogs.ShowMessage(msg, name, Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Warning);
                    }
                }
            }
            // Reached after three failed or cancelled tries.
            if (!m_license_key_isvalid)
            {
                string name = "AllaRia4Rhino";

                string msg = "A valid license key was not found. AllaRia will not run without a valid license.";
                Rhino.UI.Dialogs.ShowMessage(msg, name, Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Stop);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if the specified license key is valid.
        /// </summary>
        /// <param name="pText">License key to check for validity</param>
        /// <returns>
        /// True if the specified license key is valid; otherwise false.
        /// </returns>
        static bool ValidateLicenseKey(string pText, string pass, string usr)
        {
            bool rc = false;

            // Keys shorter than eight characters are rejected before any decryption.
            if (string.IsNullOrEmpty(pText) || pText.Length < 8)
                return rc;

            string decr_text;
            try
            {
                // The user name is the password here, so a key made for another user fails to
                // decrypt or decrypts to other text. Any exception counts as invalid.
                decr_text = Decrypt(pText, usr);
            }
            catch
            {
                return false;
            }
            // decoded message should match 'encryption' password

            if (decr_text.Equals(pass))
                return true;

            if (!decr_text.Equals(pass))
                return false;

            return rc;
        }

    }
}
