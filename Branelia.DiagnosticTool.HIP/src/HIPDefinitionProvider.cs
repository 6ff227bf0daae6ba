/*
 * Reads every manifest resource of the executing assembly whose name has a given prefix and
 * suffix, and deserializes each text as XML into a ConfigurationModel. GetLocalHIPDefinitions
 * starts all reads at once and awaits them together. GetAllHIPDefinitions then parses the strings
 * with one shared serializer and returns the models sorted by Model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System.Threading.Tasks;
using Branelia.DiagnosticTool.HIP.HIPModels;
using System.IO;

namespace Branelia.DiagnosticTool.HIP
{
    public class HIPDefinitionProvider
    {
        public async Task<IList<ConfigurationModel>> GetAllHIPDefinitions()
        {
            var definitions = await GetLocalHIPDefinitions();
            var xmlSerializer = new XmlSerializer(typeof(ConfigurationModel));

            return definitions
                .Select(definition =>
                {
                    using (var reader = new StringReader(definition))
                    {
                        // A resource whose XML doesn't match ConfigurationModel makes Deserialize
                        // throw, which fails the whole call rather than skipping that definition.
                        return (ConfigurationModel)xmlSerializer.Deserialize(reader);
                    }
                })
                .OrderBy(config => config.Model)
                .ToList();
        }

        private async Task<IList<string>> GetLocalHIPDefinitions()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var locationName = A.StringDecryptor.Decrypt(419);
            var extension = A.StringDecryptor.Decrypt(504);

            var readings = assembly
                .GetManifestResourceNames()
                .Where(resourceName =>
                {
                    return resourceName.StartsWith(locationName) &&
                        resourceName.EndsWith(extension);
                })
                .Select(resource =>
                {
                    using (var stream = assembly.GetManifestResourceStream(resource))
                    using (var reader = new StreamReader(stream))
                    {
                        return reader.ReadToEndAsync();
                    }
                });

            // WhenAll keeps the order of the matching resource names; with no match it yields an
            // empty array, so the caller returns an empty list.
            return await Task.WhenAll(readings);
        }
    }
}
