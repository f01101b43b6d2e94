/*
 * Maps the GEOSProExportSvcData XML document onto objects for XmlSerializer. Workspaces hold
 * models, models hold topics, topics hold tables and tables hold attributes, and each level is
 * identified by its GPID and Name. Attributes carry column number, key, optional, read-only and
 * enum flags, value limits and precision, plus optional nested elements for foreign table names,
 * enum texts, geometry and point descriptions. Lists marked XmlElement are read as repeated child
 * elements directly under their parent, with no wrapper element.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Models;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garrolor.CH.GeosProServicesApi.Domain.Models.ExportSchema
{
    [XmlRoot("GEOSProExportSvcData")]
    public class InterlisModelExportSchema
    {
        [XmlElement("Workspace")]
        public List<Workspace> Workspaces { get; set; }
    }

    public class Workspace
    {
        [XmlAttribute("GPID")]
        public string Identifier { get; set; }
        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlAttribute("IliType")]
        public string InterlisType { get; set; }
        [XmlElement("Model")]
        public List<Model> Models { get; set; }
    }

    public class Model
    {
        /// <summary>
        /// Has no XML mapping attribute, so XmlSerializer treats it as a child element named
        /// WorkspaceId, and it stays null unless the document has such an element.
        /// </summary>
        public string WorkspaceId { get; set; }

        [XmlAttribute("GPID")]
        public string Identifier { get; set; }
        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlElement("Topic")]
        public List<Topic> Topics { get; set; }
    }

    public class Topic
    {
        [XmlAttribute("GPID")]
        public string Identifier { get; set; }
        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlElement("Table")]
        public List<Table> Tables { get; set; }
    }

    public class Table
    {
        [XmlAttribute("GPID")]
        public string Identifier { get; set; }
        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlAttribute("IliName")]
        public string InterlisName { get; set; }
        [XmlElement("Attribute")]
        public List<Attribute> Attributes { get; set; }
    }

    public class Attribute
    {
        [XmlAttribute("GPID")]
        public string Identifier { get; set; }
        [XmlAttribute("Name")]
        public string Name { get; set; }
        /// <summary>
        /// Value-type attributes such as this column number and the flags below fall back to 0 or
        /// false when the XML attribute is absent.
        /// </summary>
        [XmlAttribute("ColNum")]
        public int Number { get; set; }
        [XmlAttribute("IliName")]
        public string InterlisName { get; set; }
        /// <summary>
        /// Type is read from LbTypNameE and TypeOid from LbTypName, so these property names do not
        /// follow the XML names.
        /// </summary>
        [XmlAttribute("LbTypNameE")]
        public string Type { get; set; }
        [XmlAttribute("LbTypName")]
        public string TypeOid { get; set; }
        [XmlAttribute("IsPk")]
        public bool IsPk { get; set; }
        [XmlAttribute("IsFk")]
        public bool IsFk { get; set; }
        [XmlAttribute("IsOpt")]
        public bool IsOpt { get; set; }
        [XmlAttribute("IsReadOnly")]
        public bool IsReadOnly { get; set; }
        [XmlAttribute("IsEnum")]
        public bool IsEnum { get; set; }
        /// <summary>
        /// Set only when the attribute element has an FkTableNames child; otherwise null, as are
        /// the enum, geometry and point elements below.
        /// </summary>
        [XmlElement("FkTableNames")]
        public ForeignTableList ForeignTableList { get; set; }
        [XmlElement("EnumTextList")]
        public EnumList EnumList { get; set; }
        [XmlElement("eGeometry")]
        public EGeometry EGeometry { get; set; }
        [XmlElement("ePoint")]
        public EPoint EPoint { get; set; }
        /// <summary>
        /// Limits are read as xs:double, so the XML must use a dot as decimal separator whatever
        /// the current culture.
        /// </summary>
        [XmlAttribute("BotLimit")]
        public double BottomLimit { get; set; }
        [XmlAttribute("TopLimit")]
        public double TopLimit { get; set; }
        [XmlAttribute("Precision")]
        public int Precision { get; set; }
    }

    /// <summary>
    /// XML-mapped counterpart of the model-level EGeometry: Dim is an XML attribute, while Topo and
    /// LineType are child elements.
    /// </summary>
    public class EGeometry
    {
        [XmlAttribute("Dim")]
        public int Dim { get; set; }
        [XmlElement("Topo")]
        public string Topo { get; set; }
        [XmlElement("LineType")]
        public string LineType { get; set; }
    }

    /// <summary>
    /// Describes a point by its dimension and one Coords entry per axis, rather than by fixed X and
    /// Y bounds.
    /// </summary>
    public class EPoint
    {
        [XmlAttribute("Dim")]
        public int Dim { get; set; }
        [XmlElement("Coords")]
        public List<Coords> Coords { get; set; }
    }

    public class Coords
    {
        [XmlElement("CoordName")]
        public string CoordName { get; set; }
        [XmlElement("CoordMin")]
        public double CoordMin { get; set; }
        [XmlElement("CoordMax")]
        public double CoordMax { get; set; }
    }

    public class ForeignTableList
    {
        [XmlElement("FkTabDbName")]
        public List<ForeignTable> ForeignTables { get; set; }
    }

    public class ForeignTable
    {
        /// <summary>
        /// XmlText makes the element's text content the table name, so an FkTabDbName element holds
        /// nothing but the name.
        /// </summary>
        [XmlText]
        public string Name { get; set; }
    }

    public class EnumList
    {
        [XmlElement("EnumDataEntry")]
        public List<EnumEntry> EnumEntries { get; set; }
    }

    public class EnumEntry
    {
        /// <summary>
        /// The element text is the enum name, and its EnumLongVal attribute is the numeric value.
        /// </summary>
        [XmlText]
        public string EnumName { get; set; }
        [XmlAttribute("EnumLongVal")]
        public int EnumValue { get; set; }
    }
}
