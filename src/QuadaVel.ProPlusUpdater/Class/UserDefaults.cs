/*
 * Keeps the app's persisted settings: the default device address, the UI language and the
 * auto-start flag. The single instance loads them from the standard NSUserDefaults on first access
 * through Instance and fills blank values with fallbacks. Each Set method updates the property and
 * writes the value back at once.
 */
using System;
using Foundation;

namespace QuadaVel.ProPlusUpdater.Class
{
    public class UserDefaults
    {
        NSUserDefaults _defaults = NSUserDefaults.StandardUserDefaults;

        public string DefaultIpAddr
        {
            get;
            private set;
        }

        public string Language
        {
            get;
            private set;
        }

        /// <summary>
        /// 应用启动时语言值
        /// </summary>
        public string LanguageStarted
        {
            get;
            private set;
        }

        public bool AutoStartService
        {
            get;
            private set;
        }

        static UserDefaults _instance = null;
        static object _object = new object();
        public static UserDefaults Instance
        {
            get
            {
                // Lock so concurrent first reads construct one instance and load the settings
                // once.
                lock (_object)
                {
                    if (null == _instance)
                    {
                        _instance = new UserDefaults();
                    }
                    return _instance;
                }
            }
        }
        


        private UserDefaults()
        {
            DefaultIpAddr = _defaults.StringForKey("QuadaVel_RemoteUSBService_DefaultIpAddr");
            // A missing or whitespace-only value falls back to the built-in device address.
            if (DefaultIpAddr == null || DefaultIpAddr.Trim().Length == 0)
            {
                DefaultIpAddr = "192.168.9.67";
            }
            Language = _defaults.StringForKey("QuadaVel_RemoteUSBService_Language");
            if (Language == null || Language.Trim().Length == 0)
            {
                // With no saved language, the first system preferred language, lower-cased, picks
                // the UI language: e.g. zh-Hans-CN gives zh-cn, de-AT gives de, fr-CA gives fr,
                // and de-BE or anything else gives en-us.
                if (NSLocale.PreferredLanguages[0].ToLower() == "zh-hans"
                    || NSLocale.PreferredLanguages[0].ToLower() == "zh-cn"
                    || NSLocale.PreferredLanguages[0].ToLower() == "zh-hans-cn")
                {
                    Language = "zh-cn";
                }
                else if (NSLocale.PreferredLanguages[0].ToLower() == "de"
                    || NSLocale.PreferredLanguages[0].ToLower() == "de-de"
                    || NSLocale.PreferredLanguages[0].ToLower() == "de-ch"
                    || NSLocale.PreferredLanguages[0].ToLower() == "de-at"
                    || NSLocale.PreferredLanguages[0].ToLower() == "de-lu"
                    || NSLocale.PreferredLanguages[0].ToLower() == "de-li")
                {
                    Language = "de";
                }
                else if (NSLocale.PreferredLanguages[0].ToLower() == "fr"
                    || NSLocale.PreferredLanguages[0].ToLower().StartsWith("fr-"))
                {
                    Language = "fr";
                }
                else
                {
                    Language = "en-us";
                }
            }
            // Captured once here; SetLanguage changes only Language, so comparing the two shows
            // whether the language changed since launch.
            LanguageStarted = Language;
            // BoolForKey returns false for an absent key, so auto-start stays off until it is set.
            AutoStartService = _defaults.BoolForKey("QuadaVel_RemoteUSBService_AutoStartService");
        }

        

        public void SetDefaultIpAddr(string ip)
        {
            DefaultIpAddr = ip;
            _defaults.SetString(ip, "QuadaVel_RemoteUSBService_DefaultIpAddr");
            // Synchronize after each write persists the value right away.
            _defaults.Synchronize();
        }

        public void SetLanguage(string language)
        {
            Language = language;
            _defaults.SetString(language, "QuadaVel_RemoteUSBService_Language");
            _defaults.Synchronize();
        }

        public void SetAutoStartService(bool isAuto)
        {
            AutoStartService = isAuto;
            _defaults.SetBool(isAuto, "QuadaVel_RemoteUSBService_AutoStartService");
            _defaults.Synchronize();
        }

    }
}
