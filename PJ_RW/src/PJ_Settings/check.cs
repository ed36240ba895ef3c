/*
 * License and trial gate that a command calls before it does any work; Run returns whether the
 * command may proceed. It builds per-user file names from the Rhino license user name, or from the
 * serial number when that name is empty. It reads a cached key and checks it by decrypting with
 * the user name and comparing the result with the PJ_Settings plug-in id. If that fails, it reads
 * or creates an encrypted trial start date, shows a trial dialog, and otherwise walks the user
 * through writing a request file or typing in a key. Static fields hold a valid result and the
 * trial-dialog state for the rest of the Rhino session.
 */
using Rhino;
using Rhino.PlugIns;
using Rhino.UI;
using System;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PJ_Settings
{
    class Check
    {
        public static string version = "0.0.9";
        /// <summary>
        /// Trial length in days, compared with the whole days elapsed since the stored start date.
        /// </summary>
        const int trialTime = 90;
        static string m_license_key;
        /// <summary>
        /// Once true, Run returns immediately on later calls without touching any file.
        /// </summary>
        static bool m_license_key_isvalid;
        /// <summary>
        /// Set after the trial dialog is shown, so later calls in the same session return true
        /// without showing it again.
        /// </summary>
        static bool trial_date_checked;
        private const string pj = "AllaRia4Rhino";

        static string Encrypt(string clearText, string pass)
        {
            // Text is encoded as UTF-16 before encryption and Decrypt decodes with the same
            // encoding; the ciphertext is returned as Base64.
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);

            using (Aes encryptor = Aes.Create())
            {
                // The 32-byte key and then the 16-byte IV come in sequence from one PBKDF2 stream
                // with a constant salt and 1000 SHA-256 iterations. Decrypt repeats the same
                // derivation, so a value decrypts correctly only with the password it was
                // encrypted with.
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pass, Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"), 1000, HashAlgorithmName.SHA256);
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        // Closing the CryptoStream flushes the final padded block into ms before
                        // ToArray reads it.
                        cs.Close();
                    }
                    clearText = Convert.ToBase64String(ms.ToArray());
                }
            }
            return clearText;
        }

        static string Decrypt(string cipherText, string pass)
        {
            // Input that is not Base64 throws here; every caller wraps Decrypt in try/catch.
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

        public static bool Run()
        {
            string lic_usr = RhinoApp.LicenseUserName;
            if (String.IsNullOrEmpty(lic_usr)) lic_usr = RhinoApp.SerialNumber;

            var lic_filename = "settingsl_" + lic_usr + ".3dr";
            // Both files sit in the Rhino packages folder under roaming application data: one
            // holds the license key and one holds the encrypted trial start date.
            var lic_fullpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages",
                lic_filename);

            var dt_filename = "settingsd_" + lic_usr + ".3dr";
            var dt_fullpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages",
                dt_filename);

            bool expired = false;
            if (m_license_key_isvalid)
                return true;

            m_license_key = null;

            try
            {
                // A missing or unreadable file leaves m_license_key null, which ValidateLicenseKey
                // rejects.
                using (var sr = new StreamReader(lic_fullpath))
                {
                    m_license_key = sr.ReadToEnd();
                }
            }
            catch { }

            // The plug-in id string is the value the decrypted key must equal, while the user name
            // is the decryption password.
            m_license_key_isvalid = ValidateLicenseKey(m_license_key, PlugIn.IdFromName("PJ_Settings").ToString(), lic_usr);
            if (m_license_key_isvalid)
                return true;

            /*  Date check  */
            DateTime start_dt = new DateTime(); ;
            string dt;
            try
            {
                using (var sr = new StreamReader(dt_fullpath))
                {
                    dt = sr.ReadToEnd();
                    // The start-date file is decrypted with the plug-in id as its password, unlike
                    // the key file.
                    dt = Decrypt(dt, PlugIn.IdFromName("PJ_Settings").ToString());
                    start_dt = DateTime.Parse(dt, CultureInfo.InvariantCulture);
                }

            }
            catch
            {
                // Any failure here, such as a missing file, bad Base64 or an unparsable date,
                // overwrites the file with today's date as a new start date and then reads it back
                // the same way as the normal path.
                dt = DateTime.Now.Date.ToString(CultureInfo.InvariantCulture);
                dt = Encrypt(dt, PlugIn.IdFromName("PJ_Settings").ToString());

                using (StreamWriter sw = new StreamWriter(dt_fullpath))
                {
                    sw.WriteLine(dt);
                    sw.Close();
                }

                using (var sr = new StreamReader(dt_fullpath))
                {
                    dt = sr.ReadToEnd();
                    dt = Decrypt(dt, PlugIn.IdFromName("PJ_Settings").ToString());
                    start_dt = DateTime.Parse(dt, CultureInfo.InvariantCulture);
                }


            }
            // Formatting today's date and parsing it again in the invariant culture keeps a
            // midnight time, the same as the stored value.
            string td = DateTime.Now.Date.ToString(CultureInfo.InvariantCulture);
            var today = DateTime.Parse(td, CultureInfo.InvariantCulture);
            // Example: a start date 10 days before today gives days = 10 and daysleft = 80.
            var nDays = today - start_dt;
            int days = nDays.Days;
            if (days < trialTime) expired = true;
            var daysleft = trialTime - days;


            // After the trial dialog has been shown once in this session, every later call returns
            // true here.
            if (trial_date_checked)
                return true;
            
            if (expired && !trial_date_checked)
            {
                if (trial_date_checked)
                    return true;
                var msg_trial = "You have " + daysleft.ToString() + " day(s) left \nWould you want to specify a license key?";
                var result_trial = Dialogs.ShowMessage(msg_trial, "AllaRia4Rhino Trial License", ShowMessageButton.YesNo,  ShowMessageIcon.Information);
                trial_date_checked = true;
                // Answering No keeps using the trial; answering Yes falls through to the license
                // key dialogs.
                if (result_trial == ShowMessageResult.No)
                    return true;
            }

            
            if (!m_license_key_isvalid) 
            {
                string msg = "A valid license key was not found.\nWould you like to specify/purchase a license key?";
                ShowMessageResult result = Dialogs.ShowMessage(msg, pj, ShowMessageButton.YesNo, ShowMessageIcon.Question);
                if (result == ShowMessageResult.No)
                    return false;

                msg = "Do you already have a license key?";
                result = Dialogs.ShowMessage(msg, pj, ShowMessageButton.YesNo, ShowMessageIcon.Question);
                if (result == ShowMessageResult.No)
                {
                    // The request text joins user name, serial number, installation type, the
                    // first character of the Rhino version string and the platform with " :: ". It
                    // is encrypted with the plug-in id and written to the desktop.
                    string license = RhinoApp.LicenseUserName + " :: " + RhinoApp.SerialNumber + " :: "
                        + RhinoApp.InstallationTypeString + " :: " + RhinoApp.Version.ToString()[0].ToString() + " :: win";
                    string license_encrypt = Encrypt(license, PlugIn.IdFromName("PJ_Settings").ToString());
                    var desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    var l_filename = "AllaRiaGet.license";
                    var l_fullpath = Path.Combine(desktop, l_filename);
                    using (StreamWriter sw = new StreamWriter(l_fullpath))
                    {
                        sw.Write(license_encrypt);
                        sw.Close();
                    }

                    msg = "Send the AllaRiaGet.license file created on your DESKTOP to license@ringsize-plugin.example to obtain a license";
                    Dialogs.ShowMessage(msg, "Buy license" , ShowMessageButton.OK, ShowMessageIcon.Information);

                    // The command is cancelled while the user waits for a key.
                    return false;
                }
                
                // The user gets up to three tries; cancelling the edit box uses up a try without a
                // warning.
                for (int i=0;i<3;i++)
                {
                    msg = "Please enter a valid license key.";
                    bool ok;
                    string license;
                    ok = Dialogs.ShowEditBox(pj, msg, null, false, out license);
                    if (ok)
                    {
                        m_license_key_isvalid = ValidateLicenseKey(license, PlugIn.IdFromName("PJ_Settings").ToString(), lic_usr);
                        // if license is valid, cache it.
                        if (m_license_key_isvalid)
                        {
                            m_license_key = license;

                            // The validated key is written to the key file, so the next session
                            // validates it on the first read and shows no dialog.
                            using (StreamWriter sw = new StreamWriter(lic_fullpath))
                            {
                                sw.Write(license);
                                sw.Close();
                            }
                            Dialogs.ShowMessage("Thank you!", "Your license has been validated.");
                            break;
                        }

                        msg = "The license key you specified is invalid.";
                        Dialogs.ShowMessage(msg, pj, ShowMessageButton.OK, ShowMessageIcon.Warning);
                        continue;
                        
                    }
                    
                }

            }
            // if license is still not valid, abort operation
            if (!m_license_key_isvalid)
            {
                // Reached after three failed or cancelled tries.
                string msg = "A valid license key was not found. AllaRia will not run without a valid license.";
                Dialogs.ShowMessage(msg, pj, ShowMessageButton.OK, ShowMessageIcon.Stop);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A key is accepted only if it has at least 8 characters, is valid Base64, and decrypts
        /// with the user name as password to exactly pass; any decryption exception counts as
        /// invalid.
        /// </summary>
        static bool ValidateLicenseKey(string pText, string pass, string usr)
        {
            if (String.IsNullOrEmpty(pText) || pText.Length < 8) return false;

            string key;
            try
            {
                key = Decrypt(pText, usr);
            }
            catch 
            {
                return false;
            }
            if (key.Equals(pass)) return true;

            if (!key.Equals(pass)) return false;

            return false;

        }
       
    } //class
}//namespace
