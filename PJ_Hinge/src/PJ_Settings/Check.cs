/*
 * Gates plugin commands behind a license key, with a trial counted in days as the fallback. Run
 * first looks for a cached or stored key in a per-user folder under roaming application data. It
 * then tracks the trial from an encrypted first-use date file and, depending on dialog answers,
 * asks for a key, writes a request file to the desktop, or refuses. Encrypt and Decrypt wrap AES
 * with a key and IV derived by PBKDF2 from a password string. ValidateLicenseKey uses Decrypt to
 * accept a key only if it decrypts, with the user name as password, to the PJ_Settings id string.
 * The static fields keep their results for the rest of the Rhino session.
 */
using Rhino;
using Rhino.PlugIns;
using Rhino.UI;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace PJ_Settings
{
    /// <summary>
    /// Does plugin authentication and date checking on specified day.
    /// </summary>
    internal class Check
    {
        /// <summary>
        /// Specify the trial period in days (30, for example).
        /// </summary>
        private const int trialTime = 90;

       /// <summary>
       /// Plugin version stored here
       /// </summary>
        public static string version = "0.0.9";

        /// <summary>
        /// Key text last read from the license file or typed in; set to null on each Run that gets
        /// past the cached check, and replaced from input only by a key that validates.
        /// </summary>
        private static string m_license_key;
        /// <summary>
        /// Once true, every later Run in the session returns true at once, without touching files
        /// or dialogs.
        /// </summary>
        private static Boolean m_license_key_isvalid = false;
        /// <summary>
        /// Set when the trial dialog has been shown; from then on Run returns true at the trial
        /// check without showing it again, whatever the remaining days.
        /// </summary>
        private static bool trial_date_checked = false;

        /// <summary>
        /// Encryption function taking a text-string and key-string to encrypt the text-string
        /// </summary>
        /// <param name="clearText"></param>
        /// <param name="pass"></param>
        /// <returns></returns>
        static string Encrypt(string clearText, string pass)
        {
            // UTF-16 bytes, so Decrypt must decode with the same encoding to get the text back.
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);

            // Must match the salt in Decrypt byte for byte, or the derived key and IV differ and
            // decryption fails.
            byte[] bytesSalt = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 };

            using (Aes encryptor = Aes.Create())
            {
                // PBKDF2 with SHA-256 and 1000 iterations; successive GetBytes calls continue one
                // output stream, so the key is its first 32 bytes (AES-256) and the IV the next
                // 16.
                Rfc2898DeriveBytes derivedPassword = new Rfc2898DeriveBytes(pass, bytesSalt, 1000, HashAlgorithmName.SHA256);
                encryptor.Key = derivedPassword.GetBytes(32);
                encryptor.IV = derivedPassword.GetBytes(16);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(clearBytes, 0, clearBytes.Length);
                        // Closing flushes the final padded block into memoryStream; reading the
                        // stream before this would lose the last block.
                        cryptoStream.Close();
                    }
                    // Base64 output lets the result be written to and read from text files.
                    clearText = Convert.ToBase64String(memoryStream.ToArray());
                }
            }
            return clearText;
        }

        /// <summary>
        /// Decryption function taking a text-string and key-string to decrypt the text-string
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="pass"></param>
        /// <returns></returns>
        static string Decrypt(string cipherText, string pass)
        {
            // Throws FormatException on text that isn't Base64; whitespace such as the newline
            // WriteLine adds to the date file is ignored.
            byte[] cipherBytes = Convert.FromBase64String(cipherText);

            byte[] bytesSalt = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 };

            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes derivedPassword = new Rfc2898DeriveBytes(pass, bytesSalt, 1000, HashAlgorithmName.SHA256);
                encryptor.Key = derivedPassword.GetBytes(32);
                encryptor.IV = derivedPassword.GetBytes(16);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // A wrong password usually surfaces as a CryptographicException on the padding
                    // when the stream closes; ValidateLicenseKey catches it and rejects the key,
                    // and Run catches it and rewrites the date file.
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
                        cryptoStream.Close();
                    }
                    // Decoded as UTF-16 to mirror Encrypt.
                    cipherText = System.Text.Encoding.Unicode.GetString(memoryStream.ToArray());
                }
            }
            return cipherText;
        }

        /// <summary>
        /// Runs the license check
        /// </summary>
        /// <returns></returns>
        public static bool Run()
        {
            string userName;
            string pj = "AllaRia4Rhino";
            // With no licensed user name, the serial number stands in for it in the file names and
            // as the key's decryption password.
            if (string.IsNullOrEmpty(RhinoApp.LicenseUserName))
                userName = RhinoApp.SerialNumber;
            else
                userName = RhinoApp.LicenseUserName;

            string license_file = "settingsl_" + userName + ".3dr";
            string license_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\McNeel\\Rhinoceros\\packages", license_file);

            string date_file = "settingsd_" + userName + ".3dr";
            string date_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\McNeel\\Rhinoceros\\packages", date_file);

            bool isLimited = false;

            // Cached result from an earlier Run in this session.
            if (m_license_key_isvalid)
                return true;

            m_license_key = null;

            // Read license file
            try
            {
                // A missing or unreadable file leaves m_license_key null, which ValidateLicenseKey
                // rejects.
                using (StreamReader sr = new StreamReader(license_path))
                {
                    m_license_key = sr.ReadToEnd();
                }

            }
            catch (Exception)
            {
                //no license file
            }

            // The PJ_Settings id string is the text a valid key must decrypt to; the user name is
            // the password.
            m_license_key_isvalid = ValidateLicenseKey(m_license_key, PlugIn.IdFromName("PJ_Settings").ToString(), userName);
            if (m_license_key_isvalid)
            {
                return true;
            }

            // Read a date from a text file and calculate a time span between it and the present day
            DateTime startDate;
            string FullDate;
            string presentDate;
            DateTime date2;
            TimeSpan span;
            int days_passed;
            int days_left;
            try
            {
                string dwl;

                // The date file holds the first-use date, encrypted with the PJ_Settings id string
                // as password.
                using (StreamReader sr = new StreamReader(date_path))
                {
                    dwl = sr.ReadToEnd();
                    dwl = Decrypt(dwl, PlugIn.IdFromName("PJ_Settings").ToString());
                    startDate = DateTime.Parse(dwl, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                // Reached when the date file is missing, can't be decrypted or won't parse:
                // today's date is written as the new start, so days_passed comes out as zero.
                FullDate = DateTime.Now.Date.ToString(System.Globalization.CultureInfo.InvariantCulture);
                FullDate = Encrypt(FullDate, PlugIn.IdFromName("PJ_Settings").ToString());
                using (StreamWriter w = new StreamWriter(date_path))
                {
                    w.WriteLine(FullDate);
                    w.Close();
                }
                // Reads the new file back through the same decrypt-and-parse steps, so startDate
                // has the same form as on a normal run.
                using (StreamReader sr = new StreamReader(date_path))
                {
                    FullDate = sr.ReadToEnd();
                    FullDate = Decrypt(FullDate, PlugIn.IdFromName("PJ_Settings").ToString());
                    startDate = DateTime.Parse(FullDate, System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            // Today at midnight in the same invariant format, so span.Days counts whole calendar
            // days.
            presentDate = DateTime.Now.Date.ToString(System.Globalization.CultureInfo.InvariantCulture);
            date2 = DateTime.Parse(presentDate, System.Globalization.CultureInfo.InvariantCulture);
            // Initialize date information.
            span = date2 - startDate;
            days_passed = span.Days;
            // Example: a start date 10 days ago gives days_passed 10, isLimited true and days_left
            // 80; from day 90 on, isLimited is false and the trial dialog is skipped.
            if (days_passed < trialTime)
                isLimited = true;
            days_left = trialTime - days_passed;

            if (trial_date_checked)
                return true;

            if (isLimited && !trial_date_checked)
            {
                if (trial_date_checked)
                    return true;

                string message = "You have " + days_left.ToString() + " day(s) left \nWould you want to specify a license key?";

                ShowMessageResult result1 = Rhino.UI.Dialogs.ShowMessage(message, "AllaRia4Rhino Trial License", ShowMessageButton.YesNo, ShowMessageIcon.Information);

                // Set whatever the answer, so the dialog appears at most once per session.
                trial_date_checked = true;

                // No keeps using the trial; Yes falls through to the key prompts.
                if (result1 == ShowMessageResult.No)
                {
                    return true;
                }
            }
            if (!m_license_key_isvalid)
            {

                string message = "A valid license key was not found.\nWould you like to specify/purchase a license key?";
                Rhino.UI.ShowMessageResult buy_result = Rhino.UI.Dialogs.ShowMessage(message, pj, ShowMessageButton.YesNo, ShowMessageIcon.Question);

                // Declining outright blocks the command.
                if (buy_result == ShowMessageResult.No)
                {
                    return false;
                }

                message = "Do you already have a license key?";
                buy_result = Rhino.UI.Dialogs.ShowMessage(message, pj, ShowMessageButton.YesNo, ShowMessageIcon.Question);

                // Answering that no key is held writes a request file instead of prompting for
                // one.
                if (buy_result == ShowMessageResult.No)
                {
                    // Create license request file
                    string getFileContent = RhinoApp.LicenseUserName + " :: " + RhinoApp.SerialNumber + " :: " + RhinoApp.InstallationTypeString + " :: " + RhinoApp.Version.ToString()[0].ToString() + " :: " + "win";
                    // The request text joins user name, serial number, installation type, first
                    // character of the version string and platform, and is encrypted with the
                    // PJ_Settings id string rather than the user name.
                    string contentToWrite = Encrypt(getFileContent, PlugIn.IdFromName("PJ_Settings").ToString());
                    string desktopFolderName1 = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    string buyFileName = Path.Combine(desktopFolderName1, "AllaRiaGet.license");
                    using (StreamWriter buy = new StreamWriter(buyFileName))
                    {
                        buy.Write(contentToWrite);
                        buy.Close();
                    }

                    message = "Send the AllaRiaGet.license file created on your DESKTOP to license@vendor.example to obtain a license";
                    Rhino.UI.Dialogs.ShowMessage(message, "Buy license", ShowMessageButton.OK, ShowMessageIcon.Information);
                    // Returns false, so the command doesn't run until a key is entered on a later
                    // call.
                    return false;
                }
                // Up to three tries; cancelling the edit box uses up a try without a warning.
                for (int i = 0; i < 3; i++)
                {
                    message = "Please enter a valid license key.";
                    string license;
                    Boolean result = Rhino.UI.Dialogs.ShowEditBox(pj, message, null, false, out license);
                    if (result)
                    {
                        // A typed key is checked the same way as a stored one.
                        m_license_key_isvalid = ValidateLicenseKey(license, PlugIn.IdFromName("PJ_Settings").ToString(), userName);

                        if (m_license_key_isvalid)
                        {
                            m_license_key = license;

                            // Saving the key lets later sessions pass at the file read without
                            // prompting.
                            using (StreamWriter lcs = new StreamWriter(license_path))
                            {
                                lcs.Write(license);
                                lcs.Close();
                            }
                            Rhino.UI.Dialogs.ShowMessage("Thank you!", "Your license has been validated.");
                            break;
                        }

                        message = "The license key you specified is invalid.";
                        Rhino.UI.Dialogs.ShowMessage(message, pj, ShowMessageButton.OK, ShowMessageIcon.Warning);

                    }
                }
            }

            // Reached after three failed or cancelled tries.
            if (!m_license_key_isvalid)
            {
                string message = "A valid license key was not found. AllaRia will not run without a valid license.";
                Rhino.UI.Dialogs.ShowMessage(message, pj, ShowMessageButton.OK, ShowMessageIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if a license has been already provided in a license file. Decrypt the text and match results
        /// </summary>
        /// <param name="pText"></param>
        /// <param name="pass"></param>
        /// <param name="usr"></param>
        /// <returns></returns>
        static Boolean ValidateLicenseKey(string pText, string pass, string usr)
        {
            // Text shorter than 8 characters is rejected before any decryption is attempted.
            if (string.IsNullOrEmpty(pText) || pText.Length < 8)
            {
                return false;
            }
            string decrypt;

            try
            {
                // Roles are crossed: usr is the decryption password and pass is the expected clear
                // text.
                decrypt = Decrypt(pText, usr);
            }
            catch
            {
                // Bad Base64 and a wrong password both end here as an invalid key.
                return false;
            }

            // Ordinal, case-sensitive comparison, so the key must decrypt to exactly the id
            // string.
            if (decrypt.Equals(pass))
            {
                return true;
            }
            else
            {
                if (!decrypt.Equals(pass))
                {
                    return false;
                }
            }

            return false;
        }
    }
}
