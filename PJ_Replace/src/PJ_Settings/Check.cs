/*
 * Decides whether the plug-in may run, using a license key or a trial period, and a command calls
 * Check.Run before it does anything else. Run accepts a key already validated in this session,
 * then a key read from a per-user file, then a trial timed from a first-run date that is kept
 * encrypted in a second per-user file. If none of these holds, Run asks for a key up to three
 * times or writes a request file to the desktop. Encrypt and Decrypt share one password-based AES
 * scheme, and ValidateLicenseKey uses it to check keys. The static fields keep their values across
 * calls within one Rhino session.
 */
using Rhino.PlugIns;
using Rhino.UI;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PJ_Settings
{
    class Check
    {
        public static string version = "0.0.9";

        /// <summary>
        /// The trial holds while the whole-day count is below this value. Example: day 0 through
        /// day 89 pass, and day 90 does not.
        /// </summary>
        const int trialTime = 90; // Trial duration in days

        // Holds the current install license key
        static string m_license_key = null;

        // True when the license key has been validated.
        static bool m_license_key_isvalid = false;

        /// <summary>
        /// Set after the trial dialog is first shown. Once it is set, later Run calls return true
        /// at the trial step without showing the dialog again.
        /// </summary>
        static bool trial_date_checked = false;

        /// <summary>
        /// Caption text for most dialogs that Run shows.
        /// </summary>
        private const string pj = "AllaRia4Rhino";

        /// <summary>
        /// Encodes the text as UTF-16 bytes, encrypts it with AES, and returns Base64. The key and
        /// IV both come from one PBKDF2 stream (SHA-256, 1000 iterations, fixed salt bytes) over
        /// pass, so the same pass always gives the same key and IV, which is what lets Decrypt
        /// reverse the result.
        /// </summary>
        private static string Encrypt(string clearText, string pass)
        {
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);
            using (Aes en = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pass, new byte[] { 0x00, 0x00, 0x00,
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }, 1000, HashAlgorithmName.SHA256);
                // GetBytes continues the same stream, so the 32-byte key must be drawn before the
                // 16-byte IV here and in Decrypt, or the two will not match.
                en.Key = pdb.GetBytes(32);
                en.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, en.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        // Closing the CryptoStream writes the final padded block into ms before
                        // ToArray reads it.
                        cs.Close();
                    }
                    clearText = Convert.ToBase64String(ms.ToArray());
                }

            }
            return clearText;
        }

        /// <summary>
        /// Reverses Encrypt: it turns the Base64 into bytes, decrypts them with AES using the same
        /// key and IV derived from pass, and reads the result as UTF-16. Text that is not valid
        /// Base64 throws, and a wrong pass or damaged data can throw when the stream closes; both
        /// callers catch these errors.
        /// </summary>
        private static string Decrypt(string cipherText, string pass)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes en = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pass, new byte[] { 0x00, 0x00, 0x00,
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }, 1000, HashAlgorithmName.SHA256);
                en.Key = pdb.GetBytes(32);
                en.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, en.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        cs.Close();
                    }
                    cipherText = System.Text.Encoding.Unicode.GetString(ms.ToArray());
                }
            }
            return cipherText;
        }

        /// <summary>
        /// Returns true when the plug-in may run. A valid trial also returns true when the user
        /// declines to enter a key, and returns false only after a refusal, a key request, or three
        /// failed key entries.
        /// </summary>
        public static bool Run()
        {
            // The user name forms part of both file names and is the password used to decrypt
            // license keys. When no license user name is set, the serial number is used instead.
            string username = Rhino.RhinoApp.LicenseUserName;
            if (String.IsNullOrEmpty(username))
                username = Rhino.RhinoApp.SerialNumber;

            string license_filename = "settingsl_" + username + ".3dr";
            string license_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages" , license_filename);

            string date_filename = "settingsd_" + username + ".3dr";
            string date_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages", date_filename);

            bool trial_is_valid = false;

            // A key already validated in this session skips all file and dialog work.
            if (m_license_key_isvalid)
                return true;

            m_license_key = null;

            // Try to open an existing license key file.  If one does not exist, then catch!
            try {
                using (StreamReader sr = new StreamReader(license_path)) {
                    m_license_key = sr.ReadToEnd();
                }
            }
            catch { }
            // If the license file is missing or unreadable, the key stays null and
            // ValidateLicenseKey rejects it, so control moves on to the trial check. The expected
            // plaintext is the plug-in ID string.
            m_license_key_isvalid = ValidateLicenseKey(m_license_key, PlugIn.IdFromName("PJ_Settings").ToString(), username);
            if (m_license_key_isvalid)
                return true;

            // Any failure to read, decrypt or parse the date file lands in the catch below, which
            // treats the file as absent and writes a new one holding today's date.
            DateTime old_date = new DateTime();
            try {
                    using (StreamReader sr = new StreamReader(date_path))
                    {
                        string formatted_old_Date = sr.ReadToEnd();
                        // The stored date is decrypted with the plug-in ID string as the password.
                        formatted_old_Date = Decrypt(formatted_old_Date, PlugIn.IdFromName("PJ_Settings").ToString());

                        old_date = DateTime.Parse(formatted_old_Date, CultureInfo.InvariantCulture);
                    }
                }
                catch
                {
                    // No file.  Create one.
                    var raw_old_Date = DateTime.Now;
                    // Only the date part is kept, so the day count below compares two midnights.
                    raw_old_Date = raw_old_Date.Date;
                    string string_date = raw_old_Date.ToString(CultureInfo.InvariantCulture);

                    string_date = Encrypt(string_date, PlugIn.IdFromName("PJ_Settings").ToString());
                    // The new file is written and then read back through the same
                    // decrypt-and-parse path, so old_date always comes from the stored text.
                    using (StreamWriter sr = new StreamWriter(date_path))
                    {
                        sr.WriteLine(string_date);
                        sr.Close();
                    }

                    using (StreamReader sr = new StreamReader(date_path))
                    {
                        string_date = sr.ReadToEnd();
                        string_date = Decrypt(string_date, PlugIn.IdFromName("PJ_Settings").ToString());

                        old_date = DateTime.Parse(string_date, CultureInfo.InvariantCulture);
                    }
                }

                var raw_date = DateTime.Now;
                raw_date = raw_date.Date;
                string formatted_date = raw_date.ToString(CultureInfo.InvariantCulture);

                // Today's date is round-tripped through the invariant format, so both dates are
                // parsed the same way.
                DateTime date_now = DateTime.Parse(formatted_date, CultureInfo.InvariantCulture);

                TimeSpan ts = date_now - old_date;
                // Days counts whole days. Example: a first run 10 days ago gives 10 here, and
                // remaining_days becomes 90 - 10 = 80.
                int differenceInDays = ts.Days;

                if (differenceInDays < trialTime)
                    trial_is_valid = true;

                int remaining_days = trialTime - differenceInDays;

                // Once the trial dialog has been shown this session, later calls return true here
                // without checking differenceInDays.
                if (trial_date_checked)
                    return true;

                // Check trial expiration - if we already got a license, don't care
                if (trial_is_valid && !trial_date_checked) {
                    if(trial_date_checked)
                        return true;

                string message = "You have " + remaining_days.ToString() + " day(s) left \n" +
                                "Would you want to specify a license key?";
                    var result3 = Rhino.UI.Dialogs.ShowMessage(
                        message,
                        pj + " Trial License",
                        ShowMessageButton.YesNo,
                        ShowMessageIcon.Information);

                    // The flag is set before the answer is read, so the trial dialog appears at
                    // most once per session.
                    trial_date_checked = true;

                    // Answering No keeps the trial going. Answering Yes moves on to the key
                    // prompts below, even while the trial is still valid.
                    if (result3 == ShowMessageResult.No)
                        return true;
                }

                // Reached when the trial has run out or the user chose Yes above. The flag is
                // always false here, because a valid key would already have returned.
                if (!m_license_key_isvalid)
                {
                    string message = "A valid license key was not found.\n" +
                                        "Would you like to specify/purchase a license key?";
                    var result = Rhino.UI.Dialogs.ShowMessage(
                        message,
                        pj,
                        ShowMessageButton.YesNo,
                        ShowMessageIcon.Question);

                    // No - don't specify license key
                    if (result == ShowMessageResult.No)
                        return false;

                    message = "Do you already have a license key?";
                    result = Rhino.UI.Dialogs.ShowMessage(
                        message,
                        pj,
                        ShowMessageButton.YesNo,
                        ShowMessageIcon.Question);

                    // No - User does not have a valid license key
                    if (result == ShowMessageResult.No) {

                    // The request text joins the Rhino user name, serial number, installation
                    // type, the first character of the version string and a platform tag. It is
                    // then encrypted with the plug-in ID string as the password.
                    string login_key = Rhino.RhinoApp.LicenseUserName + " :: " + Rhino.RhinoApp.SerialNumber + " :: "
                                        + Rhino.RhinoApp.InstallationTypeString + " :: " + Rhino.RhinoApp.Version.ToString()[0] + " :: " + "win";
                        string encrypted_key = Encrypt(login_key, PlugIn.IdFromName("PJ_Settings").ToString());

                        string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                        string userFile = Path.Combine(folderPath, "AllaRiaGet.license");

                        // An existing file of the same name on the desktop is overwritten.
                        using (StreamWriter sr = new StreamWriter(userFile)) {
                            sr.Write(encrypted_key);
                            sr.Close();
                        }

                        message = "Send the AllaRiaGet.license file created on your DESKTOP to license@plugin-vendor.example to obtain a license";
                        var x = Rhino.UI.Dialogs.ShowMessage(
                            message,
                            "Buy license",
                            ShowMessageButton.OK,
                            ShowMessageIcon.Information);

                        // The user has no key, so Run refuses, and the request file is the only
                        // thing left behind.
                        return false;
                    }

                    // Allows up to three tries. A cancelled edit box (rc false) also uses up a
                    // try, and after the last try control falls to the final check below.
                    for (int attempts = 0; attempts < 3; attempts++)
                    {
                        message = "Please enter a valid license key.";
                    string user_license_key;
                        bool rc = Rhino.UI.Dialogs.ShowEditBox(
                            pj,
                            message,
                            null,
                            false,
                            out user_license_key);

                        if (rc)
                        {
                            // The entered key is checked in the same way as the stored one,
                            // against this user name.
                            m_license_key_isvalid = ValidateLicenseKey(
                                user_license_key, PlugIn.IdFromName("PJ_Settings").ToString(), username);
                            if (m_license_key_isvalid)
                            {
                                m_license_key = user_license_key;
                                // Only a validated key is saved, and it overwrites the license
                                // file, so later sessions pass at the key-file step.
                                using (StreamWriter sr = new StreamWriter(license_path))
                                {
                                    sr.Write(user_license_key);
                                    sr.Close();
                                }
                                Rhino.UI.Dialogs.ShowMessage(
                                    "Thank you!",
                                    "Your license has been validated.");
                                break;
                            }
                            else
                            {
                                // Invalid license key - show error
                                message = "The license key you specified is invalid.";
                                Rhino.UI.Dialogs.ShowMessage(
                                        message,
                                        pj,
                                        ShowMessageButton.OK,
                                        ShowMessageIcon.Warning);
                            }
                        }
                    }
            }

                // Reached both when the tries ran out and when the loop broke on a valid key. The
                // flag tells the two cases apart.
                if (!m_license_key_isvalid)
                {
                    // Invalid license key - show error
                    string message = "A valid license key was not found. AllaRia will not run without a valid license.";
                    Rhino.UI.Dialogs.ShowMessage(
                            message,
                            pj,
                            ShowMessageButton.OK,
                            ShowMessageIcon.Stop);
                    return false;
                }
                else
                {
                    return true;
                }
            }

        /// <summary>
        /// A key is valid when decrypting pText with usr as the password yields exactly pass, which
        /// is the plug-in ID string. Null, empty or short text is rejected before any decryption,
        /// and any exception from Decrypt counts as invalid instead of reaching Run.
        /// </summary>
        private static bool ValidateLicenseKey(string pText, string pass, string usr)
        {
            if (string.IsNullOrEmpty(pText))
                return false;

            // Output from Encrypt is at least 24 characters (one 16-byte block in Base64), so this
            // test drops only text that cannot come from Encrypt.
            if (pText.Length < 8)
                return false;

            string license_string;
            try
            {
                license_string = Check.Decrypt(pText, usr);
            }
            catch
            {
                return false;
            };

            // Equals here is an ordinal, case-sensitive comparison.
            if (license_string.Equals(pass))
                return true;
            else if (!license_string.Equals(pass))
            {
                return false;
            }
            return false;
        }
    }
}
