using Microsoft.Office.Tools.Ribbon;

namespace BrivaRel {      
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal sealed partial class ThisRibbonCollection : RibbonCollectionBase {
        internal BrivaRelRibbon BrivaRelRibbon {
            get {
                return this.GetRibbon<BrivaRelRibbon>();
            }
        }
    }
}
