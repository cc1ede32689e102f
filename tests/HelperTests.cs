/*
 * Exercises the helpers outside any session: filter trees become SQL text against a hand-built
 * class mapping, dialect helpers produce SQL Server forms, and result helpers convert loosely
 * typed provider values into the types callers ask for. The mapping from CustomerMapping lets the
 * filter assertions show property names replaced by column names, while calls without a mapping
 * keep the property names as quoted identifiers. No database is touched, so each test depends only
 * on its inputs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using BrariVan.Utility.Filter;
using Xunit;

namespace BrariVan.Core.DataAccess.Tests
{
    /// <summary>
    /// The helpers that callers use on their own.
    /// </summary>
    public class HelperTests
    {
        /// <summary>
        /// Only the numbers matter: result values arrive as integers, and the value 2 must convert
        /// to Closed.
        /// </summary>
        private enum Status
        {
            Open = 1,
            Closed = 2
        }

        /// <summary>
        /// Limit maps to CREDIT_LIMIT, a column whose name differs from the property, so a
        /// translated filter shows that the mapping was used rather than the property name.
        /// </summary>
        private static MappedClass CustomerMapping()
        {
            MappedClass mappedClass = new MappedClass { ClassName = "Customer", TableName = "CUSTOMER" };
            MappedProperty id = new MappedProperty { Name = "Id" };
            id.AddColumn("CUSTOMER_ID");
            mappedClass.IdentifierProperty = id;
            foreach (string[] pair in new[] { new[] { "Name", "NAME" }, new[] { "Balance", "BALANCE" }, new[] { "Limit", "CREDIT_LIMIT" } })
            {
                MappedProperty property = new MappedProperty { Name = pair[0] };
                property.AddColumn(pair[1]);
                mappedClass.AddMappedProperty(property);
            }
            return mappedClass;
        }

        [Fact]
        public void FilterTranslatorBuildsSqlOverMappedColumns()
        {
            FilterParameter filter = new MultipleParameter(
                new EqualParameter("Name", "O'Brien"),
                new LikeParameter("Name", "Sm"),
                new InParameter("Id", new ArrayList { 1, 2 }),
                new OrParameter(new IsNullParameter("Balance"), new GreaterThanParameter("Balance", 10.5m)),
                new NotParameter(new LessThanPropertyParameter("Limit", "Balance")),
                new BetweenParameter("Balance", 1, 9));

            // Expected translation, part by part: the quote in O'Brien is doubled, LikeParameter
            // appends % to its value, every value including numbers is written as a quoted literal
            // (10.5m becomes '10.5'), the property-to-property comparison puts two quoted column
            // names side by side, and each part is wrapped in parentheses and joined by AND.
            string sql = FilterTranslator.Instance.BuildSqlFilter(filter, CustomerMapping());

            Assert.Equal("((\"NAME\" = 'O''Brien') AND (\"NAME\" LIKE 'Sm%') AND (\"CUSTOMER_ID\" IN ('1','2'))" +
                " AND ((\"BALANCE\" IS NULL) OR (\"BALANCE\" > '10.5')) AND (NOT (\"CREDIT_LIMIT\" < \"BALANCE\"))" +
                " AND (\"BALANCE\" BETWEEN '1' AND '9'))", sql);
            // Without a mapping the property names stand as written; AllEqualParameter adds its
            // own parentheses around its equalities, and InsensitiveLikeParameter, unlike
            // LikeParameter, gets no % appended.
            Assert.Equal("(((\"Name\" = 'x')) OR (\"Code\" LIKE 'A_'))", FilterTranslator.Instance.BuildSqlFilter(
                new MultipleOrParameter(new AllEqualParameter(new Hashtable { { "Name", "x" } }), new InsensitiveLikeParameter("Code", "A_"))));
            Assert.Equal("((\"CREDIT_LIMIT\" = '7'))", FilterTranslator.Instance.BuildSqlFilter(new AllEqualParameter(new Hashtable { { "Limit", 7 } }), CustomerMapping()));

            // A null LIKE value fails inside translation; the NullReferenceException is kept as
            // the inner exception of a DataAccessException carrying FilterTranslationError.
            DataAccessException error = Assert.Throws<DataAccessException>(() => FilterTranslator.Instance.BuildSqlFilter(new LikeParameter("Name", null)));
            Assert.Equal(DataAccessErrorCode.FilterTranslationError, error.ErrorCode);
            Assert.Equal("There was a problem translating the Filter to SQL", error.Message);
            Assert.IsType<NullReferenceException>(error.InnerException);
        }

        [Fact]
        public void DatabaseDialectHelperWritesSqlServerForms()
        {
            Assert.Equal("Data Source=db1;Initial Catalog=Main;User Id=app;Password=pw;", DatabaseDialectHelper.GetConnectionString("db1", "Main", "app", "pw"));
            // Expects a doubled @ to be reduced to one.
            Assert.Equal("select @id", DatabaseDialectHelper.NormalizeParameterizedSQL("select @@id"));
            Assert.Equal("@name", DatabaseDialectHelper.NormalizeStoredProcedureParameter("name"));
            Assert.Equal("pkg$proc", DatabaseDialectHelper.NormalizeStoredProcedureOrFunctionName("pkg$proc"));
            Assert.Equal("dbo.", DatabaseDialectHelper.FunctionPrefix);
            Assert.Equal("GetUTCDate()", DatabaseDialectHelper.GetSQLGetUtcDate());
            Assert.Equal("Convert(nvarchar({0}), {1}, {2})", DatabaseDialectHelper.GetSQLConvertDateToString());
            // BuildSqlString doubles quotes in string arguments, writes a DateTime as an ODBC
            // timestamp escape without its 800 milliseconds, and writes the number as is.
            Assert.Equal("name = 'O''Brien' and d > { ts '2010-03-04 05:06:07'} and n = 5",
                DatabaseDialectHelper.BuildSqlString("name = '{0}' and d > {1} and n = {2}", "O'Brien", new DateTime(2010, 3, 4, 5, 6, 7, 800), 5));
        }

        [Fact]
        public void QueryResultHelperConvertsResultValues()
        {
            IList rows = new ArrayList { new Hashtable { { "Count", 5m }, { "State", 2L }, { "Gone", DBNull.Value } } };

            // The row is a Hashtable keyed by column: 5m converts to int 5, the long 2 to
            // Status.Closed for both the enum and its nullable form, and DBNull gives null for a
            // nullable target.
            Assert.Equal(5, QueryResultHelper.GetValue<int>(rows, "Count"));
            Assert.Equal(Status.Closed, QueryResultHelper.GetValue<Status>(rows, "State"));
            Assert.Equal(Status.Closed, QueryResultHelper.GetValue<Status?>(rows, "State"));
            Assert.Null(QueryResultHelper.GetValue<int?>(rows, "Gone"));
            // An empty result gives the type's default, here 0, rather than throwing.
            Assert.Equal(0, QueryResultHelper.GetValue<int>(new ArrayList(), "Count"));
            // With an array row the key is a position: index 1 holds 7, converted to "7".
            Assert.Equal("7", QueryResultHelper.GetValue<string>(new object[] { 1, 7 }, 1));

            List<string> seen = new List<string>();
            // The non-array entry "skipped" is passed over, so the callback sees only the two
            // object arrays.
            QueryResultHelper.ProcessResult(new ArrayList { new object[] { "a", 1 }, "skipped", new object[] { "b", 2 } },
                row => seen.Add(row[0] + "=" + row[1]));
            Assert.Equal(new[] { "a=1", "b=2" }, seen);
        }

        [Fact]
        public void DialectIndependentObjectReadsProviderValues()
        {
            // Provider numbers come in many types: 3m casts to 3 and 2.9m truncates to 2, yet a
            // long gives no nullable int.
            Assert.Equal(3, (int)new DialectIndependentObject(3m));
            Assert.Equal(2, new DialectIndependentObject(2.9m).AsIntNullable);
            Assert.Null(new DialectIndependentObject(5L).AsIntNullable);
            // -1 reads as true; null and DBNull give null from the nullable readers.
            Assert.True((bool)new DialectIndependentObject(-1));
            Assert.Null(new DialectIndependentObject(null).AsBoolNullable);
            // The string form keeps the decimal's scale, so 12.50m stays "12.50".
            Assert.Equal("12.50", (string)new DialectIndependentObject(12.50m));
            Assert.Null(new DialectIndependentObject(DBNull.Value).AsDateTimeNullable);
            // An int does not cast to decimal; the InvalidCastException reaches the caller.
            Assert.Throws<InvalidCastException>(() => (decimal)new DialectIndependentObject(4));
        }

        [Fact]
        public void DataAccessExceptionMessageFillsItsCodesMessage()
        {
            DataAccessException error = new DataAccessException(new InvalidOperationException("inner"), DataAccessErrorCode.EntityLockError, "Customer", 7, "alice");

            // The code's message is filled from the arguments in order: class name and id inside
            // the parentheses, then the holder of the lock.
            Assert.Equal("The object (Customer:7) could not be locked.  Already locked by alice", error.Message);
            Assert.Equal("inner", error.InnerException.Message);
        }
    }
}
