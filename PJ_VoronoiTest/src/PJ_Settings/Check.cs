using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using Rhino.PlugIns;
using Rhino.UI;
using Rhino;


namespace PJ_Settings
{
     class Check
    {
        /// <summary>
        /// Trial length in days.
        /// </summary>
        static int trialTime = 90;
        public static string version = "0.0.9";

        static string m_license_key;
        static bool m_license_key_isvalid;

        static bool trial_date_checked = false;

        const string pj = "AllaRia4Rhino";

        /// <summary>
        /// Key and IV are both derived from pass with PBKDF2-SHA256 (1000 rounds, fixed salt), so
        /// the same pass always gives the same key and IV. Encrypt and Decrypt must keep the same
        /// salt, round count, hash, UTF-16 text encoding and derivation order, or existing files
        /// stop decrypting.
        /// </summary>
        static string Encrypt(string clearText, string pass)
        {
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);

            byte[] IV = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pass, IV, 1000, HashAlgorithmName.SHA256);

                encryptor.Key = pdb.GetBytes(32);
                // The IV is the 16 bytes that follow the 32-byte key in the derived stream.
                // Swapping these two calls changes both values.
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
        static string Decrypt(string cipherText, string pass)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);

            byte[] IV = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pass, IV, 1000, HashAlgorithmName.SHA256);

                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        cs.Close();
                    }
                    // A wrong pass or corrupt input makes the decrypt throw. Callers depend on
                    // that exception to reject the input.
                    cipherText = Encoding.Unicode.GetString(ms.ToArray());
                }
            }
            return cipherText;
        }


        /// <summary>
        /// Returns true when a saved or entered key validates, or while the trial runs and the user
        /// declines to enter a key. The static fields hold this result for the rest of the session.
        /// </summary>
        public static bool Run()
        {
            String usrname = Rhino.RhinoApp.LicenseUserName;
            if (String.IsNullOrEmpty(usrname))
                usrname = Rhino.RhinoApp.SerialNumber;

            string name = "settingsl_" + usrname + ".3dr";
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + (@"\McNeel\Rhinoceros\packages"), name);

            string dname = "settingsd_" + usrname + ".3dr";
            string dpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + (@"\McNeel\Rhinoceros\packages"), dname);
            bool isTrial = false;

            if (m_license_key_isvalid)
                return true;

            m_license_key = null;
            //check if license is valid
            try
            {
                using (StreamReader reader = new StreamReader(path))
                {
                    m_license_key = reader.ReadToEnd();
                }
            }
            catch { }

            // If the key file is missing or unreadable, m_license_key stays null and fails
            // validation.
            m_license_key_isvalid = ValidateLicenseKey(m_license_key, PlugIn.IdFromName("PJ_Settings").ToString(), usrname);
            if (m_license_key_isvalid)
                return true;

            // check if its a demo license
            DateTime dTime = new DateTime();
            try
            {
                using (StreamReader reader = new StreamReader(dpath))
                {
                    string dText = reader.ReadToEnd();
                    dText = Decrypt(dText, PlugIn.IdFromName("PJ_Settings").ToString());
                    dTime = DateTime.Parse(dText, System.Globalization.CultureInfo.InvariantCulture);
                    
                }
            }
            catch
            {
                // Any failure reading, decrypting or parsing the trial file rewrites it with
                // today's date, which starts the trial count from today.
                string text = DateTime.Now.Date.ToString(System.Globalization.CultureInfo.InvariantCulture);
                text = Encrypt(text, PlugIn.IdFromName("PJ_Settings").ToString());
                using (StreamWriter write = new StreamWriter(dpath))
                {
                    write.WriteLine(text);
                    write.Close();
                }

                // This read-back is not inside the try, so an error here propagates out of Run.
                using (StreamReader reader = new StreamReader(dpath))
                {
                    string dText = reader.ReadToEnd();
                    dText = Decrypt(dText, PlugIn.IdFromName("PJ_Settings").ToString());
                    dTime = DateTime.Parse(dText, System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            string currentData = DateTime.Now.Date.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Both dates are midnight values, so the difference is a whole number of days.
            DateTime todey = DateTime.Parse(currentData, System.Globalization.CultureInfo.InvariantCulture);

            TimeSpan time = todey - dTime;
            // Holds days elapsed since the trial start. For example, a start 10 days ago gives 10
            // here, and days is 90 - 10 = 80.
            int daysLeft = time.Days;
            // At 90 or more elapsed days, isTrial stays false and the key prompts follow.
            if (daysLeft < trialTime)
                isTrial = true;

            int days = trialTime - daysLeft;

            // if trial check
            if (trial_date_checked)
                return true;
            if (isTrial && !trial_date_checked)
            {
                if (trial_date_checked) //safegaurd from phantom dialog boxes
                    return true;

                string message = "You have " + days.ToString() + " day(s) left " +
                                 "\nWould you want to specify a license key?";
                ShowMessageResult res = Dialogs.ShowMessage(message, "AllaRia4Rhino Trial License", ShowMessageButton.YesNo, ShowMessageIcon.Information);
                trial_date_checked = true;
                // Yes falls through to key entry. If that fails, Run returns false even while the
                // trial is still running.
                if (res == ShowMessageResult.No)
                    return true;
            }


            if (!m_license_key_isvalid)
            {
                string message = "A valid license key was not found.\nWould you like to specify/purchase a license key?";
                ShowMessageResult result = Dialogs.ShowMessage(message, pj, ShowMessageButton.YesNo, ShowMessageIcon.Question);
                if (result == ShowMessageResult.No)
                    return false;
                // ask for key
                message = "Do you already have a license key?";
                result = Dialogs.ShowMessage(message, pj, ShowMessageButton.YesNo, ShowMessageIcon.Question);
                if (result == ShowMessageResult.No)
                {
                    // Only the first character of the version string is kept.
                    string userData = RhinoApp.LicenseUserName + " :: " + RhinoApp.SerialNumber + " :: " + RhinoApp.InstallationTypeString
                                      + " :: " + RhinoApp.Version.ToString().Substring(0, 1) + " :: " + "win";
                    // Encrypted with the plugin id as pass, unlike license keys, which use the
                    // user name.
                    string encrUserData = Encrypt(userData, PlugIn.IdFromName("PJ_Settings").ToString());

                    string userfolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    string destpath3 = Path.Combine(userfolder, "AllaRiaGet.license");
                    using (StreamWriter w = new StreamWriter(destpath3))
                    {
                        w.Write(encrUserData);
                        w.Close();
                    }

                    message = "Send the AllaRiaGet.license file created on your DESKTOP to license@plugin-vendor.example to obtain a license";
                    Dialogs.ShowMessage(message, "Buy license", ShowMessageButton.OK, ShowMessageIcon.Information);
                    return false;
                }

                // Three attempts. A cancelled edit box uses up an attempt and shows no message.
                for (int i = 0; i < 3; i++)
                {
                    message = "Please enter a valid license key.";
                    string response;
                    bool rc = Dialogs.ShowEditBox(pj, message, null, false, out response);

                    if (rc == true)
                    {
                        m_license_key_isvalid = ValidateLicenseKey(response, PlugIn.IdFromName("PJ_Settings").ToString(), usrname);
                        if (m_license_key_isvalid)
                        {
                            m_license_key = response;
                            // save it
                            using (StreamWriter write = new StreamWriter(path))
                            {
                                write.Write(response);
                                write.Close();
                            }
                            Dialogs.ShowMessage("Thank you!", "Your license has been validated.");
                            break;
                        }
                        else
                        {
                            message = "The license key you specified is invalid.";
                            Dialogs.ShowMessage(message, pj, ShowMessageButton.OK, ShowMessageIcon.Warning);
                        }
                    }
                }
            }

            if (m_license_key_isvalid == false)
            {
                string text = "A valid license key was not found. AllaRia will not run without a valid license.";
                Dialogs.ShowMessage(text, pj, ShowMessageButton.OK, ShowMessageIcon.Stop);
                return false;
            }
            // ok if we end up here - let the command run
            return true;

        }

        /// <summary>
        /// A key is valid only if it is Base64 text that decrypts, with the user name as pass, to
        /// exactly the plugin id string. Null, empty, too-short or undecryptable input returns
        /// false rather than throwing.
        /// </summary>
        private static bool ValidateLicenseKey(string pText, string pass, string usr)
        {
            string cText;
            if (String.IsNullOrEmpty(pText))
                return false;
            if (pText.Length < 8)
                return false;
            try
            {
                cText = Decrypt(pText, usr);
            }catch
            {
                return false;
            }
            
            if (cText.Equals(pass))
                return true;
            else if (!cText.Equals(pass))
                return false;
            else
                return false;
        }

    }
}
