/*
 * A license and trial gate that the prong command calls before it runs. Run first returns at once
 * if a valid key is cached. Otherwise it reads a stored key file and checks it with
 * ValidateLicenseKey, which decrypts the key with the user string and compares the result to the
 * plug-in id string. Failing that, it reads or creates an encrypted first-use date file, allows 90
 * days of trial, and then asks the user to type a key or writes an encrypted request file to the
 * desktop. Static fields keep a valid key and the trial prompt state for the rest of the session.
 */
using PJ_Prongs;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PJ_Settings
{
    /// <summary>
    /// All state is static, so every caller in the session shares the same cached license and trial
    /// results.
    /// </summary>
    class Check
    {
        public static string version = "0.0.9";
        /// <summary>
        /// Trial length in whole days.
        /// </summary>
        const int trialTime = 90;
        static string m_license_key;
        /// <summary>
        /// Once true, Run returns true at once for the rest of the session.
        /// </summary>
        static bool m_license_key_isvalid;
        /// <summary>
        /// Set after the trial dialog is shown; later calls in the session then return true without
        /// any dialog.
        /// </summary>
        static bool trial_date_checked = false;
        /// <summary>
        /// Title used for the license dialogs.
        /// </summary>
        const string pj = "AllaRia4Rhino";
        #region licensing

        /// <summary>
        /// Encodes the text as UTF-16 and encrypts it with AES, using a 32-byte key and a 16-byte
        /// IV drawn in turn from PBKDF2 (SHA-256, 1000 iterations) over pass with a fixed salt, and
        /// returns Base64. The derivation is deterministic, so the same text and pass always give
        /// the same output, and Decrypt undoes it.
        /// </summary>
        static string Encrypt(string clearText, string pass)
        {
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pass, Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"), 1000, HashAlgorithmName.SHA256);
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        // Closing the CryptoStream flushes the final padded block; reading ms
                        // before this would lose the tail.
                        cs.Close();
                    }
                    clearText = Convert.ToBase64String(ms.ToArray());
                }
            }
            return clearText;
        }

        /// <summary>
        /// Reverses Encrypt with the same key and IV derivation. Bad Base64 or a wrong pass can
        /// throw, and every caller wraps it in a try block.
        /// </summary>
        static string Decrypt(string cipherText, string pass)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pass, Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"), 1000, HashAlgorithmName.SHA256);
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

        /// <summary>
        /// Returns true when the plug-in may run. The order is: cached key, stored key file, trial
        /// date check and dialog, then key entry or a request file. A false result cancels the
        /// command.
        /// </summary>
        public static bool Run()
        {
            // User guid
            string u = Rhino.RhinoApp.LicenseUserName;

            // Falls back to the serial number when no license user name is set; this user string
            // names the files and is the password for keys.
            if (string.IsNullOrEmpty(u)) u = Rhino.RhinoApp.SerialNumber;

            // Prepare license and date file paths
            string license_file = "settingsl_" + u + ".3dr";
            // Both files sit in the Rhino packages folder under AppData, with the user string in
            // their names, so each user gets separate state.
            string license_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\McNeel\\Rhinoceros\\packages", license_file);
            string date_file = "settingsd_" + u + ".3dr";
            string date_file_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\McNeel\\Rhinoceros\\packages", date_file);
            bool trial = false;

            // if license is in memory and still valid, return
            if (m_license_key_isvalid)
            {
                return true;
            }

            // load license from store and validate
            m_license_key = null;
            // A missing or unreadable key file leaves the key null, which ValidateLicenseKey
            // rejects.
            try
            {
                using (StreamReader sr = new StreamReader(license_path))
                {
                    m_license_key = sr.ReadToEnd();
                }
            }
            catch
            {
                // e.g. on first run we wont have any license key, so just proceed to prompt
            }
            // The plug-in id looked up for "PJ_Settings" is the plaintext a valid key must decrypt
            // to.
            m_license_key_isvalid = ValidateLicenseKey(m_license_key, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString(), u);
            if (m_license_key_isvalid)
            {
                return true;
            }
            else
            {
                DateTime original_date = new DateTime();

                // open date file
                try
                {
                    using (StreamReader sr = new StreamReader(date_file_path))
                    {
                        string user_original_date = sr.ReadToEnd();
                        // The date file holds the first-use date as invariant-culture text,
                        // encrypted with the plug-in id string.
                        user_original_date = Decrypt(user_original_date, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString());
                        original_date = DateTime.Parse(user_original_date, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                catch
                {
                    // set original date to current date if unable to do so

                    DateTime date_now = DateTime.Now;
                    date_now = date_now.Date;
                    string user_original_date_2 = date_now.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    user_original_date_2 = Encrypt(user_original_date_2, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString());
                    using (StreamWriter sw = new StreamWriter(date_file_path))
                    {
                        sw.WriteLine(user_original_date_2);
                        sw.Close();
                    }
                    using (StreamReader sr = new StreamReader(date_file_path))
                    {
                        string user_original_date_3 = sr.ReadToEnd();
                        user_original_date_3 = Decrypt(user_original_date_3, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString());
                        original_date = DateTime.Parse(user_original_date_3, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }

                DateTime date_now_2 = DateTime.Now;
                date_now_2 = date_now_2.Date;
                string date_as_string = date_now_2.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // Today's date is passed through the same string format as the stored date, so
                // both compare at whole-day precision.
                DateTime current_date = DateTime.Parse(date_as_string, System.Globalization.CultureInfo.InvariantCulture);

                // For example, a start 10 days ago gives day_range 10, trial true and rest_time
                // 80; on day 90 the trial ends.
                TimeSpan range_of_days = current_date - original_date;
                int day_range = range_of_days.Days;

                if (day_range < trialTime) trial = true;
                int rest_time = trialTime - day_range;

                // if trial was confirmed earlier, no need to check now
                if (trial_date_checked)
                {
                    return true;
                }

                // confirm expired or not
                if (trial && !trial_date_checked)
                {
                    // if trial was confirmed earlier, no need to check now
                    if (trial_date_checked)
                    {
                        return true;
                    }
                    string message_string = "You have " + rest_time.ToString() + " day(s) left \nWould you want to specify a license key?";
                    Rhino.UI.ShowMessageResult result = Rhino.UI.Dialogs.ShowMessage(message_string, "AllaRia4Rhino Trial License", Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Information);
                    trial_date_checked = true;
                    if (result == Rhino.UI.ShowMessageResult.No) return true;
                }

                // if license did not validate, prompt and process
                if (!m_license_key_isvalid)
                {
                    // Reached after the trial has ended, or after the user answered Yes to the
                    // trial dialog.
                    string message_string = "A valid license key was not found.\nWould you like to specify/purchase a license key?";
                    Rhino.UI.ShowMessageResult result = Rhino.UI.Dialogs.ShowMessage(message_string, pj, Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Question);
                    if (result == Rhino.UI.ShowMessageResult.No)
                        return false;

                    message_string = "Do you already have a license key?";
                    result = Rhino.UI.Dialogs.ShowMessage(message_string, pj, Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Question);
                    // A No answer writes a request file to the desktop and refuses to run this
                    // time.
                    if (result == Rhino.UI.ShowMessageResult.No)
                    {
                        // Joins user name, serial number, installation type and the first
                        // character of the version string (for example 7) with " :: " separators.
                        string licData = Rhino.RhinoApp.LicenseUserName + " :: " + Rhino.RhinoApp.SerialNumber + " :: " + Rhino.RhinoApp.InstallationTypeString + " :: " + Rhino.RhinoApp.Version.ToString()[0] + " :: win";
                        // Encrypted with the plug-in id string, the same pass used for the date
                        // file.
                        string encrLicData = Encrypt(licData, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString());
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                        string fileName = System.IO.Path.Combine(path, "AllaRiaGet.license");
                        using (StreamWriter sw = new StreamWriter(fileName))
                        {
                            sw.Write(encrLicData);
                            sw.Close();
                        }

                        message_string = "Send the AllaRiaGet.license file created on your DESKTOP to license@ringtools.example to obtain a license";
                        Rhino.UI.Dialogs.ShowMessage(message_string, "Buy license", Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Information);

                        return false;

                    }


                    // Up to three tries; cancelling the edit box gives rc false and moves on to
                    // the next try without a message.
                    for (int i = 0; i < 3; i++)
                    {
                        message_string = "Please enter a valid license key.";
                        bool rc;
                        string text;
                        rc = Rhino.UI.Dialogs.ShowEditBox(pj, message_string, null, false, out text);
                        if (rc)
                        {
                            // The assignment stores validity in the cached field as it tests it.
                            if (m_license_key_isvalid = ValidateLicenseKey(text, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString(), u))
                            {
                                m_license_key = text;
                                // Saving the key to license_path lets the stored-key check pass in
                                // later sessions.
                                using (StreamWriter sw = new StreamWriter(license_path))
                                {
                                    sw.Write(text);
                                    sw.Close();
                                }// Store it in our settings store, so we don't need to prompt them again.
                                Rhino.UI.Dialogs.ShowMessage("Thank you!", "Your license has been validated.");
                                break;
                            }
                            else
                            {
                                message_string = "The license key you specified is invalid.";
                                Rhino.UI.Dialogs.ShowMessage(message_string, pj, Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Warning);
                                continue;
                            }
                        }
                    }
                }


                // A valid key typed above gives true; otherwise the user is told, and the command
                // is cancelled.
                if (!(m_license_key_isvalid))
                {
                    // no valid license key present, so notify user and exit
                    string message_string = "A valid license key was not found. AllaRia will not run without a valid license.";
                    Rhino.UI.Dialogs.ShowMessage(message_string, pj, Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Error);
                    return false;
                }
                else return true;
            }
        }

        /// <summary>
        /// Returns true only when pText is at least 8 characters long, decrypts with usr as
        /// password, and the decrypted text equals pass exactly. A key made for another user string
        /// either throws in Decrypt, which gives false, or decrypts to different text.
        /// </summary>
        static bool ValidateLicenseKey(string pText, string pass, string usr)
        {
            if (string.IsNullOrEmpty(pText) || pText.Length < 8) return false;

            string recv;
            try
            {
                recv = Decrypt(pText, usr);  // Verify License, client name that was sent to client should be entered here
            }
            catch
            {
                return false;
            }


            // String.Equals is an ordinal, case-sensitive match against the plug-in id string.
            if (recv.Equals(pass))   // Match string with serialnumber
                return true;         // Return that license is valid
            else if (!recv.Equals(pass))
                return false;        // Return that license is not valid
            else
                return false;

        }

        #endregion
    }
}
