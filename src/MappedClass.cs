using System;
using System.Collections;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Provide meta-data about a BOM to NHibernate Mapping.
    /// </summary>
    /// <remarks>
    /// MappedClass is used to store metadata for a class (BOM) that will be persisted to a database.
    /// </remarks>
    /// <example>
    /// A Customer BOM:
    /// <code>
    ///  <![CDATA[
    /// public class Customer
    /// {
    /// 	private int _id;
    /// 	private string _name;
    /// 
    /// 	public int Id { get { return _id; } }
    /// 	public string Name { get { return _name; } set {_name = value; } }
    /// }
    /// ]]>
    /// </code>
    /// is mapped to the following table in the database:
    /// <code>
    /// <![CDATA[
    /// -- OAC SCHEMA
    /// CREATE TABLE `CUSTOMER` (
    /// 	`CUSTOMERID` int(11) NOT NULL,
    /// 	`NAME` varchar(100) NOT NULL,
    /// 	PRIMARY KEY(`CUSTOMERID`)
    /// ) 
    /// ]]>
    /// </code>
    /// The following three steps are done to generate a mapping (.hbm.xml):
    /// <para/>
    /// Step 1. Process the .NET Meta-data of Customer to generate the meta-data of Customer to NHibernate.
    /// <code>
    ///  <![CDATA[
    /// private IEnumerable ProcessMetadata(Type type) {
    /// 	PropertyInfo[] properties = _type.GetProperties();
    /// 
    /// 	foreach (PropertyInfo property in properties) {
    /// 	  NxSAttribute attribute = GetNxSAttribute(property);
    /// 
    /// 	  if (attribute != null) {
    /// 		MappedProperty mappingElement = CreateMappingElement(property, attribute);
    /// 		MappedClass.AddMappedProperty(mappingElement);
    /// 
    /// 		yield return mappingElement;
    /// 	  }
    /// 	}
    /// }
    /// ]]>
    /// </code>
    /// Step 2. Process the MappedClass to NHibernate to generate a XmlDocument.
    /// <code>
    ///  <![CDATA[
    /// private XmlDocument ProcessMappingElements(IEnumerable enumerable) 
    /// {
    /// 	XmlDocument root = CreateDocumentRoot();
    /// 	XmlElement e = (XmlElement)root.DocumentElement.AppendChild(root.CreateElement("class", NS));
    /// 
    /// 	e.SetAttribute("name", MappedClass.ClassName);
    /// 	
    /// 	XmlElement schemaElement = (XmlElement)e.AppendChild(root.CreateElement("schema"));
    /// 	XmlText schemaText = root.CreateTextNode(MappedClass.SchemaName);
    /// 	schemaElement.AppendChild(schemaText);
    /// 
    /// 	XmlElement tableElement = (XmlElement)e.AppendChild(root.CreateElement("table"));
    /// 	XmlText tableText = root.CreateTextNode(MappedClass.TableName);
    /// 	tableElement.AppendChild(tableText);
    /// 
    /// 	foreach (MappedProperty item in enumerable) 
    /// 	{
    /// 	  XmlElement element;
    /// 	  if (item.Name.Equals(MappedClass.IdentifierProperty.Name)) 
    /// 	  {
    /// 		element = (XmlElement)e.AppendChild(root.CreateElement("id", NS));
    /// 	  } 
    /// 	  else 
    /// 	  {
    /// 		element = (XmlElement)e.AppendChild(root.CreateElement("property", NS));
    /// 	  }
    /// 
    /// 	  element.SetAttribute("name", item.Name);
    /// 	  element.SetAttribute("type", MapType(item));
    /// 	  element.SetAttribute("column", MappedClass.MappedProperties[item.Name] == null ? MappedClass.IdentifierProperty.Columns[0] : ((MappedProperty)MappedClass.MappedProperties[item.Name]).Columns[0]);
    /// 
    /// 	  if (item.IsNullable) {
    /// 		element.SetAttribute("null", (!item.Name.Equals(MappedClass.IdentifierProperty.Name)).ToString().ToLower());
    /// 	  } else {
    /// 		element.SetAttribute("not-null", item.IsNullable.ToString().ToLower());
    /// 	  }
    /// 
    /// 	  element.SetAttribute("insert", item.IsInsertable.ToString().ToLower());
    /// 	  element.SetAttribute("update", item.IsUpdatable.ToString().ToLower());
    /// 
    /// 	  if (item.Length.HasValue) {
    /// 		XmlElement columnNode = element.OwnerDocument.CreateElement("column");
    /// 		columnNode.SetAttribute("name", item.Columns[0].ToString());
    /// 		columnNode.SetAttribute("length", item.Length.ToString());
    /// 		element.AppendChild(columnNode);
    /// 	  }
    /// 	}
    /// 
    /// 	return root;
    /// }
    /// ]]>
    /// </code>
    /// Step 3. The final XmlDocument
    /// <code>
    ///  <![CDATA[
    /// <?xml version="1.0" encoding="utf-8"?>
    /// <hibernate-mapping xmlns="urn:nhibernate-mapping-2.0">
    ///   <class name="Customer" mutable="true" polymorphism="explicit" optimistic-lock="version">
    ///     <schema>OAC</schema>
    ///     <table>CUSTOMER</table>
    ///     <id name="Id" type="int32" unsaved-value="0" column="CUSTOMERID">
    ///       <generator class="native" />
    ///     </id>
    ///     <property name="Name" type="string" column="NAME" not-null="true" insert="false" update="false">
    ///       <column name="NAME" length="100" />
    ///     </property>
    ///   </class>
    /// </hibernate-mapping>
    /// ]]>    
    /// </code>
    /// </example>
    [Serializable()]
    public class MappedClass
    {
        /// <summary>
        /// A enumerator that represents a column with db mapping.
        /// </summary>
        public const int ColumnWithDBMapping = 0;

        private string _className;
        private string _tableName;
        private string _schemaName;
        private MappedProperty _identiferProperty;
        private Hashtable _mappedProperties = new Hashtable();


        /// <summary>
        /// Creates a instance of MappedClass.
        /// </summary>
        public MappedClass()
        {
        }


        /// <summary>
        /// The class name of the BOM.
        /// </summary>
        public string ClassName
        {
            set { _className = value; }
            get { return _className; }
        }


        /// <summary>
        /// The table name in the database.
        /// </summary>
        public string TableName
        {
            set { _tableName = value; }
            get { return _tableName; }
        }


        /// <summary>
        /// The schema where this table resides.
        /// </summary>
        public string SchemaName
        {
            set { _schemaName = value; }
            get { return _schemaName; }
        }


        /// <summary>
        /// The primary key.
        /// </summary>
        public MappedProperty IdentifierProperty
        {
            set { _identiferProperty = value; }
            get { return _identiferProperty; }
        }

        
        /// <summary>
        /// The properties that require mapping to the database.
        /// </summary>
        public Hashtable MappedProperties
        {
            get { return _mappedProperties; }
        }


        /// <summary>
        /// Adds a <see cref="MappedProperty"/> to the list of MappedProperties.
        /// </summary>
        /// <param name="prop"> the <see cref="MappedProperty"./></param>
        public void AddMappedProperty(MappedProperty prop) 
        {
            // Hashtable.Add throws if a property with the same Name is already present. A null
            // Name also throws.
            _mappedProperties.Add(prop.Name, prop);
        }


        /// <summary>
        /// Gets a specific mapped field by the BOM field name.
        /// </summary>
        /// <param name="bomFieldName"> BOM field name.</param>
        /// <returns> the table field name. </returns>
        public string GetMappedField(string bomFieldName) 
        {
            // The identifier is usually kept outside MappedProperties, so a miss here falls back
            // to IdentifierProperty.
            MappedProperty prop = this._mappedProperties[bomFieldName] as MappedProperty;
            string ret = string.Empty;
            if (prop == null) 
            {
                // Index 0 holds the column name, so the identifier needs at least one column. The
                // match is ordinal and case-sensitive.
                if (this.IdentifierProperty != null && this.IdentifierProperty.Name != null
                    && this.IdentifierProperty.Columns.Count > MappedClass.ColumnWithDBMapping
                    && this.IdentifierProperty.Name.CompareTo(bomFieldName) == 0)
                {
                    ret = (string)this.IdentifierProperty.Columns[MappedClass.ColumnWithDBMapping];
                }
            } 
            else 
            {
                // Throws if the mapped property has no columns.
                ret = (string)prop.Columns[MappedClass.ColumnWithDBMapping];
            }

            return ret;
        }


        /// <summary>
        /// Converts the value of the current <see cref="MappedClass"/> object to its equivalent string representation. 
        /// </summary>
        /// <returns> The string representation of the value of this instance. </returns>
        public override string ToString()
        {          
			string props = "";
			// Hashtable order is not defined, so the order of properties in this string can vary.
			IDictionaryEnumerator propEnumerator = this.MappedProperties.GetEnumerator();
			while (propEnumerator.MoveNext())
			{
				DictionaryEntry entry = (DictionaryEntry)propEnumerator.Current;
				MappedProperty property = (MappedProperty) entry.Value;
                
				if (!props.Equals(""))
				{
					props += ",";
				}

				props += "{" + property.ToString() + "}";
			}

            // A null IdentifierProperty appears as an empty segment, for example
            // "MappedClass:OAC:CUSTOMER:Customer:IdentifierProperty::Properties:{...}".
            return "MappedClass:" + this.SchemaName + ":" + this.TableName + ":" + this.ClassName + ":IdentifierProperty:" + this.IdentifierProperty + ":Properties:" + props; 
        }
    }


    /// <summary>
    /// Provide metadata about a mapped property.
    /// </summary>
    /// <example>
    /// Example:
    /// <code>
    ///  <![CDATA[
    /// [NxSMapping(ColumnName="CUSTOMERID", Type="Int32", Nullable=false)]
    /// [NxSPrimaryKey(ColumnName="CUSTOMERID", GeneratorType="native", Type="Int32", UnsavedValue="0")]
    /// public int Id { get { return _id; } }
    /// 
    /// [NxSMapping(ColumnName="NAME", Type="String", Length=100, Nullable=false, Insert=false, Update=false)]
    /// public string Name { get { return _name; } }
    /// ]]>
    /// </code>
    /// </example>
    [Serializable()]
    public class MappedProperty
    {
        private string _name;
        private string _type;
        private bool _isNullable;
        private bool _isInsertable;
        private bool _isUpdateable;
        private System.Nullable<int> _length;
        /// <summary>
        /// Holds column names as strings. ToString and GetMappedField cast each entry to string.
        /// </summary>
        private IList _columns = new ArrayList();


        /// <summary>
        /// Creates a instance of <see cref="MappedProperty"/>.
        /// </summary>
        public MappedProperty()
        {
        }


        /// <summary>
        /// The property name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }


        /// <summary>
        /// The property type.
        /// </summary>
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }


        /// <summary>
        /// The property length (if available).
        /// </summary>
        public Nullable<int> Length
        {
            get { return _length; }
            set { _length = value; }
        }


        /// <summary>
        /// Is this column nullable in the database.
        /// </summary>
        public bool IsNullable
        {
            get { return _isNullable; }
            set { _isNullable = value; }
        }


        /// <summary>
        /// Can this property be updated to the database.
        /// </summary>
        public bool IsUpdatable
        {
            get { return _isUpdateable; }
            set { _isUpdateable = value; }
        }


        /// <summary>
        /// Can this property be inserted to the database.
        /// </summary>
        public bool IsInsertable
        {
            get { return _isInsertable; }
            set { _isInsertable = value; }
        }


        /// <summary>
        /// The table columns that represent this property.
        /// </summary>
        public IList Columns
        {
            get { return _columns; }
        }


        /// <summary>
        /// Adds a column.
        /// </summary>
        /// <param name="column"> Column to add.</param>
        public void AddColumn(string column)
        {
            this.Columns.Add(column);
        }


        /// <summary>
        /// Converts the value of the current <see cref="MappedProperty"/> object to its equivalent string representation. 
        /// </summary>
        /// <returns> The string representation of the value of this instance. </returns>
        public override string ToString()
        {
            string columns = "";
            foreach (string column in this.Columns)
            {
                if (!columns.Equals(""))
                {
                    columns += ",";
                }

                columns += column;
            }

            // Produces colon-separated fields, for example
            // "MappedProperty:Name:String:100:False:False:False:Columns:NAME".
            return "MappedProperty:" + this.Name + ":" + this.Type + ":" + this.Length + ":" + this.IsNullable + ":" + this.IsInsertable + ":" + this.IsUpdatable + ":Columns:" + columns;
        }
    }
}
