using UnityEngine;
using System;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Wrapper base class for configuration settings.
    /// Use in combination with the ServerConfigurationManager and serialize configuration to string format.
    /// Use PlayerPrefs to persist this data in local prefs.
    /// OnServerConfigrationsLoaded is called when new configuration data is loaded from the server.
    /// </summary>
    public abstract class BaseConfiguration<ConfigurationWrapperType> where ConfigurationWrapperType : class
    {
        /// <summary>
        /// Serializable type containing configuration parameters.
        /// </summary>
        protected ConfigurationWrapperType configuration;

        /// <summary>
        /// Event to be fired when the configuration object is updated (either locally from prefs or from the server).
        /// </summary>
        public event EventHandler ConfigurationChanged;

        /// <summary>
        /// Naming convention to define the playerpref key for this configuration.
        /// </summary>
        protected string ConfigurationPrefsKey
        {
            // The prefs key is the runtime type name, so two subclasses with the same name share
            // one key, and renaming a subclass orphans its saved data.
            get { return GetType().Name; }
        }

        /// <summary>
        /// Bool to check whether this configuration can be loaded from prefs.
        /// </summary>
        public bool CanLoadFromPrefs
        {
            get { return PlayerPrefs.HasKey(ConfigurationPrefsKey); }
        }

        /// <summary>
        /// Called to save the json data into prefs.
        /// </summary>
        public virtual void SaveToPrefs()
        {
            if (configuration != null)
            {
                // A null configuration is never written; the key is deleted instead, so
                // CanLoadFromPrefs turns false after a reset.
                PlayerPrefs.SetString(ConfigurationPrefsKey, LitJson.JsonMapper.ToJson(configuration));
            }
            else
            {
                PlayerPrefs.DeleteKey(ConfigurationPrefsKey);
            }
        }

        /// <summary>
        /// Is fired when the configuration object is changed. This is either after init or after server sync.
        /// You can subscribe AnyFunction of type OnServerConfigrationsLoaded to this.ConfigurationChanged += AnyFunction;
        /// </summary>
        protected void FireConfigurationChanged()
        {
            if (ConfigurationChanged != null)
            {
                ConfigurationChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Loads accepted configuration settings from the prefs.
        /// </summary>
        public virtual void LoadFromPrefs()
        {
            if (CanLoadFromPrefs)
            {
                LoadFromJson(PlayerPrefs.GetString(ConfigurationPrefsKey));
            }
        }

        /// <summary>
        /// Null or empty JSON resets the configuration and then deletes its prefs key; any other
        /// JSON is parsed and the result is saved back to prefs.
        /// </summary>
        public void UpdateContent(string rawJson)
        {
            if (string.IsNullOrEmpty(rawJson))
            {
                // default of a class type is null, so this clears the configuration rather than
                // building a default instance.
                configuration = default(ConfigurationWrapperType); //For usefulness-sake; this resets the config back to defaults.
            }
            else
            {
                LoadFromJson(rawJson);
            }
            // This also runs after a failed parse, so it re-saves whatever configuration was held
            // before.
            SaveToPrefs();
        }

        /// <summary>
        /// Runs only after a successful parse, before the configuration is saved.
        /// </summary>
        protected virtual void OnLoaded()
        {
        }

        public virtual void OnServerConfigrationsLoaded(object sender, EventArgs e)
        {
        }

        private void LoadFromJson(string rawJson)
        {
            try
            {
                // On a parse failure the earlier configuration is kept and only the error is
                // logged.
                configuration = LitJson.JsonMapper.ToObject<ConfigurationWrapperType>(rawJson);
                OnLoaded();
            }
            catch (Exception e)
            {
                Logger.Log(
                    Logger.LogCode.ConfigurationLoadError,
                    GetType().Name + "::Load() failed to load json",
                    "json '" + rawJson + "' with reason " + e);
            }
        }
    }
}
