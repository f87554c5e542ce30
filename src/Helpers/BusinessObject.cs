/*
 * Describes, for XmlSerializer, the XML that GetHeatEmployeeAttribs gets back from the schema
 * call. That XML has a BusinessObject root with a TableName, a Fields list of field descriptions
 * and a LinkedObjects list of named links. Each class holds private fields behind get/set
 * properties. The attributes decide whether a value is read from an element or an attribute, and
 * what the list items are called. Elements missing from the XML leave the defaults, such as null,
 * 0 or false.
 */
using System.Xml.Serialization;

namespace WelneLia.Helpers
{
    /// <summary>
    /// With an empty namespace, the root element must be BusinessObject with no namespace, or
    /// deserialization fails.
    /// </summary>
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class BusinessObject
    {

        private string tableNameField;

        private BusinessObjectField[] fieldsField;

        private BusinessObjectLink[] linkedObjectsField;

        public string TableName
        {
            get
            {
                return this.tableNameField;
            }
            set
            {
                this.tableNameField = value;
            }
        }

        /// <summary>
        /// Read as &lt;Fields&gt;&lt;Field&gt;...&lt;/Field&gt;&lt;/Fields&gt;, where each Field
        /// element becomes one BusinessObjectField.
        /// </summary>
        [XmlArrayItem("Field", IsNullable = false)]
        public BusinessObjectField[] Fields
        {
            get
            {
                return this.fieldsField;
            }
            set
            {
                this.fieldsField = value;
            }
        }

        /// <summary>
        /// Read as &lt;LinkedObjects&gt;&lt;Link&gt;...&lt;/Link&gt;&lt;/LinkedObjects&gt;.
        /// </summary>
        [XmlArrayItem("Link", IsNullable = false)]
        public BusinessObjectLink[] LinkedObjects
        {
            get
            {
                return this.linkedObjectsField;
            }
            set
            {
                this.linkedObjectsField = value;
            }
        }
    }

    [XmlType(AnonymousType = true)]
    public class BusinessObjectField
    {

        private string fieldNameField;

        private string displayNameField;

        private string dataTypeField;

        /// <summary>
        /// A ushort holds 0 to 65535, so a larger or negative Length in the XML makes
        /// deserialization throw.
        /// </summary>
        private ushort lengthField;

        /// <summary>
        /// HideFromUI and System are kept as raw text, not parsed as booleans like IsValidated.
        /// </summary>
        private string hideFromUIField;

        private string systemField;

        /// <summary>
        /// Parsed as an XML boolean, so any text other than true, false, 1 or 0 fails
        /// deserialization.
        /// </summary>
        private bool isValidatedField;

        private string linkField;

        private bool isLinkedField;

        public string FieldName
        {
            get
            {
                return this.fieldNameField;
            }
            set
            {
                this.fieldNameField = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return this.displayNameField;
            }
            set
            {
                this.displayNameField = value;
            }
        }

        public string DataType
        {
            get
            {
                return this.dataTypeField;
            }
            set
            {
                this.dataTypeField = value;
            }
        }

        public ushort Length
        {
            get
            {
                return this.lengthField;
            }
            set
            {
                this.lengthField = value;
            }
        }

        public string HideFromUI
        {
            get
            {
                return this.hideFromUIField;
            }
            set
            {
                this.hideFromUIField = value;
            }
        }

        public string System
        {
            get
            {
                return this.systemField;
            }
            set
            {
                this.systemField = value;
            }
        }

        public bool IsValidated
        {
            get
            {
                return this.isValidatedField;
            }
            set
            {
                this.isValidatedField = value;
            }
        }

        public string Link
        {
            get
            {
                return this.linkField;
            }
            set
            {
                this.linkField = value;
            }
        }

        /// <summary>
        /// Comes from an IsLinked attribute on the Field element, not from a child element.
        /// </summary>
        [XmlAttribute]
        public bool IsLinked
        {
            get
            {
                return this.isLinkedField;
            }
            set
            {
                this.isLinkedField = value;
            }
        }
    }

    [XmlType(AnonymousType = true)]
    public class BusinessObjectLink
    {

        private BusinessObjectLinkField[] fieldField;

        private string nameField;

        /// <summary>
        /// With no wrapper element, the Field elements sit directly inside each Link, e.g. &lt;Link
        /// Name="x"&gt;&lt;Field name="a"/&gt;&lt;Field name="b"/&gt;&lt;/Link&gt;.
        /// </summary>
        [XmlElement("Field")]
        public BusinessObjectLinkField[] Field
        {
            get
            {
                return this.fieldField;
            }
            set
            {
                this.fieldField = value;
            }
        }

        [XmlAttribute]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
    }

    [XmlType(AnonymousType = true)]
    public class BusinessObjectLinkField
    {

        private string nameField;

        /// <summary>
        /// The lowercase property name makes the attribute lowercase too, so only name="..." is
        /// read, not Name.
        /// </summary>
        [XmlAttribute]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
    }
}
