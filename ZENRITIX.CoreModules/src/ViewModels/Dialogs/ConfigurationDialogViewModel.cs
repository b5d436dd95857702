/*
 * Lets the active user view and edit configuration parameters, arranged into named groups. Loading
 * reads every parameter from a ConfigurationController, groups them by group name, and builds a
 * ConfigurationParameter from the user's stored value or the default. Each parameter object goes
 * both into its group and into a flat list, so edits made through the selected group are seen by
 * the save step. Saving writes only parameters flagged dirty, flushes the configuration cache and
 * closes the dialog. A template selector picks an editor template by each parameter's data type.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.Core.Utility;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class ConfigurationDialogViewModel : DialogViewModel
    {
        #region Properties
        /// <summary>
        /// Groups appear in the order their first parameter is listed by the controller.
        /// </summary>
        public ObservableCollection<ConfigurationGroup> ConfigurationGroups { get; private set; }
        public ObservableCollection<ConfigurationParameter> selectedConfigurationParameters;
        public ObservableCollection<ConfigurationParameter> SelectedConfigurationParameters
        {
            get
            {
                return selectedConfigurationParameters;
            }
            set
            {
                Set(() => SelectedConfigurationParameters, ref selectedConfigurationParameters, value);
            }
        }

        private ConfigurationGroup selectedConfigurationGroup;
        public ConfigurationGroup SelectedConfigurationGroup
        {
            get
            {
                return selectedConfigurationGroup;
            }
            set
            {
                // The parameter list is swapped only when Set returns true. It is the group's own
                // collection instance, so edits go straight to the shared parameter objects.
                if (Set(() => SelectedConfigurationGroup, ref selectedConfigurationGroup, value))
                {
                    SelectedConfigurationParameters = selectedConfigurationGroup.Parameters;
                }
            }
        }

        /// <summary>
        /// Flat list of every loaded parameter across all groups, used by the save step to find
        /// dirty values without walking the groups.
        /// </summary>
        List<ConfigurationParameter> configurationParameters = new List<ConfigurationParameter>();
        #endregion

        #region Commands
        public ICommand SaveDialogCommand { get; private set; }
        /// <summary>
        /// Each dirty parameter is written for UserContext.ActiveUser inside one controller scope;
        /// clean ones are skipped even if they were edited back to their original value.
        /// </summary>
        public void DoSaveDialog(object parameter)
        {
            using (ConfigurationController controller = new ConfigurationController())
            {
                foreach(ConfigurationParameter param in configurationParameters)
                {
                    if(param.IsDirty)
                    {
                        controller.SetParameterValue(UserContext.ActiveUser, param.Name, param.Value);
                    }
                }
            }

            ServiceManager.GetService<IWindowManagerService>().ShowInfo("Configuration parameters saved");
            // The cache is flushed after the writes so later reads pick up the new values instead
            // of cached ones.
            ServiceManager.GetService<IConfigurationCache>().Flush();
            DialogResult = true;
            CloseDialog();
        }
        #endregion

        public ConfigurationDialogViewModel()
        {
            LoadConfigurationGroups();
        }

        /// <summary>
        /// Runs from the constructor, so the controller and cache lookups happen as soon as the
        /// dialog view model is created.
        /// </summary>
        private void LoadConfigurationGroups()
        {
            ConfigurationGroups = new ObservableCollection<ConfigurationGroup>();
            Dictionary<string, ConfigurationGroup> groups = new Dictionary<string, ConfigurationGroup>();
            using (ConfigurationController configController = new ConfigurationController())
            {
                IConfigurationCache configCache = ServiceManager.GetService<IConfigurationCache>();
                foreach (Parameter parameter in configController.ListParameters())
                {
                    ConfigurationGroup group = null;
                    // The dictionary gives a quick lookup by group name, while ConfigurationGroups
                    // keeps first-seen order for display; a new name creates the group and adds it
                    // to both.
                    if (groups.ContainsKey(parameter.GroupName))
                    {
                        group = groups[parameter.GroupName];
                    }
                    else
                    {
                        group = new ConfigurationGroup(parameter.GroupName);
                        groups.Add(group.Name, group);
                        ConfigurationGroups.Add(group);
                    }

                    //Get the value of the parameter for the current user.
                    ParameterData parameterData = configController.GetParameterData(UserContext.ActiveUser, parameter);

                    String translation = TranslationManager.Instance.Translate(parameter.Name);
                    // A stored per-user value wins over the parameter's default; when
                    // GetParameterData returns null, DefaultValue is used. The display name is the
                    // translation of the parameter name.
                    ConfigurationParameter param = new ConfigurationParameter(parameter.Name, translation, parameter.ParameterType, parameterData != null ? parameterData.ParameterValue : parameter.DefaultValue);
                    group.Parameters.Add(param);
                    configurationParameters.Add(param);
                }

                // Selecting the first group fills SelectedConfigurationParameters; with no
                // parameters, nothing is selected and the parameter list stays null.
                if ( ConfigurationGroups.Count > 0 )
                {
                    SelectedConfigurationGroup = ConfigurationGroups[0];
                }
            }
        }

    }

    /// <summary>
    /// A named bucket of parameters; its Parameters collection is created once and only filled,
    /// never replaced.
    /// </summary>
    public class ConfigurationGroup
    {       
        public string Name { get; set; }
        public ObservableCollection<ConfigurationParameter> Parameters { get; private set; }

        public ConfigurationGroup(string name)
        {
            Name = name;
            Parameters = new ObservableCollection<ConfigurationParameter>();
        }
    }

    public class ConfigurationItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Returns the template keyed by the parameter's DataType. FindResource searches up from
        /// the container and throws if the key is missing.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            ConfigurationParameter configParameter = item as ConfigurationParameter;

            if (element != null && configParameter != null)
            {
                if (configParameter.DataType == typeof(Boolean))
                {
                    return element.FindResource("BooleanConfigurationParameterTemplate") as DataTemplate;
                }

                if (configParameter.DataType == typeof(String))
                {
                    return element.FindResource("StringConfigurationParameterTemplate") as DataTemplate;
                }

                if (configParameter.DataType == typeof(int))
                {
                    return element.FindResource("IntegerConfigurationParameterTemplate") as DataTemplate;
                }

                if (configParameter.DataType == typeof(double))
                {
                    return element.FindResource("DoubleConfigurationParameterTemplate") as DataTemplate;
                }


            }
            // Null is returned when the container is not a FrameworkElement, the item is not a
            // ConfigurationParameter, or the type is not one of the four handled.
            return null;
        }
    }

    /// <summary>
    /// An editable parameter value that tracks whether it changed since construction, so the save
    /// step can skip untouched entries.
    /// </summary>
    public class ConfigurationParameter : ViewModelBase
    {
        public string DisplayName { get; private set; }
        public string Name { get; private set; }
        public Type DataType { get; private set; }

        private bool isDirty = false;
        public bool IsDirty
        {
            get { return isDirty; }
            set { Set(() => IsDirty, ref isDirty, value); }
        }

        private object value;
        public object Value
        {
            get { return this.value; }
            set
            {
                // Only a real change, where Set returns true, marks the parameter dirty; assigning
                // the same value leaves IsDirty alone.
                if (Set(() => Value, ref this.value, value))
                {
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The type string is mapped to a Type, and the value string is converted to it. For
        /// example "integer" with "12" gives DataType int and Value 12.
        /// </summary>
        public ConfigurationParameter(string name, string displayName, string dataTypeString, string valueString)
        {
            this.Name = name;
            this.DisplayName = displayName;
            DataType = this.GetType(dataTypeString);
            // The backing field is set directly, bypassing the Value setter, so construction does
            // not mark the parameter dirty. Convert.ChangeType uses the current culture, so a text
            // such as "1.5" parses according to that culture.
            this.value = Convert.ChangeType(valueString, this.DataType);
            isDirty = false;
        }

        /// <summary>
        /// This overload takes an already typed value and does not convert it to dataType.
        /// </summary>
        public ConfigurationParameter(string name, string displayName, Type dataType, object value)
        {
            this.Name = name;
            this.DisplayName = displayName;
            this.DataType = dataType;
            this.Value = value;
            // The Value setter above marks the object dirty, so the flag is reset here to leave a
            // freshly built parameter clean.
            IsDirty = false;
        }

        /// <summary>
        /// Only the four lowercase names are recognised. "Boolean" with a capital letter or any
        /// other string throws, so a bad type in the data stops loading.
        /// </summary>
        private Type GetType(string dataTypeString)
        {
            switch (dataTypeString)
            {
                case "boolean":
                    return typeof(Boolean);
                case "string":
                    return typeof(String);
                case "integer":
                    return typeof(int);
                case "double":
                    return typeof(double);
            }
            throw new Exception("Invalid Type");
        }
    }
}
