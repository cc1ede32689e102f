using System;

namespace BrariVan.Core.Credential
{
    /// <summary>
    /// Who a call is made for. The credential key is what the data access sends to the database
    /// as the security context of a session.
    /// </summary>
    [Serializable]
    public class SecurityCredentials
    {
        private readonly string _credentialKey;

        public SecurityCredentials(string credentialKey)
        {
            _credentialKey = credentialKey;
        }

        public string CredentialKey
        {
            get { return _credentialKey; }
        }
    }
}
