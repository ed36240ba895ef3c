/*
 * Decides whether a command may run, based on a stored license key or a trial period, and keeps
 * the outcome in static fields for the rest of the process. Run first reads a key file and
 * validates it with ValidateLicenseKey. Failing that, it reads or creates an encrypted first-use
 * date file and counts the days since then. Within the trial it offers key entry once per session.
 * After that, or outside the trial, it asks for a key, writes a request file to the desktop, or
 * allows up to three key attempts and saves a valid one. Encrypt and Decrypt derive the same AES
 * key and IV from a password, so each reads what the other writes under the same password.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;


namespace PJ_Settings
{
    internal class Check
    {
        public static string version = "0.0.9";

        /// <summary>
        /// Trial length in days, compared with the whole days elapsed since the date stored in the
        /// date file.
        /// </summary>
        const int trialTime = 90;
        /// <summary>
        /// These static fields hold the key text, its validity and whether the trial dialog was
        /// shown. They last across command runs for the life of the process.
        /// </summary>
        static string m_license_key;
        static bool m_license_key_isvalid;
        static bool trial_date_checked = false;
        /// <summary>
        /// Used as the dialog title in the key prompts.
        /// </summary>
        const string pj = "AllaRia4Rhino";
         
        /// <summary>
        /// The text is encoded as UTF-16, and a 32-byte AES key and then a 16-byte IV are drawn in
        /// turn from one PBKDF2 stream (SHA-256, 1000 iterations). The ciphertext is returned as
        /// Base64. Decrypt must draw key and IV in the same order to match.
        /// </summary>
        static string Encrypt (string clearText, string pass)
        {
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pass, new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c }, 1000, HashAlgorithmName.SHA256);
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        cs.Close();
                    }
                    clearText = Convert.ToBase64String(ms.ToArray());
                }
            }
            return clearText;
        }

        /// <summary>
        /// Mirrors Encrypt. Bad Base64 or a wrong password makes it throw, and callers catch that.
        /// </summary>
        static string Decrypt(string cipherText, string pass)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pass, new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c }, 1000, HashAlgorithmName.SHA256);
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
        /// Returns true when the command may proceed, either with a valid key or within the trial.
        /// </summary>
        public static bool Run()
        {
            string userName = Rhino.RhinoApp.LicenseUserName;
            // Falls back to the serial number when there is no license user name. This name goes
            // into both file names and is the password for decrypting keys.
            if (string.IsNullOrEmpty(userName))
                userName = Rhino.RhinoApp.SerialNumber;
            string fileName = $"settingsl_{userName}.3dr";
            string licensePath = Path.Combine($"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\\McNeel\\Rhinoceros\\packages", fileName);
            string fileNameD = $"settingsd_{userName}.3dr";
            string dateFilePath = Path.Combine($"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\\McNeel\\Rhinoceros\\packages", fileNameD);

            bool trial = false;
            // A key already validated in this process skips all file access.
            if (m_license_key_isvalid) return true; // stored a valid lic key locally
            m_license_key = null;

            // A missing or unreadable key file leaves the key null, which ValidateLicenseKey
            // rejects.
            try // to find local license key
            {
                using (StreamReader licenseFile = new StreamReader(licensePath))
                {
                    m_license_key = licenseFile.ReadToEnd();
                }
            }
            catch { }
            m_license_key_isvalid = ValidateLicenseKey(m_license_key, PlugIn.IdFromName("PJ_Settings").ToString(), userName);
            if (m_license_key_isvalid) return true; // stored a valid lic key locally

            // file do not exist or lic not valid
            DateTime fromFile = new DateTime();
            // If the date file can't be read, decrypted or parsed, today's date is encrypted,
            // written and read back. The trial start then becomes today.
            try
            {
                using (StreamReader dateFile = new StreamReader(dateFilePath))
                {
                    fileNameD = dateFile.ReadToEnd();
                    fileNameD = Decrypt(fileNameD, PlugIn.IdFromName("PJ_Settings").ToString());
                    fromFile = DateTime.Parse(fileNameD, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                fileNameD = DateTime.Now.Date.ToString(System.Globalization.CultureInfo.InvariantCulture);
                fileNameD = Encrypt(fileNameD, PlugIn.IdFromName("PJ_Settings").ToString());
                using (StreamWriter file = new StreamWriter(dateFilePath))
                {
                    file.WriteLine(fileNameD);
                    file.Close();
                }
                using (StreamReader dateFile = new StreamReader(dateFilePath))
                {
                    fileNameD = dateFile.ReadToEnd();
                    fileNameD = Decrypt(fileNameD, PlugIn.IdFromName("PJ_Settings").ToString());
                    fromFile = DateTime.Parse(fileNameD, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            // Today is formatted and reparsed through the invariant culture, so both dates are
            // whole days. A start 10 days ago gives dif 10, trial true and 80 days left.
            string today = DateTime.Now.Date.ToString(System.Globalization.CultureInfo.InvariantCulture);
            DateTime dtToday = DateTime.Parse(today, System.Globalization.CultureInfo.InvariantCulture);
            TimeSpan ts = dtToday - fromFile;
            int dif = ts.Days;
            if (dif < trialTime) trial = true;
            int leftDays = trialTime - dif;

            // Once the trial dialog has been shown in this process, every later call returns true.
            if (trial_date_checked) return true;
            if (trial && !trial_date_checked)
            {
                if (trial_date_checked) return true;
                string sMessage = $"You have {leftDays.ToString()} day(s) left \nWould you want to specify a license key?";
                // Answering No continues in trial mode, and Yes falls through to the key prompts.
                var rc = Dialogs.ShowMessage(sMessage, "AllaRia4Rhino Trial License", ShowMessageButton.YesNo, ShowMessageIcon.Information);
                trial_date_checked = true;
                if (rc == ShowMessageResult.No) return true;

            }

            if (!m_license_key_isvalid)
            {
                string sMessage = "A valid license key was not found.\nWould you like to specify/purchase a license key?";
                var rc = Dialogs.ShowMessage(sMessage, pj, ShowMessageButton.YesNo, ShowMessageIcon.Question);
                if (rc == ShowMessageResult.No)
                    return false;

                sMessage = $"Do you already have a license key?";
                rc = Dialogs.ShowMessage(sMessage, pj, ShowMessageButton.YesNo, ShowMessageIcon.Question);
                // Without a key, it writes the user name, serial number, installation type, first
                // character of the version and a platform tag, encrypted, to a desktop file, then
                // refuses to run.
                if (rc == ShowMessageResult.No)
                {
                    string textToSave = $"{RhinoApp.LicenseUserName} :: {RhinoApp.SerialNumber} :: {RhinoApp.InstallationTypeString} :: {RhinoApp.Version.ToString()[0].ToString()} :: win";
                    string textEncrypted = Encrypt(textToSave, PlugIn.IdFromName("PJ_Settings").ToString());
                    string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    string fname = Path.Combine(desktopPath, "AllaRiaGet.license");
                    using (StreamWriter file = new StreamWriter(fname))
                    {
                        file.Write(textEncrypted);
                        file.Close();
                    }
                    sMessage = $"Send the AllaRiaGet.license file created on your DESKTOP to license@licensing.example to obtain a license";
                    Dialogs.ShowMessage(sMessage, "Buy license", ShowMessageButton.OK, ShowMessageIcon.Information);
                    return false;
                }
                // Up to three attempts are allowed, and a cancelled edit box uses one up silently.
                // A valid key is saved to the key file and cached.
                for (int i = 0; i < 3; i++)
                {
                    sMessage = "Please enter a valid license key.";
                    string license_key;
                    var rc2 = Dialogs.ShowEditBox($"{pj}", sMessage, null, false, out license_key);
                    if (rc2)
                    {
                        m_license_key_isvalid = ValidateLicenseKey(license_key, PlugIn.IdFromName("PJ_Settings").ToString(), userName);
                        if (m_license_key_isvalid)
                        {
                            m_license_key = license_key;
                            using (StreamWriter licenseFile = new StreamWriter(licensePath))
                            {
                                licenseFile.Write(license_key);
                                licenseFile.Close();
                            }
                            Dialogs.ShowMessage("Thank you!", "Your license has been validated.");
                            break;
                        }
                        sMessage = "The license key you specified is invalid.";
                        Dialogs.ShowMessage(sMessage, pj, ShowMessageButton.OK, ShowMessageIcon.Warning);
                    }
                }
            }
            if (!m_license_key_isvalid)
            {
                string sMessage = "A valid license key was not found. AllaRia will not run without a valid license.";
                Dialogs.ShowMessage(sMessage, $"{pj}", ShowMessageButton.OK, ShowMessageIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A key is valid only if it has at least 8 characters and decrypting it with the user name
        /// as password gives exactly pass. Any decryption failure counts as invalid.
        /// </summary>
        static bool ValidateLicenseKey(string pText, string pass, string usr)
        {
            if (string.IsNullOrEmpty(pText)) return false;
            if (pText.Length < 8) return false;
            string decryptedPass;
            try
            {
                decryptedPass = Decrypt(pText, usr);
            }
            catch
            {
                return false;
            }
            if (decryptedPass.Equals(pass))
                return true;
            else if (!decryptedPass.Equals(pass))
                return false;
            return false;
        }
    }
}
