/*
 * Passes only the fixed string "BrariVan.Core.DataAccess" to its base; the internal constructor
 * allows creation only within this assembly.
 */
using System.Diagnostics;

using BrariVan.Core.Configuration;

namespace BrariVan.Core.DataAccess
{
    [DebuggerNonUserCode()]
    public class OtherDataAccessConfiguration : OtherComponentConfiguration
    {
        internal OtherDataAccessConfiguration()
            : base("BrariVan.Core.DataAccess")
        {
        }
    }
}
