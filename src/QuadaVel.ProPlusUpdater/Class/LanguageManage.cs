/*
 * Loads the JSON text table named by the user's language setting from the resources Language
 * folder once, then returns entries by key.
 */
using System.IO;
using Newtonsoft.Json.Linq;

namespace QuadaVel.ProPlusUpdater.Class
{
    public class LanguageManage
    {
        // 当前语言的文本定义 (Resources/Language/<语言>.json)
        JObject _defines;

        static LanguageManage _instance = null;
        static object _object = new object();
        public static LanguageManage Instance
        {
            get
            {
                // The lock ensures only one instance is ever built; a read or parse exception
                // leaves _instance null, so the next access retries.
                lock (_object)
                {
                    if (null == _instance)
                    {
                        _instance = new LanguageManage();
                    }
                    return _instance;
                }
            }
        }

        private LanguageManage()
        {
            string file = Path.Combine(DeviceManage.ResourcesPath, "Language", UserDefaults.Instance.Language + ".json");
            _defines = JObject.Parse(File.ReadAllText(file));
        }

        public string GetDefines(string key)
        {
            // A missing key returns null.
            return _defines[key]?.ToString();
        }
    }
}
