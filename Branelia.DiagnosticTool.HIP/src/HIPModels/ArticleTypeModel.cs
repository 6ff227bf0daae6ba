/*
 * Maps one article type to XML: a name attribute, a wrapped list of ArticleNumber elements, and
 * integer openTime and closeTime attributes.
 */
using System.Xml.Serialization;

namespace Branelia.DiagnosticTool.HIP.HIPModels
{
    public class ArticleTypeModel
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances.
        /// </summary>
        public ArticleTypeModel()
        {
            
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlArray,XmlArrayItem("ArticleNumber")]
        public string[] ArticleNumbers { get; set; }

        [XmlAttribute("openTime")]
        public int OpenTime { get; set; }

        [XmlAttribute("closeTime")]
        public int CloseTime { get; set; }
    }
}
