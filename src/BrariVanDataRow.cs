using System;
using System.Data;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// This class is meant to be the parent class of a reengineered 
    /// retrieve_security_labels_from_source sql.
    /// </summary>
    public class BrariVanDataRow : DataRow
    {
      /// <summary>
      /// Rows are created by BrariVanDataTable through this constructor.
      /// </summary>
      public BrariVanDataRow(DataRowBuilder dataRowBuilder)
        : base(dataRowBuilder)
      {
      }

      /// <summary>
      /// These indexers hide the base DataRow indexers. They are reached only through an
      /// BrariVanDataRow reference; a DataRow reference still gets the raw objects.
      /// </summary>
      public DialectIndependentObject this[String columnName]
      {
        get
        {
          return new DialectIndependentObject(base[columnName]);
        }
        set
        {
          // Assigning null here throws, because value.Value is read without a check.
          base[columnName] = value.Value;
        }
      }
      public DialectIndependentObject this[Int32 columnIndex]
      {
        get
        {
          return new DialectIndependentObject(base[columnIndex]);
        }
        set
        {
          base[columnIndex] = value.Value;
        }
      }
      public DialectIndependentObject this[DataColumn column]
      {
        get
        {
          return new DialectIndependentObject(base[column]);
        }
        set
        {
          base[column] = value.Value;
        }
      }

      public DialectIndependentObject this[String columnName, DataRowVersion version]
      {
        get
        {
          return new DialectIndependentObject(base[columnName, version]);
        }
      }
      public DialectIndependentObject this[Int32 columnIndex, DataRowVersion version]
      {
        get
        {
          return new DialectIndependentObject(base[columnIndex, version]);
        }
      }
      public DialectIndependentObject this[DataColumn column, DataRowVersion version]
      {
        get
        {
          return new DialectIndependentObject(base[column, version]);
        }
      }
    }
}
