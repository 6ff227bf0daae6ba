/*
 * Models the inspections inside each configuration section; XmlSerializer picks the concrete
 * subclass from the element name.
 */
using System;
using System.Xml.Serialization;

namespace Branelia.DiagnosticTool.HIP.HIPModels
{
    public abstract class InspectionModel
    {
        public string Title { get; set; }
        public string Question { get; set; }
        public string Reference { get; set; }
        public string ExtraInformation { get; set; }
        public string Remarks { get; set; }
    }
    public class VisualInspectionModel : InspectionModel
    {

    }

    public class DiagnosticInspectionModel : InspectionModel
    {
        /// <summary>
        /// Only diagnostic inspections carry a Script; visual ones add nothing to the base.
        /// </summary>
        public string Script { get; set; }
    }

    public class SectionModel
    {

        public string Title { get; set; }
        public string Reference { get; set; }
        /// <summary>
        /// A VisualInspection child becomes a VisualInspectionModel and a DiagnosticInspection
        /// child a DiagnosticInspectionModel, kept in document order within one array.
        /// </summary>
        [XmlArrayItem(ElementName = "VisualInspection", Type = typeof(VisualInspectionModel))]
        [XmlArrayItem(ElementName = "DiagnosticInspection", Type = typeof(DiagnosticInspectionModel))]
        [XmlArray]
        public InspectionModel[] Inspections { get; set; }

    }

}
