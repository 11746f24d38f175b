/*
 * Serializable list of sheet name strings, adding no members beyond List<string>.
 */
using System;
using System.Collections.Generic;

namespace BrivaRel
{
    [Serializable]
    public class SSManagedSheetNames : List<string>
    {
        public SSManagedSheetNames() { }
    }
}
