/*
 * Shows a licence dialog once per application and machine, and remembers the answer in an optional
 * file. GetAgreement reads the file, decrypts each line with EncryptedString and the fixed key,
 * and accepts if any line holds the application name, a separator and the first network adapter's
 * physical address. Otherwise it shows FormEULA, and on acceptance it appends a new encrypted line
 * of the same form and rewrites the file. Errors while reading or writing the file are swallowed,
 * so they lead to the dialog or are ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace Obnenex
{
    public class Eula
    {
        public const string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
        private const string Separator = "{{separator}}";

        public static bool GetAgreement(string applicationName, string eulaFilename, string agreeFilename = null)
        {
            if (applicationName == null)
            {
                // A null name is treated as empty, so it matches records written with an empty
                // name.
                applicationName = "";
            }

            List<string> agreement_lines = null;
            if (string.IsNullOrEmpty(agreeFilename) == false)
            {
                // Any failure while reading or checking the file is swallowed, and the dialog is
                // shown instead.
                try
                {
                    string text = File.ReadAllText(agreeFilename);
                    agreement_lines = TextToLines(text);

                    foreach (string line in agreement_lines)
                    {
                        // Blank or malformed lines decrypt to null; DecodeAgreementText then
                        // reports no match rather than ending the scan.
                        string agreement_text = Decrypt(line);

                        if (DecodeAgreementText(applicationName, agreement_text))
                        {
                            // Already agreed to EULA
                            return true;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            bool agreed = false;
            var form = new FormEULA(eulaFilename);
            // Agreement needs both an OK result and IsAgreed; closing the dialog any other way
            // counts as refusal.
            if (form.ShowDialog() == DialogResult.OK)
            {
                agreed = form.IsAgreed();
            }
            try
            {
                form.Dispose();
            }
            catch (Exception)
            {
            }

            if (agreed == false)
            {
                // User has NOT agreed to EULA
                return false;
            }

            if (string.IsNullOrEmpty(agreeFilename) == false)
            {
                string agreement_text = EncodeAgreementText(applicationName);
                string line = Encrypt(agreement_text);
                // Every line read earlier is kept, matching or not; if reading failed before the
                // lines were parsed, the file is rewritten with only the new line.
                if (agreement_lines == null)
                {
                    agreement_lines = new List<string>() { line };
                }
                else
                {
                    // Append to existing list
                    agreement_lines.Add(line);
                }
                // A write failure is ignored and the method still reports agreement, so the dialog
                // may appear again on a later call.
                try
                {
                    using (StreamWriter writer = File.CreateText(agreeFilename))
                    {
                        foreach (string text in agreement_lines)
                        {
                            writer.WriteLine(text);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // User has agreed to EULA
            return true;
        }

        private static List<string> TextToLines(string text)
        {
            var lines = new List<string>();
            string line = "";
            foreach (char ch in text)
            {
                if (ch == '\n')
                {
                    // Trim removes a trailing '\r' from Windows line endings; empty lines are kept
                    // as empty entries.
                    lines.Add(line.Trim());
                    line = "";
                }
                else
                {
                    line += ch;
                }
            }
            if (line.Length > 0)
            {
                lines.Add(line.Trim());
            }
            return lines;
        }

        private static string EncodeAgreementText(string applicationName)
        {
            return string.Format("{0}{1}{2}", applicationName, Separator, GetThisMachineSignature());
        }

        private static string Encrypt(string decrypted)
        {
            return EncryptedString.Encrypt(decrypted, EncryptionKey);
        }

        private static string Decrypt(string encrypted)
        {
            return EncryptedString.Decrypt(encrypted, EncryptionKey);
        }

        private static bool DecodeAgreementText(string applicationName, string agreementText)
        {
            int index = -1;
            try
            {
                // A null agreementText throws here and is caught, leaving index at -1.
                index = agreementText.IndexOf(Separator);
            }
            catch (Exception)
            {
            }
            if (index < 0)
            {
                return false;
            }

            if (agreementText.Substring(0, index) != applicationName)
            {
                return false;
            }

            // The signature starts after the first separator: for "App{{separator}}001122334455",
            // index is 3 and index2 is 3 + 13 = 16, and the rest is compared with the current
            // signature.
            int index2 = index + Separator.Length;
            if (agreementText.Substring(index2, agreementText.Length - index2) != GetThisMachineSignature())
            {
                return false;
            }

            return true;
        }

        private static string GetThisMachineSignature()
        {
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var adapter in adapters)
            {
                // Only the first adapter, in the order the system returns them, is used; with
                // none, the signature is empty.
                return adapter.GetPhysicalAddress().ToString();
            }
            return "";
        }
    }
}
