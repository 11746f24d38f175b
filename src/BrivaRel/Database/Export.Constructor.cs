/*
 * Gives the partial Export class a public parameterless constructor whose body runs no code.
 */
using Microsoft.Data.SqlClient;

namespace BrivaRel.Database
{
    public partial class Export
    {
        public Export()
        {
        }
    }
}
