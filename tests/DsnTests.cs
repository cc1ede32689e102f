using System;
using System.IO;

using BrariVan.Core.DataAccess;
using Xunit;

namespace BrariVan.Core.DataAccess.Tests
{
    /// <summary>
    /// The ODBC DSN of the test configuration (dsnName BrariVanTest), through the ODBC stand-in
    /// (stubs/odbc/start).
    /// </summary>
    public class DsnTests
    {
        [Fact]
        public void CreateBrariVanDSNAddsTheSystemDsn()
        {
            string odbcIni = Path.Combine(Environment.GetEnvironmentVariable("ODBCSYSINI") ?? "/etc", "odbc.ini");
            string attributes = "DSN=BrariVanTest\0\0";
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                Assert.True(dataAccess.CreateBrariVanDSN());
                string written = File.ReadAllText(odbcIni);
                Assert.Contains("[BrariVanTest]", written);
                Assert.Matches(@"(?m)^SERVER\s*=\s*127\.0\.0\.1$", written);

                // Clean-up: the next run adds it again.
                dataAccess.ConfigureDSN(DataAccessConstants.DsnSQLServerDriveName, DsnAction.ODBC_REMOVE_SYS_DSN, attributes);
            }
        }
    }
}
