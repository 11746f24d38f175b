/*
 * Declares the delegate and event-argument type that carry a list of filter settings and a
 * show-all-rows flag, plus a private two-string record, for this filters tab control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using BrivaRel.GarvaNor;

namespace BrivaRel
{
    public partial class FiltersTabContent : UserControl
    {
        public delegate void OnFilterSettingsChangedEventHandler(object sender, OnFilterSettingsChangedEventArgs e);
    
        public class OnFilterSettingsChangedEventArgs: EventArgs
        {
            /// <summary>
            /// Defaults to null until set, since the auto-property has no initializer.
            /// </summary>
            public List<SSDesignerFilter> lstFiltersSettings { get; set; }
            public Boolean bShowAllRows { get; set; }
        }

        private class ComboBoxFilterType
        {
            public string FilterTypeName { get; set; }
            public string FilterTypeKey { get; set; }
        }
    }
}
