namespace BrivaRel
{
    /// <summary>
    /// The add-in's generated part: what the host calls to start the add-in.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    public sealed partial class SSAddIn : Microsoft.Office.Tools.AddInBase
    {
        [System.Diagnostics.DebuggerNonUserCode]
        public SSAddIn(global::Microsoft.Office.Tools.Excel.ApplicationFactory factory, global::System.IServiceProvider serviceProvider) :
                base(factory, serviceProvider, "AddIn", "SSAddIn")
        {
            Globals.Factory = factory;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        protected override void Initialize()
        {
            base.Initialize();
            Globals.SSAddIn = this;
            global::System.Windows.Forms.Application.EnableVisualStyles();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        protected override global::Microsoft.Office.Tools.Ribbon.IRibbonExtension[] CreateRibbonObjects()
        {
            return new global::Microsoft.Office.Tools.Ribbon.IRibbonExtension[] { new BrivaRelRibbon() };
        }
    }

    internal sealed partial class ThisRibbonCollection
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal ThisRibbonCollection(global::Microsoft.Office.Tools.Ribbon.RibbonFactory factory) :
                base(factory)
        {
        }
    }
}
