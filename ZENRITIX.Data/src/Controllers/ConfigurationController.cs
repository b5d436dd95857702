/*
 * Stores and reads per-user parameters, owner-scoped settings and gradient rows through the
 * inherited data context. A parameter has a DefaultValue that is used when the user has no
 * ParameterData row. A setting belongs to an owner id and owner type, and rows with UserId 0 act
 * as global values. Values are stored as strings and converted with Convert.ChangeType when read.
 * Some writes save at once, while new ParameterData and UserSetting rows, gradient updates and
 * removals, and setting removals are only staged until SaveChanges or Dispose.
 */
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using System.Collections.Generic;
using System.Linq;

namespace ZENRITIX.Data.Controllers
{
    
    public class ConfigurationController : DataController
    {
        public ConfigurationController()
        {
        }

        public void AddUserSetting(UserSetting userSetting)
        {
            Entities.UserSettings.Add(userSetting);
            Entities.SaveChanges();
        }

        /// <summary>
        /// A null user is read as user id 0. Single throws unless exactly one parameter has the
        /// name. The user's stored string takes precedence over the parameter default, and the
        /// chosen string is converted to T; for example, a stored "5" with T as int returns 5.
        /// </summary>
        public T GetParameterValue<T>(User user, string name)
        {
            if (user == null)
            {
                user = new User { Id = 0 };
            }

            var parameter = Entities.Parameters.Single(p => p.Name == name);
            // SingleOrDefault throws if the user has two rows for the same parameter.
            var data = Entities.ParameterDatas.SingleOrDefault(pd => pd.ParameterId == parameter.Id && pd.UserId == user.Id);
            if (data != null)
            {
                return (T)System.Convert.ChangeType(data.ParameterValue, typeof(T));
            }
            else
            {
                return (T)System.Convert.ChangeType(parameter.DefaultValue, typeof(T));
            }
        }

        /// <summary>
        /// Unlike GetParameterValue, a null user is not replaced by id 0 here. Returns null when
        /// the user has no stored value.
        /// </summary>
        public ParameterData GetParameterData(User user, Parameter parameter)
        {
            return Entities.ParameterDatas.SingleOrDefault(pd => pd.ParameterId == parameter.Id && pd.UserId == user.Id);
        }


        public List<Gradient> ListGradients()
        {
            return Entities.Gradients.ToList();
        }

        public void AddGradient(Gradient gradient)
        {
            Entities.Gradients.Add(gradient);
            Entities.SaveChanges();
        }

        public void UpdateGradient(Gradient gradient)
        {
            Entities.Gradients.Attach(gradient);
            Entities.Entry(gradient).State = System.Data.Entity.EntityState.Modified;
        }

        /// <summary>
        /// Remove is called without attaching first, so the gradient must already be tracked by
        /// this context.
        /// </summary>
        public void RemoveGradient(Gradient gradient)
        {
            Entities.Gradients.Remove(gradient);
        }

        /// <summary>
        /// Copies this user's settings and the global ones (UserId 0) from one owner to another.
        /// Each clone gets only the new OwnerId, and all clones are saved in a single SaveChanges.
        /// </summary>
        public void DuplicateUserSettings(User user, int ownerId, int ownerType, int newOwnerId)
        {
            foreach (var setting in Entities.UserSettings.Where(us => (us.UserId == user.Id || us.UserId == 0) && us.OwnerId == ownerId && us.OwnerType == ownerType))
            {
                var newSetting = setting.Clone();
                newSetting.OwnerId = newOwnerId;
                Entities.UserSettings.Add(newSetting);
            }

            Entities.SaveChanges();
        }

        /// <summary>
        /// Matches name, user, owner id and owner type exactly and does not fall back to the global
        /// row. Returns defaultValue unconverted when no row exists, and throws when more than one
        /// row matches.
        /// </summary>
        public object GetUserSettingValueOrDefault(User user, string name, int ownerId, int ownerType, System.Type type, object defaultValue)
        {
            var setting = Entities.UserSettings.SingleOrDefault(us => us.Name == name && us.UserId == user.Id && us.OwnerId == ownerId && us.OwnerType == ownerType);
            if (setting != null)
            {
                return System.Convert.ChangeType(setting.Value, type);
            }
            else
            {
                return defaultValue;
            }
        }

