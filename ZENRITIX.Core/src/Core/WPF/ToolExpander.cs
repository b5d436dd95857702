/*
 * Extends Expander with an Enabled flag that raises PropertyChanged when it changes, so bindings
 * can show or hide tools as the active tool switches; the flag does not affect the expander by
 * itself.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Milabex.WPF.Controls;

namespace ZENRITIX.Core.WPF{
    /// Tools in the docking tool window are expanders
    /// the doco says the expanders have the entire panel width
    /// and the header button is the same height as a tab
    /// but hey! I can't find any doco on how to change these!
    /// Anyway, this class implements:
    /// The Enabled property - I need to be able to disable (enable)
    ///     depending on what I'm doing, switching tools hides the tools not active

    public class ToolExpander:Expander, INotifyPropertyChanged{
        public event PropertyChangedEventHandler PropertyChanged;

        void RaisePropertyChanged(string name){
            if(PropertyChanged!=null)
                PropertyChanged(this,new PropertyChangedEventArgs(name));
        }

        public bool Enabled{
            get{
                return enabled;
            }
            set{
                // Notifies only on a real change, so setting the same value twice raises no event.
                if(value!=enabled){
                    enabled=value;
                    this.RaisePropertyChanged("Enabled");
                }
            }
        }
        /// <summary>
        /// Starts true, so tools count as enabled until told otherwise.
        /// </summary>
        bool enabled=true;
    }
    
}
