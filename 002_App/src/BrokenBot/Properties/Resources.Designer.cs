/*
 * Strongly typed access to the program's string resources (Resources.resx, with a translation
 * beside it for each shipped culture). Culture picks the translation that the properties return;
 * null means the thread's UI culture.
 */
using System.Globalization;
using System.Resources;

namespace BrokenBot.Properties
{
    public class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        /// <summary>
        /// Public so that CultureResources.GetResourceInstance can hand an instance to bindings.
        /// </summary>
        public Resources()
        {
        }

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("BrokenBot.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Logger_General
        {
            get { return ResourceManager.GetString("Logger_General", resourceCulture); }
        }

        public static string Logger_Localization
        {
            get { return ResourceManager.GetString("Logger_Localization", resourceCulture); }
        }

        public static string Logger_Bitmap
        {
            get { return ResourceManager.GetString("Logger_Bitmap", resourceCulture); }
        }

        public static string Logger_Village
        {
            get { return ResourceManager.GetString("Logger_Village", resourceCulture); }
        }

        public static string Logger_Search
        {
            get { return ResourceManager.GetString("Logger_Search", resourceCulture); }
        }

        public static string Logger_Attack
        {
            get { return ResourceManager.GetString("Logger_Attack", resourceCulture); }
        }

        public static string Logger_Resources
        {
            get { return ResourceManager.GetString("Logger_Resources", resourceCulture); }
        }

        public static string Logger_Settings
        {
            get { return ResourceManager.GetString("Logger_Settings", resourceCulture); }
        }

        public static string Logger_Clan
        {
            get { return ResourceManager.GetString("Logger_Clan", resourceCulture); }
        }

        public static string Logger_Chat
        {
            get { return ResourceManager.GetString("Logger_Chat", resourceCulture); }
        }

        public static string Logger_Army
        {
            get { return ResourceManager.GetString("Logger_Army", resourceCulture); }
        }

        public static string Logger_Spells
        {
            get { return ResourceManager.GetString("Logger_Spells", resourceCulture); }
        }

        public static string Logger_Upgrade
        {
            get { return ResourceManager.GetString("Logger_Upgrade", resourceCulture); }
        }

        public static string Logger_ERROR
        {
            get { return ResourceManager.GetString("Logger_ERROR", resourceCulture); }
        }

        public static string Logger_WARNING
        {
            get { return ResourceManager.GetString("Logger_WARNING", resourceCulture); }
        }

        public static string Logger_INFO
        {
            get { return ResourceManager.GetString("Logger_INFO", resourceCulture); }
        }

        public static string Logger_VERBOSE
        {
            get { return ResourceManager.GetString("Logger_VERBOSE", resourceCulture); }
        }

        public static string Logger_DEBUG
        {
            get { return ResourceManager.GetString("Logger_DEBUG", resourceCulture); }
        }

        public static string CultureResources_Culture___0___not_available
        {
            get { return ResourceManager.GetString("CultureResources_Culture___0___not_available", resourceCulture); }
        }
    }
}
