/*
 * Reads one named value from an XML file embedded in the assembly. Each call chooses the sensitive
 * or the ordinary file and parses the whole file again.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace SellaLor
{
    public class ConfigFetcher : IConfigFetcher
    {
        public async Task<string> GetAsync(string configElementName, bool readFromSensitiveConfig = false)
        {
            var filename = readFromSensitiveConfig ? "config-sensitive.xml" : "config.xml";
            var assembly = this.GetType();
            // The resource name follows the runtime type's namespace, e.g.
            // SellaLor.Config.config.xml, so the file must be embedded under that path.
            string resourceID = assembly.Namespace + ".Config." + filename;

            using (Stream stream = assembly.Assembly.GetManifestResourceStream(resourceID))
            using (StreamReader reader = new StreamReader(stream))
            {
                var contents = await reader.ReadToEndAsync();
                var doc = XDocument.Parse(contents);
                return doc.Element("config").Element(configElementName)?.Value;
            }
        }
    }
}
