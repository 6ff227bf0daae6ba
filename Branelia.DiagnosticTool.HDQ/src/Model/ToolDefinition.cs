/*
 * JSON-bound description of tools: each ToolDefinition has a name and an array of request
 * descriptors giving request code, response size, factor, unit, read and write delays and flags.
 * The JsonPropertyName values are the keys read from JSON; ToolModelInfo later matches descriptor
 * names to model properties ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Branelia.DiagnosticTool.HDQ.Model
{
    [Obsolete]
    public class ToolRequestSet
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("requests")]
        public string[] Requests { get; set; }
    }

    public class ToolDefinition   
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("knownrequests")]
        public ToolRequestDescriptor[] RequestDescriptors { get; set; }
    }

    /// <summary>
    /// Tools has no JsonPropertyName, so its JSON key follows the property name under the
    /// serializer's naming settings.
    /// </summary>
    public class ToolDefinitionCollection
    {
        public List<ToolDefinition> Tools { get; set; }
    }

    public class ToolRequestDescriptor
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        /// <summary>
        /// Code and size are nullable so a descriptor may omit them; Dummy sets both.
        /// </summary>
        [JsonPropertyName("request")]
        public int? RequestCode { get; set; }

        [JsonPropertyName("responsesize")]
        public int? ResponseSize { get; set; }

        [JsonPropertyName("factor")]
        public double? Factor { get; set; }

        [JsonPropertyName("unit")]
        public string Unit { get; set; }

        /// <summary>
        /// Both delays default to 14 whenever the JSON omits the key.
        /// </summary>
        [JsonPropertyName("readdelay")]
        public int ReadDelay { get; set; } = 14;

        [JsonPropertyName("writedelay")]
        public int WriteDelay { get; set; } = 14;

        [JsonPropertyName("writable")]
        public bool Writable { get; set; }

        [JsonPropertyName("extended")]
        public bool Extended { get; set; }

        /// <summary>
        /// One shared static instance with code 0 and size 2; unset members keep their defaults, so
        /// its delays are 14 and both flags false.
        /// </summary>
        public static readonly ToolRequestDescriptor Dummy = new ToolRequestDescriptor()
        {
            Name = "Dummy",
            RequestCode = 0x00,
            ResponseSize = 2
        };
    }
}
