// Stand-in for the host's add-in runtime (Microsoft.Office.Tools, Microsoft.Office.Tools.Excel,
// Microsoft.VisualStudio.Tools.Applications.Runtime), which can't be had here: the add-in base class that a
// generated add-in part derives from, the factory the host hands it, and how the host starts and stops it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools
{
    /// <summary>
    /// Base of an add-in class. The host (see <see cref="Start"/>) creates the add-in with its
    /// (ApplicationFactory, IServiceProvider) constructor, or a parameterless one, then calls, in order:
    /// Initialize(); CreateRibbonExtensibilityObject() and, if that gives no ribbon, CreateRibbonObjects() (the ribbons
    /// are registered with the factory and their Load raised); FinishInitialization(); then OnStartup() (raises Startup),
    /// unless FinishInitialization already raised Startup through base.OnStartup(). On close: OnShutdown() (raises Shutdown).
    /// </summary>
    public abstract class AddInBase
    {
        private Excel.ApplicationFactory _factory;

        protected AddInBase() { }

        protected AddInBase(Excel.ApplicationFactory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            _factory = factory;
            Identifier = identifier;
        }

        public string Identifier { get; private set; }

        /// <summary>The host application.</summary>
        public Microsoft.Office.Interop.Excel.Application Application => _factory?.Application;

        /// <summary>The add-in's task panes.</summary>
        public CustomTaskPaneCollection CustomTaskPanes => _factory?.TaskPanes;

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        /// <summary>First step of start-up (a generated part wires Globals and its fields here).</summary>
        protected virtual void Initialize() { }

        /// <summary>Last step of start-up before Startup.</summary>
        protected virtual void FinishInitialization() { }

        private bool _started;

        protected virtual void OnStartup() { _started = true; Startup?.Invoke(this, EventArgs.Empty); }

        protected virtual void OnShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);

        /// <summary>The add-in's ribbons. By default: one of each non-abstract RibbonBase class in the add-in's assembly that has a public parameterless constructor.</summary>
        protected virtual IRibbonExtension[] CreateRibbonObjects()
        {
            Type[] types;
            try { types = GetType().Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            return types
                .Where(t => typeof(RibbonBase).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (IRibbonExtension)Activator.CreateInstance(t)).ToArray();
        }

        /// <summary>The object the add-in offers to automation (a workbook macro reaches it through Application.COMAddIns).</summary>
        protected virtual object RequestComAddInAutomationService() => null;

        /// <summary>Another way to give the host the ribbons: a RibbonBase or a set of them (null: use CreateRibbonObjects).</summary>
        protected virtual object CreateRibbonExtensibilityObject() => null;

        /// <summary>Returns the host's object of the given type (the Application).</summary>
        protected T GetHostItem<T>(Type type, string cookie) where T : class => _factory?.Application as T;

        /// <summary>The host's part: creates the add-in class and runs its start-up.</summary>
        public static AddInBase Start(Type addInType, Excel.ApplicationFactory factory)
        {
            AddInBase addIn;
            var ctor = addInType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(Excel.ApplicationFactory), typeof(IServiceProvider) }, null);
            if (ctor != null) addIn = (AddInBase)ctor.Invoke(new object[] { factory, factory });
            else addIn = (AddInBase)Activator.CreateInstance(addInType, true);
            addIn._factory = factory;
            factory.AddIn = addIn;
            addIn.Initialize();
            var given = addIn.CreateRibbonExtensibilityObject();
            var ribbons = given is RibbonBase one ? new[] { one }
                : given is System.Collections.IEnumerable many ? many.OfType<RibbonBase>().ToArray()
                : (addIn.CreateRibbonObjects() ?? new IRibbonExtension[0]).OfType<RibbonBase>().ToArray();
            foreach (var r in ribbons) factory.RibbonFactoryObj.Register(r);
            addIn.FinishInitialization();
            if (!addIn._started) addIn.OnStartup();
            factory.Application.COMAddIns.Add(new Microsoft.Office.Interop.Excel.COMAddIn
            {
                ProgId = addInType.Assembly.GetName().Name,
                Description = addInType.FullName,
                Object = addIn.RequestComAddInAutomationService()
            });
            return addIn;
        }

        /// <summary>The host's part when it closes.</summary>
        public void Stop() => OnShutdown();
    }
}

namespace Microsoft.Office.Tools.Excel
{
    /// <summary>What the host hands an add-in: the application, the ribbon factory and the task panes.</summary>
    public class ApplicationFactory : IServiceProvider
    {
        public ApplicationFactory(Microsoft.Office.Interop.Excel.Application application)
        {
            Application = application;
            RibbonFactoryObj = new RibbonFactory();
            TaskPanes = new CustomTaskPaneCollection(application);
        }

        public Microsoft.Office.Interop.Excel.Application Application { get; }
        internal RibbonFactory RibbonFactoryObj { get; }
        public CustomTaskPaneCollection TaskPanes { get; }
        public AddInBase AddIn { get; internal set; }

        public RibbonFactory GetRibbonFactory() => RibbonFactoryObj;

        /// <summary>For a generated add-in part that makes its own collection: the host's task panes.</summary>
        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object host, string primaryCookie, string identifier, object containerComponent)
            => TaskPanes;

        public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    /// <summary>Nothing of this namespace is called by the add-in; it exists so that its using lines resolve.</summary>
    public static class RuntimeInfo
    {
        public const string Name = "stand-in add-in runtime";
    }
}
