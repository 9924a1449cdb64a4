/*
 * The shipped translation of the string resources: CultureResources finds it among the main
 * assembly's resource names, and Resources returns its text. Loads no WPF type.
 */
using System.Globalization;
using System.Linq;
using App.Ui;
using BrokenBot.Properties;
using Xunit;

namespace Tests
{
    public sealed class CultureTests
    {
        [Fact]
        public void ShippedTranslationIsFoundAndUsed()
        {
            // The same markers, prefix length and offsets that CultureResources' scan applies.
            string name = typeof(Resources).Assembly.GetManifestResourceNames()
                .Single(n => n.Contains(StringTable2.ReadString(52195)) && n.Contains(StringTable2.ReadString(52216)));
            string shortened = name.Substring(ResourceTable2.ReadInt(27196));
            CultureInfo culture = CultureInfo.GetCultureInfo(
                shortened.Substring(ResourceTable2.ReadInt(27200), shortened.IndexOf(StringTable2.ReadString(52216))));
            Assert.Equal("de", culture.Name);

            CultureInfo before = Resources.Culture;
            try
            {
                Resources.Culture = CultureInfo.InvariantCulture;
                Assert.Equal("General", Resources.Logger_General);
                Resources.Culture = culture;
                Assert.Equal("Allgemein", Resources.Logger_General);
            }
            finally
            {
                Resources.Culture = before;
            }
        }
    }
}
