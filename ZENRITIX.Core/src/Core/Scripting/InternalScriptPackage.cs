/*
 * Keeps a set of script files backed by an Open Packaging Conventions file at Path, opening and
 * closing that file around each operation. Load reads every part into a ScriptFile, with text only
 * for C# and XAML parts. Save and the add, remove and rename methods write changes back to the
 * file. Parts ending in .dll are treated as assembly references: their bytes are loaded into the
 * current AppDomain and added to an Actipro C# project assembly, so that editor documents given to
 * AddDocument see their types. Build hands the whole set to PackageScriptEngine for compilation
 * and installation.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using ZENRITIX.Core.Services;
using ZENRITIX.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace ZENRITIX.Core.Scripting
{
    /// <summary>
    /// Class that encapsulates a package of scripts. Includes loading and saving to disk as well as embedding dependent DLLs.
    /// </summary>
    public class InternalScriptPackage
    {
        /// <summary>
        /// Created on the first AddDocument and given to every document added afterwards, so all
        /// documents share one project assembly and its references.
        /// </summary>
        private ISyntaxLanguage language;
        private List<IEditorDocument> documents = new List<IEditorDocument>();
        private List<ScriptFile> scriptFiles = new List<ScriptFile>();

        private IProjectAssembly projectAssembly;

        /// <summary>
        /// Reassigned by each method that opens the file, so after most calls it refers to a
        /// package that has already been closed.
        /// </summary>
        private Package package;
        
        public string Path { get; set; }
        public string AssemblyName { get; private set; }
        /// <summary>
        /// Makes sure the language and references are set up only on the first AddDocument.
        /// </summary>
        private bool projectAssemblyLoaded;
        /// <summary>
        /// Serialises changes to the reference list, which are made both on the background task in
        /// LoadPropjectAssembly and on the caller's thread in AddExistingReference.
        /// </summary>
        private readonly object referencesLock = new object();

        public InternalScriptPackage()
        {
        }

        public InternalScriptPackage(string path)
        {
            this.Path = path;
        }


        /// <summary>
        /// The language and project assembly are assigned before the first await, so both are set
        /// when this returns to its caller. Only the framework references are added later, on a
        /// thread-pool task that callers cannot await because the method returns void.
        /// </summary>
        public async void LoadPropjectAssembly()
        {
            this.language = new CSharpSyntaxLanguage();
            this.language.RegisterService(new IndicatorQuickInfoProvider());
            this.projectAssembly = this.language.GetService<IProjectAssembly>();
            await Task.Run(() =>
            {
              lock (referencesLock)
              {
                this.projectAssembly.AssemblyReferences.AddMsCorLib();
                this.projectAssembly.AssemblyReferences.Add("System");
                this.projectAssembly.AssemblyReferences.Add("System.Core");
                this.projectAssembly.AssemblyReferences.Add("System.Data");
                this.projectAssembly.AssemblyReferences.Add("System.Xml");
                this.projectAssembly.AssemblyReferences.Add("System.Runtime");
                this.projectAssembly.AssemblyReferences.Add("PresentationCore");
                this.projectAssembly.AssemblyReferences.Add("WindowsBase");
                this.projectAssembly.AssemblyReferences.Add("ZENRITIX.Core");
                this.projectAssembly.AssemblyReferences.Add("ZENRITIX.Framework");
                this.projectAssembly.AssemblyReferences.Add("Milabex.Devices");                
                this.projectAssembly.AssemblyReferences.Add("OxyPlot");
                this.projectAssembly.AssemblyReferences.Add("OxyPlot.Wpf");
              }
            });
        }

        /// <summary>
        /// Created once, and it wraps the live list, so later adds and removes show through it.
        /// </summary>
        private IReadOnlyList<ScriptFile> readOnlyScriptFiles;
        public IReadOnlyList<ScriptFile> ScriptFiles
        {
            get
            {
                if (this.readOnlyScriptFiles == null)
                {
                    this.readOnlyScriptFiles = scriptFiles.AsReadOnly();
                }
                return this.readOnlyScriptFiles;
            }
        }

        public void AddDocument(IEditorDocument document)
        {
            // LoadPropjectAssembly must run before AddEmbeddedReferences, because
            // AddExistingReference adds nothing while the project assembly is null.
            if (!projectAssemblyLoaded)
            {
                LoadPropjectAssembly();
                AddEmbeddedReferences();
                projectAssemblyLoaded = true;
            }
            document.Language = this.language;
            documents.Add(document);
        }

        private void RemoveDocument(IEditorDocument document)
        {
            documents.Remove(document);
        }

        /// <summary>
        /// Opens with OpenOrCreate, so a missing file is created. Only .dll parts are acted on and
        /// other parts are skipped; Path must be set first.
        /// </summary>
        public void AddEmbeddedReferences()
        {
            package = Package.Open(Path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            try
            {
            // Determine if any scripts are already in the package.
            foreach (PackagePart part in package.GetParts())
            {
                using (StreamReader sr = new StreamReader(part.GetStream()))
                {
                    // GEt the file extension and determine how to process it.
                    string extension = System.IO.Path.GetExtension(part.Uri.OriginalString);
                    // This ScriptFile is built only to classify the part by its extension; it is
                    // not added to the file list here.
                    ScriptFile scriptFile = new ScriptFile(this, part.Uri, GetFileTypeForExtension(extension));

                    if (scriptFile.FileType == ScriptFileType.Reference)
                    {
                        AddExistingReference(scriptFile, part);
                    }
                }

            }
            }
            finally
            {
                package.Close();
            }
        }

        /// <summary>
        /// Reads the part's bytes and loads them as an assembly into the current AppDomain before
        /// adding it. Does nothing while the project assembly is null, as it is before the first
        /// AddDocument.
        /// </summary>
        public void AddExistingReference(ScriptFile scriptFile,PackagePart packagePart)
        {            
            if(this.projectAssembly!=null)
            {                
                using (Stream stream = packagePart.GetStream())
                {
                    Byte[] data = new Byte[stream.Length];
                    stream.Read(data, 0, (int)stream.Length);
                    Assembly assembly = Assembly.Load(data);
                    lock (referencesLock)
                    {
                        this.projectAssembly.AssemblyReferences.Add(assembly);
                    }
                }
            }
        }



        /// <summary>
        /// Opens read-only with FileMode.Open, so a missing file throws, and GetPart throws when
        /// the Uri is not in the package. PackageScriptEngine calls this for each reference.
        /// </summary>
        public byte[] GetAssemblyData(ScriptFile scriptFile)
        {
            package = Package.Open(Path, FileMode.Open, FileAccess.Read);
            try
            {
            Stream stream = package.GetPart(scriptFile.Uri).GetStream();
            Byte[] data = new Byte[stream.Length];
            stream.Read(data, 0, (int)stream.Length);
            stream.Close();
            return data;
            }
            finally
            {
                package.Close();
            }
        }

        /// <summary>
        /// Only adds to the in-memory list; the package on disk is not touched.
        /// </summary>
        public void AddExistingScript(ScriptFile scriptFile)
        {
            this.scriptFiles.Add(scriptFile);
        }

        /// <summary>
        /// Copies the file at sourcePath into a new binary part at the file's Uri, then registers
        /// it as a reference. CreatePart throws if a part with that Uri already exists.
        /// </summary>
        public void AddReference(ScriptFile scriptFile,string sourcePath)
        {
            this.scriptFiles.Add(scriptFile);
            package = Package.Open(this.Path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            PackagePart packagePart = package.CreatePart(scriptFile.Uri, "application/octet-stream");
            using (FileStream ds = File.OpenRead(sourcePath))
            {
                using (Stream s = packagePart.GetStream())
                {                   
                    ds.CopyTo(s);
                    s.Flush();
                }
            }

            AddExistingReference(scriptFile,packagePart);


            package.Flush();
            package.Close();            
        }


        /// <summary>
        /// Creates an empty script part so the entry exists on disk. The text is written by a later
        /// Save, which rewrites the part because IsDirty starts true.
        /// </summary>
        public void AddNewScript(ScriptFile scriptFile)
        {
            this.scriptFiles.Add(scriptFile);
            package = Package.Open(this.Path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            // Create  script part and get its stream.
            PackagePart packagePart = package.CreatePart(scriptFile.Uri, "text/script");
            Stream s = packagePart.GetStream();
            package.Flush();
            package.Close();           
        }

        /// <summary>
        /// Removes and closes a script from the current Package.
        /// </summary>
        /// <param name="scriptFile"></param>
        public void RemoveScript(ScriptFile scriptFile)
        {
            package = Package.Open(this.Path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            package.DeletePart(scriptFile.Uri);
            // Single throws unless exactly one listed file has this Uri. The matched instance is
            // the one removed, and it may be a different object from the argument.
            this.scriptFiles.Remove(this.scriptFiles.Single(sf => sf.Uri == scriptFile.Uri));
            package.Flush();
            package.Close();
        }

        /// <summary>
        /// Packaging has no rename, so the old part is deleted and a new one is created at the new
        /// Uri with the file's current text. new Uri throws if fileUriPath is not a relative URI.
        /// </summary>
        public void RenameScript(ScriptFile scriptFile, string fileUriPath)
        {
            package = Package.Open(Path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            package.DeletePart(scriptFile.Uri);
            var uri = new Uri(fileUriPath, UriKind.Relative);
            var newPart = package.CreatePart(uri, "text/script");
            scriptFile.Uri = uri;
            this.WriteScriptToPackagePart(scriptFile, newPart);
            package.Flush();
            package.Close();
        }

        /// <summary>
        /// Returns true only when the engine compiled the package and installed an IScriptPackage
        /// from it; errors are reported by the engine and give false.
        /// </summary>
        public bool Build(IApplicationHost applicationHost)
        {
            PackageScriptEngine packageScriptEngine = new PackageScriptEngine(applicationHost);
            IScriptPackage pkg = packageScriptEngine.ExecutePackage(this) ;
            return pkg != null;
        }

        /// <summary>
        /// Does not clear the current list, so loading twice lists each part twice. Every part is
        /// added, including .dll and unknown ones, but only C# and XAML parts get their text read.
        /// </summary>
        public void Load(string path)
        {
            this.Path = path;
            package = Package.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            try
            {
            // Determine if any scripts are already in the package.
            foreach (PackagePart part in package.GetParts())
            {
                using (StreamReader sr = new StreamReader(part.GetStream()))
                {
                    // GEt the file extension and determine how to process it.
                    string extension = System.IO.Path.GetExtension(part.Uri.OriginalString);
                    ScriptFile scriptFile = new ScriptFile(this, part.Uri, GetFileTypeForExtension(extension));

                     if (scriptFile.FileType == ScriptFileType.CSharp || scriptFile.FileType == ScriptFileType.XAML)
                    {
                        var s = part.GetStream();
                        using (StreamReader sreader = new StreamReader(s))
                        {
                            scriptFile.Text = sreader.ReadToEnd();
                        }
                    }
                    AddExistingScript(scriptFile);
                }

            }
            }
            finally
            {
                package.Close();
            }
        }

        /// <summary>
        /// Path.GetExtension keeps the leading dot, and ToUpper makes the match case-insensitive:
        /// "Main.cs" gives CSharp, "Lib.DLL" gives Reference, and a name with no extension gives an
        /// empty string and Unknown.
        /// </summary>
        private ScriptFileType GetFileTypeForExtension(string extension)
        {
            switch (extension.ToUpper())
            {
                case ".CS":
                    return ScriptFileType.CSharp;
                case ".XAML":
                    return ScriptFileType.XAML;
                case ".DLL":
                    return ScriptFileType.Reference;
                default:
                    return ScriptFileType.Unknown;
            }
        }

        /// <summary>
        /// Only dirty C# and XAML files are written; other types and clean files keep their
        /// existing parts.
        /// </summary>
        public void Save()
        {
            package = Package.Open(Path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            foreach (ScriptFile scriptFile in this.ScriptFiles)
            {
                // Only save C# and XAML files.
                if (scriptFile.FileType == ScriptFileType.CSharp || scriptFile.FileType == ScriptFileType.XAML)
                {
                    if (scriptFile.IsDirty)
                    {
                        // The old part is deleted first because CreatePart throws for an existing
                        // Uri.
                        if (package.PartExists(scriptFile.Uri))
                        {
                            package.DeletePart(scriptFile.Uri);
                        }
                        PackagePart packagePart = package.CreatePart(scriptFile.Uri, "text/script", CompressionOption.Normal);
                        WriteScriptToPackagePart(scriptFile, packagePart);
                    }
                }
            }
            package.Flush();
            package.Close();
        }

        /// <summary>
        /// Text from an attached editor document wins and is copied back into Text, so the
        /// in-memory copy matches what was written. Disposing the writer closes the part stream.
        /// </summary>
        private void WriteScriptToPackagePart(ScriptFile scriptFile,PackagePart packagePart)
        {
            using (StreamWriter sw = new StreamWriter(packagePart.GetStream()))
            {
                if (scriptFile.EditorDocument != null)
                {
                    scriptFile.Text = scriptFile.EditorDocument.CurrentSnapshot.Text;
                }
                sw.Write(scriptFile.Text);
            }
        }

        /// <summary>
        /// Returns at once when no operation has opened a package. An ObjectDisposedException from
        /// Flush is ignored, since the last operation has normally closed the package already.
        /// </summary>
        public void Close()
        {
            if (package == null)
            {
                return;
            }
            try
            {
                package.Flush();
            }
            catch (ObjectDisposedException)
            {
            }
            package.Close();
        }
    }
  


        
}
