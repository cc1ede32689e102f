using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using BrariVan.Core.Credential;

namespace BrariVan.Core.DataAccess
{
    public partial class DataAccessSecureDelegator
    {
        public bool ConfigureDSN(string driverName, DsnAction dsnAction, string attributes)
        {
            throw new NotImplementedException();
        }

        public bool CreateBrariVanDSN()
        {
            throw new NotImplementedException();
        }
    }
}