        public T GetUserSettingValueOrDefault<T>(User user, string name, int ownerId, int ownerType, T defaultValue)
        {
            var setting = Entities.UserSettings.SingleOrDefault(us => us.Name == name && us.UserId == user.Id && us.OwnerId == ownerId && us.OwnerType == ownerType);
            if (setting != null)
            {
                return (T)System.Convert.ChangeType(setting.Value, typeof(T));
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Same lookup as the user overloads, but only against the global row with UserId 0.
        /// </summary>
        public object GetGlobalSettingValueOrDefault(string name, int ownerId, int ownerType, System.Type type, object defaultValue)
        {
            var setting = Entities.UserSettings.SingleOrDefault(us => us.Name == name && us.UserId == 0 && us.OwnerId == ownerId && us.OwnerType == ownerType);
            if (setting != null)
            {
                return System.Convert.ChangeType(setting.Value, type);
            }
            else
            {
                return defaultValue;
            }
        }

        public T GetGlobalSettingValueOrDefault<T>(string name, int ownerId, int ownerType, T defaultValue)
        {
            // Uses FirstOrDefault, so duplicate global rows do not throw; the first row returned
            // wins.
            var setting = Entities.UserSettings.FirstOrDefault(us => us.Name == name && us.UserId == 0 && us.OwnerId == ownerId && us.OwnerType == ownerType);
            if (setting != null)
            {
                return (T)System.Convert.ChangeType(setting.Value, typeof(T));
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Removes the owner's rows for every user, global rows included; the deletions are only
        /// staged until SaveChanges.
        /// </summary>
        public void RemoveUserSettings(int ownerId, int ownerType)
        {
            var settings = Entities.UserSettings.Where(us => us.OwnerId == ownerId && us.OwnerType == ownerType).ToList();
            foreach (var userSetting in settings)
            {
                Entities.UserSettings.Remove(userSetting);
            }
        }

        public List<UserSetting> ListUserSettings(int ownerId, ObjectType ownerType)
        {
            return Entities.UserSettings.Where(us => us.OwnerId == ownerId && us.OwnerType == (int)ownerType ).ToList();
        }

        public List<Parameter> ListParameters()
        {
            // Sorted by GroupName so parameters of the same group come out together.
            return Entities.Parameters.OrderBy(x => x.GroupName).ToList();
        }

        /// <summary>
        /// Stores value.ToString(). An existing row is updated and saved at once, but a new row is
        /// only added to the context and is written on a later SaveChanges or Dispose. A null user
        /// is not replaced by id 0 here.
        /// </summary>
        public void SetParameterValue(User user, string name, object value)
        {
            var parameter = Entities.Parameters.Single(p => p.Name == name);
            var data = Entities.ParameterDatas.SingleOrDefault(pd => pd.ParameterId == parameter.Id && pd.UserId == user.Id);
            if (data == null)
            {
                data = new ParameterData {
                    ParameterId = parameter.Id,
                    UserId = user.Id,
                    ParameterValue = value.ToString()
                };
                Entities.ParameterDatas.Add(data);
            }
            else
            {
                data.ParameterValue = value.ToString();
                // When the context comes from the default constructor, automatic change detection
                // is off, so the state is set explicitly for the new value to be saved.
                Entities.Entry(data).State = System.Data.Entity.EntityState.Modified;
                Entities.SaveChanges();
            }
        }

        /// <summary>
        /// Follows the same upsert pattern as SetParameterValue, keyed by name, user, owner id and
        /// owner type; SingleOrDefault throws if duplicates exist.
        /// </summary>
        public void SetUserSettingValue(User user, string name, int ownerId, int ownerType, object value)
        {
            var userSetting = Entities.UserSettings.SingleOrDefault(us => us.Name == name && us.UserId == user.Id && us.OwnerId == ownerId && us.OwnerType == ownerType);
            if (userSetting == null)
            {
                userSetting = new UserSetting {
                    Name = name,
                    UserId = user.Id,
                    OwnerId = ownerId,
                    OwnerType = ownerType,
					Value = value.ToString()
                };
                Entities.UserSettings.Add(userSetting);
            }
            else
            {
                userSetting.Value = value.ToString();
                Entities.Entry(userSetting).State = System.Data.Entity.EntityState.Modified;
                Entities.SaveChanges();
            }
        }

        /// <summary>
        /// Writes the global row (UserId 0). FirstOrDefault updates the first of any duplicates.
        /// </summary>
        public void SetGlobalSettingValue(string name, int ownerId, int ownerType, object value)
        {
            var userSetting = Entities.UserSettings.FirstOrDefault(us => us.Name == name && us.UserId == 0 && us.OwnerId == ownerId && us.OwnerType == ownerType);
            if (userSetting == null)
            {
                userSetting = new UserSetting
                {
                    Name = name,
                    UserId = 0,
                    OwnerId = ownerId,
                    OwnerType = ownerType,
                    Value = value.ToString()
                };
                Entities.UserSettings.Add(userSetting);
            }
            else
            {
                userSetting.Value = value.ToString();
                Entities.Entry(userSetting).State = System.Data.Entity.EntityState.Modified;
                Entities.SaveChanges();
            }
        }
    }
}
