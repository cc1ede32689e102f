using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using BrariVan.Core.Credential;

namespace BrariVan.Core.DataAccess
{
    public partial class DataAccessSecureDelegator
    {
        public DateTime ToStoredDateTime(DateTime localDateTime)
        {
            throw new NotImplementedException();
        }

        public DateTime ToStoredDateTime(DateTime localDateTime, Boolean synchronizeWithServer)
        {
            throw new NotImplementedException();
        }

        public DateTime ToLocalDateTime(DateTime storedDateTime)
        {
            throw new NotImplementedException();
        }

        public DateTime ToLocalDateTime(DateTime storedDateTime, Boolean synchronizeWithServer)
        {
            throw new NotImplementedException();
        }

        public DateTime GetCurrentServerTime(bool localized)
        {
            throw new NotImplementedException();
        }

        public void BeginAutoLogActivity(DBSession session)
        {
            throw new NotImplementedException();
        }

        public void EndAutoLogActivity(DBSession session)
        {
            throw new NotImplementedException();
        }
    }
}
