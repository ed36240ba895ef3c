/*
 * Gates plug-in commands behind a license key or a trial period. Run returns at once if a key was
 * already validated in this session. Otherwise it reads a license file and a trial-start file,
 * both named after the Rhino user name or serial number and kept under the roaming
 * application-data packages folder. The trial date is stored AES-encrypted under the plug-in id of
 * PJ_Settings. A key counts as valid when decrypting it with the user name yields that id string.
 * The static fields keep these results for the rest of the Rhino session.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Command = Rhino.Commands.Command;

using System.Globalization;

namespace PJ_Settings
{
    class Check
    {
        public static string version = "0.0.9";
        /// <summary>
        /// Trial length in days.
        /// </summary>
        private const int trialTime = 90;
        private static string m_license_key;
        /// <summary>
        /// Once true, Run returns true without reading any file.
        /// </summary>
        private static bool m_license_key_isvalid;
        /// <summary>
        /// Set after the in-trial reminder has been shown; from then on Run returns true for the
        /// session without showing dialogs.
        /// </summary>
        private static bool trial_date_checked;
        private const string pj = "AllaRia4Rhino";

        // Encrypt method that takes the text and the password as arguments
        private static string Encrypt(string clearText, string pass)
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
                        // Closing flushes the final padded block; ToArray still works on the
                        // closed MemoryStream.
                        cs.Close();
                    }
                    clearText = Convert.ToBase64String(ms.ToArray());
                }
            }
            return clearText;
        }

        // Decrypt method 
        private static string Decrypt(string cipherText, string pass)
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
                    // Decoded as UTF-16 to match the encoding Encrypt uses.
                    cipherText = Encoding.Unicode.GetString(ms.ToArray());
                }
            }
            return cipherText;
        }
        public static bool Run()
        {
            // The user name, or the serial number if there is none, keys both file names, so each
            // Rhino user gets separate records.
            var un = Rhino.RhinoApp.LicenseUserName;
            if (string.IsNullOrEmpty(un))
                un = Rhino.RhinoApp.SerialNumber;
            string file = "settingsl_" + un + ".3dr";
            string fPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages", file);
            string file2 = "settingsd_" + un + ".3dr";
            string file2Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages", file2);
            bool isTimeToPurchase = false;
            if (m_license_key_isvalid)
            {
                return true;
            }

            else
            {
                m_license_key = null;
                // A missing or unreadable license file leaves the key null, and ValidateLicenseKey
                // rejects null.
                try
                {
                    using (StreamReader sr = new StreamReader(fPath))
                    {
                        m_license_key = sr.ReadToEnd();
                    }
                }

                catch
                {

                }
                m_license_key_isvalid = ValidateLicenseKey(m_license_key, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString(), un);
                if (m_license_key_isvalid)
                {
                    return true;
                }
                else
                {
                    DateTime fileModifiedDate = new DateTime(); ;
                    // Any failure here (no file, bad ciphertext or an unparseable date) makes the
                    // catch write today's date, encrypted, and read it back, which starts a new
                    // trial.
                    try 
                    {
                        using (StreamReader sr = new StreamReader(file2Path))
                        {
                            String trialStart = sr.ReadToEnd();
                            trialStart = Decrypt(trialStart, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString());
                            fileModifiedDate = DateTime.Parse(trialStart, System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                    catch
                    {
                        string t2 = DateTime.Now.Date.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        var encrypted = Encrypt(t2, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString());
                        using (StreamWriter sw = new StreamWriter(file2Path))
                        {
                            // WriteLine adds a trailing newline, but FromBase64String ignores
                            // whitespace, so the later decrypt still succeeds.
                            sw.WriteLine(encrypted);
                            sw.Close();

                        }
                        using (StreamReader sr = new StreamReader(file2Path))
                        {
                            String trialStart = sr.ReadToEnd();
                            trialStart = Decrypt(trialStart, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString());
                            fileModifiedDate = DateTime.Parse(trialStart, System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                    // Today is formatted and reparsed at midnight, so days is a whole-day count.
                    // For example, a trial start 10 days ago gives days 10 and remaining_days 80.
                    string s = DateTime.Now.Date.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    DateTime dt1 = DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
                    TimeSpan diff = (dt1 - fileModifiedDate);
                    int days = diff.Days;

                    // isTimeToPurchase is true while still inside the trial, and that is when the
                    // reminder dialog appears.
                    if (days < trialTime) isTimeToPurchase = true;
                    int remaining_days = trialTime - days;
                    if (trial_date_checked) return true;
                    // Within the trial, answering No lets the command run; answering Yes goes on
                    // to the license-key prompts.
                    if (isTimeToPurchase && !trial_date_checked)
                    {
                        if (trial_date_checked) return true;
                        string sMessage = "You have " + remaining_days.ToString() +" day(s) left \nWould you want to specify a license key?";
                        ShowMessageResult res = Dialogs.ShowMessage(sMessage, $"AllaRia4Rhino Trial License",
                        ShowMessageButton.YesNo, ShowMessageIcon.Information);
                        trial_date_checked = true;
                        if (res is ShowMessageResult.No)
                            return true;
                    }
                    if (!m_license_key_isvalid)
                    {

                        string sMessage = "A valid license key was not found.\nWould you like to specify/purchase a license key?";
                        ShowMessageResult res = Dialogs.ShowMessage(sMessage, pj,
                            ShowMessageButton.YesNo, ShowMessageIcon.Question);
                        if (res is ShowMessageResult.No)
                            return false;

                        sMessage = "Do you already have a license key?";
                        res = Dialogs.ShowMessage(sMessage, pj,
                            ShowMessageButton.YesNo, ShowMessageIcon.Question);
                        if (res is ShowMessageResult.No)
                        {
                            // Builds a request string from the user name, serial number,
                            // installation type, first character of the version and a platform
                            // tag. It is encrypted with the plug-in id and written to the desktop
                            // for the user to send on.
                            var str = RhinoApp.LicenseUserName
                      + " :: " + RhinoApp.SerialNumber
                      + " :: " + RhinoApp.InstallationTypeString
                            + " :: " + RhinoApp.Version.ToString()[0]
                            + " :: " + "win";

                            var encrypted = Encrypt(str, Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString());
                            string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                            string filePath = Path.Combine(path, "AllaRiaGet.license");
                            using (StreamWriter sw = new StreamWriter(filePath))
                            {
                                sw.Write(encrypted);
                                sw.Close();

                            }
                            sMessage = "Send the AllaRiaGet.license file created on your DESKTOP to license@licensing.example to obtain a license";
                            Dialogs.ShowMessage(sMessage, "Buy license",
                                ShowMessageButton.OK, ShowMessageIcon.Information);

                            return false;
                        }

                        // User does have a license, display input box

                        for (int i = 0; i < 3; i++)
                        {
                            sMessage = @"Please enter a valid license key.";

                            String m_license_key_typed;

                            // Have the use type in the license key in the instance Rhino runs the first time.
                            bool result = Dialogs.ShowEditBox(pj, sMessage,
                                null, false, out m_license_key_typed);


                            if (result)
                            {

                                m_license_key_isvalid = ValidateLicenseKey(m_license_key_typed,
                                    Rhino.PlugIns.PlugIn.IdFromName("PJ_Settings").ToString(), un);
                                if (m_license_key_isvalid)
                                {
                                    m_license_key = m_license_key_typed;
                                    using (StreamWriter sw = new StreamWriter(fPath))
                                    {
                                        sw.Write(m_license_key_typed);
                                        sw.Close();

                                    }
                                    Dialogs.ShowMessage("Thank you!",
                                    "Your license has been validated.");
                                    break;
                                }

                                else
                                {
                                    sMessage = "The license key you specified is invalid.";
                                    Dialogs.ShowMessage(sMessage, pj,
                                        ShowMessageButton.OK, ShowMessageIcon.Warning);
                                }
                            }
                        }
                    }

                    // Reached after the prompts, or straight away once the trial has run out; only
                    // a key validated in the loop above gives true.
                    if (!m_license_key_isvalid)
                    {
                        // Invalid license key, exit the plug-in
                        string sMessage = "A valid license key was not found. AllaRia will not run without a valid license.";
                        Dialogs.ShowMessage(sMessage, pj,
                            ShowMessageButton.OK, ShowMessageIcon.Stop);
                        return false;
                    }

                    else
                    {
                        return true;
                    }

                }
            }
        }

        /// <summary>
        /// A key passes only if it has at least 8 characters, decrypts with the user name as
        /// password, and the result equals pass, which callers supply as the plug-in id string.
        /// Decryption errors count as invalid, so a key works only for the user name it was made
        /// for.
        /// </summary>
        private static bool ValidateLicenseKey(string pText, string pass, string usr)
        {
            if (string.IsNullOrEmpty(pText) || pText.Length < 8)
                return false;

            string result;
            try
            {
                result = Decrypt(pText, usr);
            }
            catch
            {
                return false;
            }
            if (result.Equals(pass)) // Compare the password to the one given to the 
            {                         // the administrator during our internal license 
                                      // generation.
                return true;
            }

            if (!result.Equals(pass))
                return false;

            return false;
        }
    }
}
