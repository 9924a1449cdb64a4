/*
 * Finds which interface cultures the program ships by scanning the assembly's embedded resource
 * names, keeps them in a static list, and switches the active resource culture on request. The
 * first instance constructor runs the scan and sets the static flag, so later instances skip it.
 * SupportedCultures returns the same list object, so callers see entries added later.
 * ChangeCulture accepts only a culture already in that list; it then sets Resources.Culture and
 * refreshes the ObjectDataProvider from the application resources so bound text reloads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using App.Ui;
using BrokenBot.Properties;

namespace BrokenBot.Cultures
{
    public class CultureResources
    {
        private static bool bFoundInstalledCultures;
        private static List<CultureInfo> pSupportedCultures;

        static CultureResources()
        {
            bFoundInstalledCultures = ResourceTable2.ReadInt(27228) != 0;
            pSupportedCultures = new List<CultureInfo>();
        }

        public CultureResources()
        {
            if (!bFoundInstalledCultures)
            {
                Logger.GetInstance().LogVerbose(StringTable2.ReadString(52136), (Logger.LogLevel) ResourceTable2.ReadInt(27176), (Logger.Logtags) ResourceTable2.ReadInt(27180),
                    (ResourceTable2.ReadInt(27184) != 0), ResourceTable2.ReadInt(27188) != 0);
                // The resource names are read from the assembly that declares the runtime type of
                // this object.
                string[] manifestResourceNames = GetType().Assembly.GetManifestResourceNames();
                // The start index and the step come from the resource table.
                int index = ResourceTable2.ReadInt(27192);
                while (index < manifestResourceNames.Length)
                {
                    string resourceName = manifestResourceNames[index];
                    try
                    {
                        // A name must contain both marker strings to count as a culture resource;
                        // all others are skipped.
                        if (resourceName.Contains(StringTable2.ReadString(52195)))
                        {
                            if (resourceName.Contains(StringTable2.ReadString(52216)))
                            {
                                // Drops a fixed-length prefix, then takes a substring from a
                                // resource-table start whose length is the marker's position in
                                // the shortened name; that text is the culture name.
                                string shortenedName = resourceName.Substring(ResourceTable2.ReadInt(27196));
                                string cultureName = shortenedName.Substring(ResourceTable2.ReadInt(27200), shortenedName.IndexOf(StringTable2.ReadString(52216)));
                                // Unknown culture names throw CultureNotFoundException, and bad
                                // substring bounds throw ArgumentOutOfRangeException; both derive
                                // from ArgumentException, so that resource is skipped and the scan
                                // goes on. List.Add does not check for duplicates, so two
                                // resources naming the same culture add it twice.
                                CultureInfo culture = CultureInfo.GetCultureInfo(cultureName);
                                pSupportedCultures.Add(culture);
                                Logger.GetInstance()
                                    .LogVerbose(string.Format(StringTable2.ReadString(52239), culture.DisplayName, culture.Name),
                                        (Logger.LogLevel) ResourceTable2.ReadInt(27204), (Logger.Logtags) ResourceTable2.ReadInt(27208),
                                        (ResourceTable2.ReadInt(27212) != 0),
                                        (ResourceTable2.ReadInt(27216) != 0));
                            }
                        }
                    }
                    catch (ArgumentException)
                    {
                    }

                    index += ResourceTable2.ReadInt(27220);
                }

                // Set only after the whole loop, so an instance built while a scan is still
                // running would scan again.
                bFoundInstalledCultures = ResourceTable2.ReadInt(27224) != 0;
            }
        }

        public static List<CultureInfo> SupportedCultures
        {
            get { return pSupportedCultures; }
        }

        public Resources GetResourceInstance()
        {
            return new Resources();
        }

        private static ObjectDataProvider m_provider;

        /// <summary>
        /// Looked up by key in the application resources on first use and cached after that; this
        /// needs Application.Current to be non-null, and FindResource throws if the key is missing.
        /// </summary>
        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                if (m_provider == null)
                    m_provider = (ObjectDataProvider) Application.Current.FindResource(StringTable2.ReadString(52072));
                return m_provider;
            }
        }

        public static bool ChangeCulture(CultureInfo culture)
        {
            try
            {
                // Membership uses CultureInfo equality, so a separate instance with the same
                // culture name is accepted.
                if (pSupportedCultures.Contains(culture))
                {
                    // Setting Resources.Culture alone leaves text that is already bound unchanged;
                    // the provider refresh makes bindings read the strings again in the new
                    // culture.
                    Resources.Culture = culture;
                    ResourceProvider.Refresh();
                    Logger.GetInstance().Log(string.Format(StringTable2.ReadString(52091), culture),
                        (Logger.LogLevel) ResourceTable2.ReadInt(27132), (Logger.Logtags) ResourceTable2.ReadInt(27136), (ResourceTable2.ReadInt(27140) != 0),
                        ResourceTable2.ReadInt(27144) != 0);
                    return ResourceTable2.ReadInt(27148) != 0;
                }

                // The rejection message is read from Resources while the old culture is still
                // active, so it appears in the current language.
                Logger.GetInstance().Log(
                    string.Format(Resources.CultureResources_Culture___0___not_available, culture),
                    (Logger.LogLevel) ResourceTable2.ReadInt(27152), (Logger.Logtags) ResourceTable2.ReadInt(27156), (ResourceTable2.ReadInt(27160) != 0),
                    ResourceTable2.ReadInt(27164) != 0);
                return ResourceTable2.ReadInt(27168) != 0;
            }
            catch (Exception)
            {
                // Any exception, including a failed provider lookup, is turned into the
                // resource-table result here, so callers get a bool rather than an error.
                return ResourceTable2.ReadInt(27172) != 0;
            }
        }
    }
}
