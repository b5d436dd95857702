using ZENRITIX.Core.Services;
using ZENRITIX.Helpers;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ZENRITIX.Core.IO
{
    /// <summary>
    /// A class for managing presets that should be available to
    /// users of the UI
    /// </summary>
    public class PresetManager<T> where T : IPreset
    {
        /// <summary>
        /// The list of presets that can be made available to the user.
        /// </summary>
        public ObservableCollection<T> AvailablePresets { get; set; } = new ObservableCollection<T>();        
        private string presetsPath;
        /// <summary>
        /// The default preset the user should be able to rever to
        /// </summary>
        public T DefaultPreset { get; set; }

        public PresetManager(string presetsPath, T defaultPreset)
        {
            this.presetsPath = presetsPath;
            this.DefaultPreset = defaultPreset;
        }

        /// <summary>
        /// Generaes a new filename for a preset to be stored using.
        /// </summary>
        private string GenerateNewFileName()
        {
            return Path.Combine(presetsPath, $"{Guid.NewGuid().ToString()}{DefaultPreset.FileExtension}");
        }

        /// <summary>
        /// Loads a preset in from disk to use in the application.
        /// </summary>
        public void ImportPreset()
        {
            OpenFileDialog importDlg = new OpenFileDialog()
            {
                Filter = DefaultPreset.FileDialogSearchString,
                CheckFileExists = true,
                AddExtension = true,
                ValidateNames = true,
                Title = "Import Preset"
            };

            if (importDlg.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    using (FileStream sourceFile = File.OpenRead(importDlg.FileName))
                    {
                        XmlSerializer ser = new XmlSerializer(typeof(T));
                        var preset = (T)ser.Deserialize(sourceFile);
                        preset.Name = Path.GetFileNameWithoutExtension(importDlg.FileName);
                        preset.Filename = GenerateNewFileName();
                        SavePreset(preset);
                    }
                }
                catch (Exception ex)
                {
                    ServiceManager.GetService<IWindowManagerService>().ShowWarning($"Unable to import preset : '{ex.Message}");
                }
            }
        }

        public void ExportPreset(T preset)
        {
            SaveFileDialog exportDlg = new SaveFileDialog()
            {
                Filter = preset.FileDialogSearchString,
                FileName = preset.Name + preset.FileExtension, 
                CheckPathExists = true,
                OverwritePrompt = true,
                AddExtension = true,
                Title = "Export Preset"
            };
            if (exportDlg.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Create a new file     
                    using (FileStream fs = File.Create(exportDlg.FileName))
                    {
                        XmlSerializer ser = new XmlSerializer(typeof(T));
                        ser.Serialize(fs, preset);
                    }
                }
                catch (Exception ex)
                {
                    ServiceManager.GetService<IWindowManagerService>().ShowWarning($"Unable to export preset : '{ex.Message}");
                }
            }
        }

        /// <summary>
        /// Saves a preset to disk.
        /// </summary>
        public void SavePreset(T preset)
        {
            if (preset.Filename == null)
            {
                preset.Filename = GenerateNewFileName();
            }

            //FileStreams are IDisposable, and so should use a using block:  
            //  - http://roslyn.codeplex.com/discussions/569903
            //But the Path string must exist and not be used by any other stream.

            try
            {
                //incoming string is a complete path and filename.
                using (StreamWriter writer = File.CreateText(preset.Filename))
                {
                    XmlSerializer x = new XmlSerializer(preset.GetType());
                    x.Serialize(writer, preset);
                }

                if (!AvailablePresets.Contains(preset))
                {
                    AvailablePresets.Add(preset);
                }               
            }
            catch (Exception ex)
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWarning($"Unable to save preset : '{ex.Message}");
            }
        }

        public void DeletePreset(T preset)
        {
            if (ServiceManager.GetService<IWindowManagerService>().Confirm("Are you sure you want to delete the current preset"))
            {
                if (preset != null && !preset.IsBuiltinPreset)
                {
                    if (preset.Filename != null && File.Exists(preset.Filename))
                    {
                        File.Delete(preset.Filename);
                    }
                    AvailablePresets.Remove(preset);
                }
            }
        }

        /// <summary>
        /// Loads all the available presets from disk that match the type of this Preset Manager.
        /// </summary>
        public void LoadAvailablePresets()
        {
            XmlSerializer ser = new XmlSerializer(typeof(T));
            string sourceDirectory = ServiceManager.GetService<IFileManagerService>().PresetsPath;

            var sourceDirectoryFileNames = Directory.EnumerateFiles(sourceDirectory, "*" + DefaultPreset.FileExtension);
            AvailablePresets.Clear();
            AvailablePresets.Add(DefaultPreset);
            foreach (string currentFile in sourceDirectoryFileNames)
            {
                try
                {
                    using (FileStream sourceFile = File.OpenRead(currentFile))
                    {
                        var preset = ((T)ser.Deserialize(sourceFile));
                        preset.Filename = currentFile;
                        AvailablePresets.Add(preset);
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }
        }
    }
}
