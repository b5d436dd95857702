/*
 * Holds one entry of a script package: its part Uri, a type fixed at construction, its text, an
 * optional editor document and a dirty flag.
 */
using ActiproSoftware.Text;
using ZENRITIX.Core.Services;
using System;

namespace ZENRITIX.Core.Scripting
{
    public class ScriptFile
    {       
        public InternalScriptPackage Package { get;private set; }
        /// <summary>
        /// Starts true, so a new file is written by the next Save without being marked first.
        /// </summary>
        public bool IsDirty { get; set; } = true;
        public ScriptFileType FileType { get; private set; }
        public Uri Uri { get; set; }
        public string Text { get; set; }
        public IEditorDocument EditorDocument { get; set; }

        public ScriptFile(InternalScriptPackage scriptPackage,Uri uri, ScriptFileType fileType)
        {
            Package = scriptPackage;
            Uri = uri;
            FileType = fileType;
        }
    }
}
