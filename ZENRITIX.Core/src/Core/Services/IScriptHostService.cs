/*
 * Declares the script host's operations around one active package: creating, opening, saving and
 * building it; adding, renaming and removing its script and reference files; checking file names
 * per ScriptFileType; registering extensions; and writing or clearing output.
 */
using System.Collections.Generic;
using ZENRITIX.Core.Scripting;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Framework;
using ZENRITIX.Framework.Scripting;

namespace ZENRITIX.Core.Services
{
    public interface IScriptHostService
    {
        InternalScriptPackage ActivePackage { get; }

        DocumentItemViewModel OpenScriptFile(ScriptFile scriptFile);

        void SaveActivePackage();

        void SaveActivePackageAs();

        void BuildActivePackage();

        /// <summary>
        /// Both extension members take a type argument T constrained to IExtensible; GetExtensions
        /// returns the results as a List of IScriptExtension.
        /// </summary>
        void RegisterExtension<T>(ScriptExtension<T> extension) where T : IExtensible;

        List<IScriptExtension> GetExtensions<T>() where T : IExtensible;

        IApplicationHost GetApplicationHost();

        ScriptFile AddScriptFile();

        ScriptFile AddReferenceFile();

        string GetDefaultFileName(ScriptFileType fileType, string regexPattern, string nameTemplate);

        bool IsValidFileName(ScriptFileType fileType, string fileName);

        bool DoesFileExist(ScriptFileType fileType, string fileName);

        void RemoveScriptFile(ScriptFile scriptFile);

        void RenameScriptFile(ScriptFile scriptFile, string fileUri);

        void NewPackage();

        void OpenPackage();

        void OutputWrite(string message);

        void ClearOutput();
    }
}
