/*
 * Wraps a ManagedDocument for WPF binding: Name and FileExtension are read from the wrapped
 * document, and Notes writes straight through to it.
 */
using System.IO;

namespace ZENRITIX.CoreModules.ViewModels
{
    using System.Linq.Expressions;

    using ZENRITIX.Data.EF;

    using Milabex.WPF.Core;

    public class AttachmentViewModel : ViewModelBase
    {
        private ManagedDocument managedDocument;

        public AttachmentViewModel(ManagedDocument managedDocument)
        {
            this.managedDocument = managedDocument;
        }

        public ManagedDocument ManagedDocument
        {
            get { return this.managedDocument; }
        }

        public string Name
        {
            get
            {
                return this.managedDocument.Name;
            }
        }

        public string Notes
        {
            get
            {
                return this.managedDocument.Notes;

            }
            set
            {
                // Comparing first means assigning the same text again neither touches the document
                // nor calls NotifyPropertyChanged.
                if (this.managedDocument.Notes != value)
                {
                    this.managedDocument.Notes = value;
                    this.NotifyPropertyChanged(() => Notes);
                }
            }
        }

        public string FileExtension {
            get {
                // A Name of "report.pdf" gives ".PDF", with the dot included; a name with no
                // extension gives an empty string.
                return Path.GetExtension(managedDocument.Name).ToUpper();
            }
        }
    }
}
