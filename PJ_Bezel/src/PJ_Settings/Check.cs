/*
 * Gates the plug-in's commands behind a stored license key or a trial period. Run reads a key file
 * named after the Rhino license user, or the serial number when there is no user name. The key is
 * accepted if it decrypts, with that name as the password, to the PJ_Settings plug-in id.
 * Otherwise Run reads an encrypted start-date file, creating it if needed, counts the days since,
 * and during the trial offers a key prompt. Encrypt and Decrypt derive the AES key and IV from a
 * passphrase and the shared salt. Static fields cache the outcome for the rest of the session.
 */
using System;
using System.IO;
using Rhino;
using Rhino.UI;
using Rhino.PlugIns;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;

namespace PJ_Settings
{
    class Check
    {
        public static string version = "0.0.9";
        /// <summary>
        /// Trial length in days; usage counts as trial while usedTime &lt; 90.
        /// </summary>
        const int trialTime = 90;
        static string m_license_key;
        /// <summary>
        /// Once true, every later Run call returns true at once, with no file access.
        /// </summary>
        static bool m_license_key_isvalid;
        /// <summary>
        /// Set after the trial dialog is shown once; later calls then return true before any key
        /// prompt.
        /// </summary>
        static bool trial_date_checked = false;
        /// <summary>
        /// Used as the title of the license dialogs.
        /// </summary>
        const string pj = "AllaRia4Rhino";
        /// <summary>
        /// Encrypt and Decrypt must use the same salt, or they derive different keys and decryption
        /// fails.
        /// </summary>
        static readonly byte[] salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

