// Stand-in for the host's add-in runtime (Microsoft.Office.Tools), which can't be had here:
// custom task panes (a user control docked beside a workbook's window) and their collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    public class CustomTaskPane : IDisposable
    {
        private readonly CustomTaskPaneCollection _owner;
        private bool _visible;
        private int _width = 300;
        private MsoCTPDockPosition _dock = MsoCTPDockPosition.msoCTPDockPositionRight;

        internal CustomTaskPane(CustomTaskPaneCollection owner, UserControl control, string title, object window)
        {
            _owner = owner; Control = control; Title = title; Window = window;
        }

        public UserControl Control { get; }
        public string Title { get; set; }
        /// <summary>The workbook window the pane belongs to.</summary>
        public object Window { get; }
        public bool Visible
        {
            get => _visible;
            set { if (_visible == value) return; _visible = value; _owner.OnChanged(); VisibleChanged?.Invoke(this, EventArgs.Empty); }
        }
        public int Width { get => _width; set { _width = value; _owner.OnChanged(); } }
        /// <summary>
        /// Width is stored and raises Changed whatever DockPosition is in this stub; in Office,
        /// setting Width on a pane docked top or bottom throws, as does setting Height on a pane
        /// docked left or right.
        /// </summary>
        public int Height { get; set; }
        public MsoCTPDockPosition DockPosition { get => _dock; set { _dock = value; _owner.OnChanged(); DockPositionChanged?.Invoke(this, EventArgs.Empty); } }
        public event EventHandler VisibleChanged;
        public event EventHandler DockPositionChanged;
        public void Dispose() => _owner.Remove(this);
    }

    public class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>, IDisposable
    {
        private readonly Microsoft.Office.Interop.Excel.Application _app;
        private readonly List<CustomTaskPane> _list = new List<CustomTaskPane>();
        internal CustomTaskPaneCollection(Microsoft.Office.Interop.Excel.Application app) { _app = app; }

        /// <summary>Raised when panes are added, removed, shown, hidden, moved or resized (the host window redraws).</summary>
        public event EventHandler Changed;
        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        public int Count => _list.Count;
        public CustomTaskPane this[int index] => _list[index];

        /// <summary>A new (hidden) pane for the active workbook's window.</summary>
        public CustomTaskPane Add(UserControl control, string title) => Add(control, title, _app.ActiveWindow);

        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            var p = new CustomTaskPane(this, control, title, window);
            _list.Add(p);
            OnChanged();
            return p;
        }

        public bool Remove(CustomTaskPane customTaskPane)
        {
            bool ok = _list.Remove(customTaskPane);
            if (ok) OnChanged();
            return ok;
        }

        public void RemoveAt(int index) { _list.RemoveAt(index); OnChanged(); }

        public IEnumerator<CustomTaskPane> GetEnumerator() => _list.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }
}
