/*
 * Maps the XML Configuration root through XmlSerializer: version is an attribute, while
 * ArticleTypes, Sections and ToolCheckSections are wrapper elements holding ArticleType or Section
 * children.
 */
using System;
using System.Xml.Serialization;

namespace Branelia.DiagnosticTool.HIP.HIPModels
{
    [XmlRoot(ElementName = "Configuration")]
    public class ConfigurationModel
    {
        [XmlAttribute(AttributeName = "version")]
        public string Version { get; set; }
        public string Model { get; set; }
        [XmlArrayItem(ElementName = "ArticleType")]
        [XmlArray()]
        public ArticleTypeModel[] ArticleTypes { get; set; }
        public int ExpirationAfterMonths { get; set; }
        public string EngineerStartReference { get; set; }
        [XmlArrayItem(ElementName = "Section")]
        [XmlArray]
        public SectionModel[] Sections { get; set; }
        /// <summary>
        /// Same Section item name as Sections; only the wrapper element name, ToolCheckSections,
        /// tells the two lists apart.
        /// </summary>
        [XmlArrayItem(ElementName = "Section")]
        [XmlArray]
        public SectionModel[] ToolCheckSections { get; set; }
    }
}