        /// <summary>
        /// Encodes the text as UTF-16, encrypts it with AES, and returns Base64. The key (32 bytes)
        /// and the IV (16 bytes) are taken in that order from one PBKDF2 stream (1000 SHA-256
        /// iterations); Decrypt takes them in the same order.
        /// </summary>
        private static string Encrypt(string clearText, string pass)
        {
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pass, salt, 1000, HashAlgorithmName.SHA256);
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        // Closing the CryptoStream flushes the final padded block before
                        // ms.ToArray; without it, the last block would be missing from the output.
                        cs.Close();
                    }
                    clearText = Convert.ToBase64String(ms.ToArray());
                }
            }
            return clearText;
        }

        /// <summary>
        /// Mirrors Encrypt. Input that is not Base64 makes FromBase64String throw, and a wrong
        /// password usually fails the padding check and throws, so callers wrap this in try/catch.
        /// </summary>
        private static string Decrypt(string cipherText, string pass)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pass, salt, 1000, HashAlgorithmName.SHA256);
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        cs.Close();
                    }
                    // Decodes as UTF-16 to match the encoding used in Encrypt.
                    cipherText = Encoding.Unicode.GetString(ms.ToArray());
                }
            }
            return cipherText;
        }

        public static bool Run()
        {

            string m_username = Rhino.RhinoApp.LicenseUserName;
            // This name is part of both file names and is the password for decrypting the license
            // key.
            if (string.IsNullOrEmpty(m_username)) m_username = Rhino.RhinoApp.SerialNumber;

            string plugin_name = "settingsl_" + m_username + ".3dr";   // 1.license
            string strFilePathLicence = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages", plugin_name);

            string plugin_name_d = "settingsd_" + m_username + ".3dr";   // 2.file for date
            string strFilePathDate = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages", plugin_name_d);

            bool trial = false;

            // A key validated earlier in the session skips all file access.
            if (m_license_key_isvalid) return true;

            m_license_key = null;
            // A missing or unreadable license file leaves the key null, which ValidateLicenseKey
            // rejects.
            try
            {
                using (System.IO.StreamReader r = new System.IO.StreamReader(strFilePathLicence))
                {
                    m_license_key = r.ReadToEnd();
                }
            }
            catch
            {
            }

            // The expected decrypted value is the string form of the PJ_Settings plug-in id.
            m_license_key_isvalid = ValidateLicenseKey(m_license_key, PlugIn.IdFromName("PJ_Settings").ToString(), m_username);
            if (m_license_key_isvalid) return true;

            DateTime dt = new DateTime();
            string strTempDate = null;
            string strTempDateNow;
            DateTime dateNow;
            TimeSpan diffTime = new TimeSpan();

            // The date file is decrypted with the plug-in id as password. Any failure, whether the
            // file is missing, will not decrypt or will not parse, leads to the catch, which
            // writes today's date and reads it back.
            try
            {
                using (System.IO.StreamReader r = new System.IO.StreamReader(strFilePathDate))
                {
                    strTempDate = r.ReadToEnd();
                    strTempDate = Decrypt(strTempDate, PlugIn.IdFromName("PJ_Settings").ToString());
                    dt = DateTime.Parse(strTempDate, CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                //create new 
                strTempDate = DateTime.Now.Date.ToString(CultureInfo.InvariantCulture);
                strTempDate = Encrypt(strTempDate, PlugIn.IdFromName("PJ_Settings").ToString());

                using (StreamWriter writetext = new StreamWriter(strFilePathDate))
                {
                    // WriteLine adds a line break. Convert.FromBase64String ignores white space,
                    // so the read-back still decrypts.
                    writetext.WriteLine(strTempDate);
                    writetext.Close();
                }

                using (System.IO.StreamReader r = new System.IO.StreamReader(strFilePathDate))
                {
                    strTempDate = r.ReadToEnd();
                    strTempDate = Decrypt(strTempDate, PlugIn.IdFromName("PJ_Settings").ToString());
                    dt = DateTime.Parse(strTempDate, CultureInfo.InvariantCulture);
                }
            }

            //start trial 
            strTempDateNow = DateTime.Now.Date.ToString(CultureInfo.InvariantCulture);
            dateNow = DateTime.Parse(strTempDateNow, CultureInfo.InvariantCulture);
            // Both dates are whole days at midnight, so Days counts calendar days. For example, a
            // start date 10 days ago gives usedTime 10, remainingTrial 80 and trial true.
            diffTime = dateNow - dt;
            int usedTime = diffTime.Days;

            if (usedTime < trialTime) trial = true;
            int remainingTrial = trialTime - usedTime;


            // Reached only when no valid key was found; after the first trial dialog of the
            // session, Run passes without asking again.
            if (trial_date_checked) return true;

            if (trial && !trial_date_checked)
            {
                if (trial_date_checked) return true;
                string strMsg;
                strMsg = "You have " + remainingTrial.ToString() + " day(s) left \nWould you want to specify a license key?";
                // No keeps using the trial and returns true; Yes falls through to the key-entry
                // steps.
                var trial_result = Rhino.UI.Dialogs.ShowMessage(strMsg, "AllaRia4Rhino Trial License", ShowMessageButton.YesNo, ShowMessageIcon.Information);
                trial_date_checked = true;

                if (trial_result == ShowMessageResult.No) return true;
            }

            //License
            if (!m_license_key_isvalid)
            {
                string strMsg = "A valid license key was not found.\nWould you like to specify/purchase a license key?";
                var result = Rhino.UI.Dialogs.ShowMessage(strMsg, pj, ShowMessageButton.YesNo, ShowMessageIcon.Question);

                if (result == ShowMessageResult.No)
                {
                    return false;
                }

                else
                {
                    strMsg = "Do you already have a license key?";
                    result = Rhino.UI.Dialogs.ShowMessage(strMsg, pj, ShowMessageButton.YesNo, ShowMessageIcon.Question);

                    if(result == ShowMessageResult.No)
                    {
                        // The request text joins the user name, serial number, installation type,
                        // the first character of the version string and "win" with " :: ". It is
                        // encrypted with the plug-in id and saved to the desktop, and Run returns
                        // false.
                        string temp_licence = Rhino.RhinoApp.LicenseUserName + " :: " +
                            Rhino.RhinoApp.SerialNumber + " :: " +
                            Rhino.RhinoApp.InstallationTypeString + " :: " +
                            Rhino.RhinoApp.Version.ToString()[0].ToString() + " :: " +
                            "win";
                        string final_licence = Encrypt(temp_licence, PlugIn.IdFromName("PJ_Settings").ToString());
                        string myDesktopFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                        string path = System.IO.Path.Combine(myDesktopFolder, "AllaRiaGet.license");
                        using (StreamWriter writetext = new StreamWriter(path))
                        {
                            writetext.Write(final_licence);
                            writetext.Close();
                        }
                        strMsg = "Send the AllaRiaGet.license file created on your DESKTOP to license@vendor.example to obtain a license";
                        Rhino.UI.Dialogs.ShowMessage(strMsg, "Buy license", ShowMessageButton.OK, ShowMessageIcon.Information);
                        return false;
                    }

                    // Allows up to three attempts. Cancelling the edit box (rc false) uses up an
                    // attempt without a message.
                    for (int i = 0; i < 3; i++)
                    {
                        Rhino.UI.ShowMessageResult message_result;
                        strMsg = "Please enter a valid license key.";
                        bool rc = Rhino.UI.Dialogs.ShowEditBox(
                          PJ_Settings.Check.pj,
                          strMsg,
                          null,
                          false, out string strResponse
                         );

                        if (rc)
                        {
                            // A valid key is saved to the license file, so later sessions pass at
                            // the file check above without a prompt.
                            m_license_key_isvalid = ValidateLicenseKey(strResponse, PlugIn.IdFromName("PJ_Settings").ToString(), m_username);

                            if (m_license_key_isvalid)
                            {
                                m_license_key = strResponse;
                                using (StreamWriter writetext = new StreamWriter(strFilePathLicence))
                                {
                                    writetext.Write(strResponse);
                                    writetext.Close();
                                }
                                Rhino.UI.Dialogs.ShowMessage(
                                  "Thank you!",
                                  "Your license has been validated."
                                );
                                break;
                            }
                            else
                            {
                                strMsg = "The license key you specified is invalid.";

                                message_result = Rhino.UI.Dialogs.ShowMessage(
                                  strMsg,
                                  pj,
                                  ShowMessageButton.OK,
                                  ShowMessageIcon.Warning);
                            }
                        }
                    }
                }
            }

            // Reached after three failed or cancelled attempts, or after a successful entry that
            // set the flag.
            if (!m_license_key_isvalid)
            {
                string strMsg = "A valid license key was not found. AllaRia will not run without a valid license.";

                var message_result = Rhino.UI.Dialogs.ShowMessage(
                  strMsg,
                  pj,
                  ShowMessageButton.OK,
                  ShowMessageIcon.Error);

                return false;
            }

            else return true;
        }

        /// <summary>
        /// Checks that the license key decrypts, with the user name, to the expected plug-in id.
        /// </summary>
        /// <param name="pText">License key to verify</param>
        /// <param name="pass">Expected decrypted value</param>
        /// <param name="usr">User name used as the decryption password</param>
        /// <returns>True if the key is valid</returns>

        private static bool ValidateLicenseKey(string pText, string pass, string usr)
        {
            // Empty keys and keys shorter than 8 characters are rejected before any decryption is
            // tried.
            if (string.IsNullOrEmpty(pText) || pText.Length < 8)
                return false;

            string result;
            try
            {
                // Any exception from Decrypt, such as bad Base64 or a wrong password, counts as an
                // invalid key.
                result = Decrypt(pText, usr);
            }
            catch
            {
                return false;
            }

            // string.Equals compares ordinally, so the decrypted text must match the plug-in id
            // character for character, including case.
            if (result.Equals(pass)) 
            {
                return true;
                
            }

            else if (!result.Equals(pass)) 
            {
                return false;
            }

            return false;
        }
    }
}
