/*
 * Reads, writes and deletes values under one registry subkey, by default SOFTWARE followed by
 * Application.ProductName below HKEY_LOCAL_MACHINE; both parts can be changed through properties.
 * Each method opens the subkey afresh from BaseRegistryKey. The read-style calls open it read-only
 * with OpenSubKey, while Write and DeleteKey use CreateSubKey, which creates it when absent.
 * Failures are caught and turned into null, false or 0, and a message box is shown only when
 * ShowError is set.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MilaBex
{
    /// <summary>
    ///     A Handy Class for modifying the registry
    /// </summary>
    public class ModifyRegistry
    {
        /// <summary>
        /// False by default, so failures are silent unless a caller turns this on.
        /// </summary>
        private bool _showError;

        /// <summary>
        /// Path relative to BaseRegistryKey, built from Application.ProductName when the instance
        /// is created.
        /// </summary>
        private string _subKey = "SOFTWARE\\" + Application.ProductName;

        public bool ShowError
        {
            get { return _showError; }
            set { _showError = value; }
        }

        public string SubKey
        {
            get { return _subKey; }
            set { _subKey = value; }
        }

        /// <summary>
        /// Change this before calling any method; every call reads the current value.
        /// </summary>
        public RegistryKey BaseRegistryKey
        {
            get { return _baseRegistryKey; }
            set { _baseRegistryKey = value; }
        }

        #region Methods

        public string Read(string keyName)
        {
            // Opening the registry key
            var rk = _baseRegistryKey;
            // Open a subKey as read-only
            var sk1 = rk.OpenSubKey(_subKey);
            // If the RegistrySubKey doesn't exist -> (null)
            if (sk1 == null)
            {
                // A missing subkey returns null without showing an error.
                return null;
            }
            // A missing value gives null. A value of another type, such as a DWORD, fails the
            // string cast and lands in the catch, which also returns null.
            try
            {
                // If the RegistryKey exists I get its value
                // or null is returned.
                return (string) sk1.GetValue(keyName);
            }
            catch (Exception e)
            {
                // AAAAARGH, an error!
                ShowErrorMessage(e, "Reading registry " + keyName);
                return null;
            }
            finally
            {
                sk1.Close();
            }
        }

        public bool Exists(string keyName)
        {
            // Opening the registry key
            var rk = _baseRegistryKey;
            // Open a subKey as read-only
            var sk1 = rk.OpenSubKey(_subKey);
            // If the RegistrySubKey doesn't exist -> (false)
            if (sk1 == null)
            {
                return false;
            }
            try
            {
                // If the RegistryKeyName doesn't exist -> (false)
                var value = (string) sk1.GetValue(keyName);
                // Empty strings count as absent, and non-string values fail the cast and give
                // false.
                return !string.IsNullOrEmpty(value);
            }
            catch
            {
                return false;
            }
            finally
            {
                sk1.Close();
            }
        }

        public bool Write(string keyName, object value)
        {
            // Writing below HKEY_LOCAL_MACHINE usually needs elevated rights; the resulting
            // exception is caught and gives false.
            try
            {
                // Opening the registry key
                var rk = _baseRegistryKey;
                // Open a subKey as writable
                // This time, the subKey has to be created
                using (var sk1 = rk.CreateSubKey(_subKey))
                {
                    // Save the value
                    if (sk1 != null)
                    {
                        sk1.SetValue(keyName, value);
                    }
                }
                // Returns true even when CreateSubKey gave null and nothing was written.
                return true;
            }
            catch (Exception e)
            {
                // AAAAARGH, an error!
                ShowErrorMessage(e, "Writing registry " + keyName);
                return false;
            }
        }

        /// <summary>
        /// Removes one value named keyName from the subkey, not a key. CreateSubKey creates the
        /// subkey first if it is missing.
        /// </summary>
        public bool DeleteKey(string keyName)
        {
            try
            {
                // Opening the registry key
                var rk = _baseRegistryKey;
                // Open a subKey as writable
                using (var sk1 = rk.CreateSubKey(_subKey))
                {
                    // Delete the value
                    if (sk1 == null)
                    {
                        return true;
                    }
                    // DeleteValue throws when the value does not exist, so deleting a missing value
                    // returns false and shows the error if enabled.
                    sk1.DeleteValue(keyName);

                    return true;
                }
            }
            catch (Exception e)
            {
                // AAAAARGH, an error!
                ShowErrorMessage(e, "Deleting SubKey " + _subKey);
                return false;
            }
        }

        public bool DeleteSubKeyTree()
        {
            try
            {
                // Opening the registry key
                var rk = _baseRegistryKey;
                // Open a subKey as read-only
                var sk1 = rk.OpenSubKey(_subKey);
                // If the RegistrySubKey doesn't exists -> (true)
                if (sk1 != null)
                {
                    // Removes the subkey with all its children and values; a subkey that is
                    // already missing counts as success.
                    sk1.Close();
                    rk.DeleteSubKeyTree(_subKey);
                }
                return true;
            }
            catch (Exception e)
            {
                // AAAAARGH, an error!
                ShowErrorMessage(e, "Deleting SubKey " + _subKey);
                return false;
            }
        }

        /// <summary>
        /// Returns 0 both for a missing subkey and on error, so 0 alone does not tell the two
        /// apart; ValueCount behaves the same way.
        /// </summary>
        public int SubKeyCount()
        {
            try
            {
                // Opening the registry key
                var rk = _baseRegistryKey;
                // Open a subKey as read-only
                using (var sk1 = rk.OpenSubKey(_subKey))
                {
                    // If the RegistrySubKey doesn't exist -> (null)
                    return sk1 != null ? sk1.SubKeyCount : 0;
                }
            }
            catch (Exception e)
            {
                // AAAAARGH, an error!
                ShowErrorMessage(e, "Retrieving subkeys of " + _subKey);
                return 0;
            }
        }

        public int ValueCount()
        {
            try
            {
                // Opening the registry key
                var rk = _baseRegistryKey;
                // Open a subKey as read-only
                using (var sk1 = rk.OpenSubKey(_subKey))
                {
                    // If the RegistrySubKey doesn't exist -> (null)
                    if (sk1 != null)
                        return sk1.ValueCount;
                    else
                        return 0;
                }
            }
            catch (Exception e)
            {
                // AAAAARGH, an error!
                ShowErrorMessage(e, "Retrieving keys of " + _subKey);
                return 0;
            }
        }

        private void ShowErrorMessage(Exception e, string title)
        {
            if (_showError)
            {
                MessageBox.Show(e.Message, title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        #endregion

        /// <summary>
        /// Defaults to HKEY_LOCAL_MACHINE. Although declared last, it is set before any constructor
        /// body runs.
        /// </summary>
        private RegistryKey _baseRegistryKey = Registry.LocalMachine;
    }
}
