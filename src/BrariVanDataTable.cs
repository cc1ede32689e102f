using System;
using System.Data;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// This class is a subclass of the datatable to allow us to use our own row types
    /// </summary>
    public class BrariVanDataTable : DataTable
    {
        /// <summary>
        /// We return our own data row type here
        /// </summary>
        /// <returns></returns>
        protected override Type GetRowType()
        {
            // This must agree with NewRowFromBuilder so that typed row arrays match the created
            // rows.
            return typeof(BrariVanDataRow);
        }

        /// <summary>
        /// We create our own data row type here
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder dataRowBuilder)
        {
            return new BrariVanDataRow(dataRowBuilder);
        }
    }
}
