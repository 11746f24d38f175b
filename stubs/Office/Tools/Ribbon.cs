// Stand-in for the host's add-in runtime (Microsoft.Office.Tools.Ribbon), which can't be had here:
// ribbon classes an add-in's ribbon designer part declares (tabs, groups, buttons, toggle buttons, menus,
// separators, split buttons), the factory that makes them, and the collection of an add-in's ribbons.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControlEventArgs(RibbonControl control) { Control = control; }
        public RibbonControl Control { get; }
    }

    public class RibbonUIEventArgs : EventArgs
    {
        public RibbonUIEventArgs(IRibbonUI ribbonUI) { RibbonUI = ribbonUI; }
        public IRibbonUI RibbonUI { get; }
    }

    /// <summary>The host's handle on a loaded ribbon.</summary>
    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
        void ActivateTab(string ControlID);
    }

    public interface IRibbonExtension { }

    /// <summary>Makes the ribbon objects; the host keeps the ribbons registered with it and tells the window when they change.</summary>
    public class RibbonFactory
    {
        internal readonly List<RibbonBase> Ribbons = new List<RibbonBase>();
        /// <summary>Raised when a ribbon control's state changes, a ribbon is invalidated or a tab is activated (the host window redraws).</summary>
        public event EventHandler Changed;
        /// <summary>Raised by ActivateTab with the tab's id or name.</summary>
        public event Action<string> TabActivated;
        public IReadOnlyList<RibbonBase> LoadedRibbons => Ribbons;

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
        internal void OnTabActivated(string id) => TabActivated?.Invoke(id);

        internal void Register(RibbonBase ribbon)
        {
            ribbon.Factory = this;
            if (!Ribbons.Contains(ribbon)) Ribbons.Add(ribbon);
            // This stub raises Load on every Register call, even for a ribbon already in the list;
            // Office raises a ribbon's Load once, when it loads that ribbon.
            ribbon.RaiseLoad();
            OnChanged();
        }

        public RibbonTab CreateRibbonTab() => new RibbonTab(this);
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup(this);
        public RibbonButton CreateRibbonButton() => new RibbonButton(this);
        public RibbonToggleButton CreateRibbonToggleButton() => new RibbonToggleButton(this);
        public RibbonMenu CreateRibbonMenu() => new RibbonMenu(this);
        public RibbonSeparator CreateRibbonSeparator() => new RibbonSeparator(this);
        public RibbonSplitButton CreateRibbonSplitButton() => new RibbonSplitButton(this);
        public RibbonControlEventArgs CreateRibbonControlEventArgs() => new RibbonControlEventArgs(null);
    }

    /// <summary>Base of an add-in's ribbon (its designer part builds Tabs in InitializeComponent).</summary>
    public abstract class RibbonBase : IRibbonExtension, IRibbonUI, IDisposable
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
            Tabs = new RibbonComponentCollection<RibbonTab>(factory);
        }

        public RibbonFactory Factory { get; internal set; }
        public string Name { get; set; }
        public string RibbonType { get; set; }
        public object Tag { get; set; }
        public RibbonComponentCollection<RibbonTab> Tabs { get; }
        public IRibbonUI RibbonUI => this;
        public event RibbonUIEventHandler Load;
        internal void RaiseLoad() => Load?.Invoke(this, new RibbonUIEventArgs(this));

        void IRibbonUI.Invalidate() => Factory?.OnChanged();
        /// <summary>
        /// This stub ignores ControlID and raises the same Changed as Invalidate, whereas Office
        /// re-queries only the named control.
        /// </summary>
        void IRibbonUI.InvalidateControl(string ControlID) => Factory?.OnChanged();
        void IRibbonUI.ActivateTab(string ControlID) => Factory?.OnTabActivated(ControlID);

        /// <summary>
        /// SuspendLayout, ResumeLayout and PerformLayout do nothing in this stub, so each property
        /// set between them still raises Changed; in the runtime they suspend and resume the
        /// ribbon's layout logic.
        /// </summary>
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout = true) { }
        public void PerformLayout() { }
        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>The add-in's ribbons, looked up by type (a generated collection class adds one property per ribbon).</summary>
    public abstract class RibbonCollectionBase
    {
        private readonly RibbonFactory _factory;
        protected RibbonCollectionBase(RibbonFactory factory) { _factory = factory; }
        protected T GetRibbon<T>() where T : RibbonBase => _factory.Ribbons.OfType<T>().FirstOrDefault();
        public IEnumerable<RibbonBase> Ribbons => _factory.Ribbons;
    }

    public class RibbonComponentCollection<T> : Collection<T> where T : RibbonComponent
    {
        private readonly RibbonFactory _factory;
        internal RibbonComponentCollection(RibbonFactory factory) { _factory = factory; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); _factory?.OnChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); _factory?.OnChanged(); }
        protected override void SetItem(int index, T item) { base.SetItem(index, item); _factory?.OnChanged(); }
        protected override void ClearItems() { base.ClearItems(); _factory?.OnChanged(); }
    }

    public class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; } = RibbonControlIdType.Custom;
        public string OfficeId { get; set; }
    }
    public enum RibbonControlIdType { Custom, Office }

    public abstract class RibbonComponent
    {
        internal readonly RibbonFactory Owner;
        protected RibbonComponent(RibbonFactory owner) { Owner = owner; }
        public string Name { get; set; }
        public object Tag { get; set; }
        protected void Changed() => Owner?.OnChanged();
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout = true) { }
        public void PerformLayout() { }
    }

    public abstract class RibbonControl : RibbonComponent
    {
        private string _label, _screenTip, _superTip;
        private bool _enabled = true, _visible = true;
        protected RibbonControl(RibbonFactory owner) : base(owner) { }
        public string Label { get => _label; set { _label = value; Changed(); } }
        public bool Enabled { get => _enabled; set { _enabled = value; Changed(); } }
        public bool Visible { get => _visible; set { _visible = value; Changed(); } }
        public string ScreenTip { get => _screenTip; set { _screenTip = value; Changed(); } }
        public string SuperTip { get => _superTip; set { _superTip = value; Changed(); } }
        public string KeyTip { get; set; }
        public string Id => Name;
    }

    public abstract class RibbonImageControl : RibbonControl
    {
        private Image _image;
        private bool _showImage, _showLabel = true;
        protected RibbonImageControl(RibbonFactory owner) : base(owner) { }
        public Image Image { get => _image; set { _image = value; Changed(); } }
        public string OfficeImageId { get; set; }
        public string ImageName { get; set; }
        public bool ShowImage { get => _showImage; set { _showImage = value; Changed(); } }
        public bool ShowLabel { get => _showLabel; set { _showLabel = value; Changed(); } }
        /// <summary>
        /// This stub accepts a new ControlSize at any time and raises no Changed; in the Office
        /// runtime it can be set only before the ribbon is loaded or in its Load handler.
        /// </summary>
        public RibbonControlSize ControlSize { get; set; } = RibbonControlSize.RibbonControlSizeRegular;
        public string Description { get; set; }
    }

    public class RibbonTab : RibbonComponent
    {
        private string _label; private bool _visible = true;
        internal RibbonTab(RibbonFactory owner) : base(owner) { Groups = new RibbonComponentCollection<RibbonGroup>(owner); }
        public string Label { get => _label; set { _label = value; Changed(); } }
        public bool Visible { get => _visible; set { _visible = value; Changed(); } }
        public RibbonControlId ControlId { get; } = new RibbonControlId();
        public string KeyTip { get; set; }
        public string Position { get; set; }
        public RibbonComponentCollection<RibbonGroup> Groups { get; }
    }

    public class RibbonGroup : RibbonControl
    {
        internal RibbonGroup(RibbonFactory owner) : base(owner) { Items = new RibbonComponentCollection<RibbonControl>(owner); }
        public RibbonComponentCollection<RibbonControl> Items { get; }
        public string Position { get; set; }
    }

    public class RibbonButton : RibbonImageControl
    {
        internal RibbonButton(RibbonFactory owner) : base(owner) { }
        public event RibbonControlEventHandler Click;
        /// <summary>What the host does when the user clicks the button.</summary>
        public void PerformClick() => Click?.Invoke(this, new RibbonControlEventArgs(this));
    }

    public class RibbonToggleButton : RibbonImageControl
    {
        private bool _checked;
        internal RibbonToggleButton(RibbonFactory owner) : base(owner) { }
        public bool Checked { get => _checked; set { _checked = value; Changed(); } }
        public event RibbonControlEventHandler Click;
        /// <summary>What the host does when the user clicks the button: flips Checked, then raises Click.</summary>
        public void PerformClick() { Checked = !Checked; Click?.Invoke(this, new RibbonControlEventArgs(this)); }
    }

    public class RibbonMenu : RibbonImageControl
    {
        internal RibbonMenu(RibbonFactory owner) : base(owner) { Items = new RibbonComponentCollection<RibbonControl>(owner); }
        public RibbonComponentCollection<RibbonControl> Items { get; }
        /// <summary>
        /// Dynamic and ItemSize can be changed at any time in this stub, unlike the runtime, where
        /// they are fixed once the ribbon has loaded.
        /// </summary>
        public bool Dynamic { get; set; }
        public RibbonControlSize ItemSize { get; set; }
    }

    public class RibbonSplitButton : RibbonImageControl
    {
        internal RibbonSplitButton(RibbonFactory owner) : base(owner) { Items = new RibbonComponentCollection<RibbonControl>(owner); }
        public RibbonComponentCollection<RibbonControl> Items { get; }
        public RibbonControlSize ItemSize { get; set; }
        public event RibbonControlEventHandler Click;
        public void PerformClick() => Click?.Invoke(this, new RibbonControlEventArgs(this));
    }

    public class RibbonSeparator : RibbonControl
    {
        internal RibbonSeparator(RibbonFactory owner) : base(owner) { }
    }
}
