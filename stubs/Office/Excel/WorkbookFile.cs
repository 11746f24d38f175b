// Stand-in for the spreadsheet host's object model (Microsoft.Office.Interop.Excel), which can't be had here:
// the stand-in's own workbook file (plain XML): sheets, cells, formats, names, tables, shapes, custom XML parts.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Excel
{
    internal static class WorkbookFile
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static void Write(Workbook wb, string file)
        {
            var root = new XElement("workbook",
                new XAttribute("activeSheet", wb.ActiveSheetObj?.Name ?? ""),
                new XAttribute("protectStructure", wb.ProtectStructure));
            foreach (var ws in wb.SheetList)
            {
                var sx = new XElement("sheet", new XAttribute("name", ws.Name), new XAttribute("visible", ws.Visible.ToString()),
                    new XAttribute("protected", ws.ProtectContents), new XAttribute("password", ws.ProtectionPassword ?? ""),
                    new XAttribute("selection", ws.Selection.get_Address(false, false)));
                foreach (var kv in ws.CellMap.OrderBy(k => k.Key))
                {
                    var c = kv.Value;
                    if (c.IsEmpty) continue;
                    var cx = new XElement("c", new XAttribute("r", (int)(kv.Key >> 16)), new XAttribute("col", (int)(kv.Key & 0xFFFF)));
                    switch (c.Value)
                    {
                        case double d: cx.Add(new XAttribute("n", d.ToString("R", Inv))); break;
                        case bool b: cx.Add(new XAttribute("b", b)); break;
                        case string s: cx.Add(new XAttribute("s", s)); break;
                    }
                    if (c.Formula != null) cx.Add(new XAttribute("f", c.Formula));
                    if (c.NumberFormat != null) cx.Add(new XAttribute("fmt", c.NumberFormat));
                    if (!c.Locked) cx.Add(new XAttribute("locked", false));
                    if (c.InteriorColor != null) cx.Add(new XAttribute("fill", c.InteriorColor.Value));
                    if (c.FontColor != null) cx.Add(new XAttribute("color", c.FontColor.Value));
                    if (c.FontSize != null) cx.Add(new XAttribute("size", c.FontSize.Value.ToString(Inv)));
                    if (c.FontBold != null) cx.Add(new XAttribute("bold", c.FontBold.Value));
                    if (c.WrapText) cx.Add(new XAttribute("wrap", true));
                    if (c.Validation != null) cx.Add(new XAttribute("dvType", c.Validation.Type), new XAttribute("dvList", c.Validation.Formula1 ?? ""));
                    sx.Add(cx);
                }
                foreach (var l in ws.Layers)
                {
                    var lx = new XElement("layer", new XAttribute("ref", Worksheet.AreaAddress(l.Area, false, false, false)), new XAttribute("field", l.Field));
                    if (l.Value is ValidationRule vr) lx.Add(new XAttribute("dvType", vr.Type), new XAttribute("dvList", vr.Formula1 ?? ""));
                    else if (l.Value != null) lx.Add(new XAttribute("value", Convert.ToString(l.Value, Inv)));
                    sx.Add(lx);
                }
                foreach (var lo in ws.ListObjects.List)
                    sx.Add(new XElement("table", new XAttribute("name", lo.Name), new XAttribute("ref", Worksheet.AreaAddress(lo.Area, false, false, false)),
                        new XAttribute("autoFilter", lo.ShowAutoFilter)));
                // Only each text box's name, text, position and size are written. Its TextEffect
                // font size and fill colour are not written, so they come back at their defaults
                // when the file is read, whereas Excel keeps shape formatting in a saved workbook.
                foreach (var sh in ws.Shapes.List)
                    sx.Add(new XElement("shape", new XAttribute("name", sh.Name ?? ""), new XAttribute("text", sh.TextFrame.Chars.Text ?? ""),
                        new XAttribute("left", sh.Left.ToString(Inv)), new XAttribute("top", sh.Top.ToString(Inv)),
                        new XAttribute("width", sh.Width.ToString(Inv)), new XAttribute("height", sh.Height.ToString(Inv))));
                root.Add(sx);
            }
            foreach (var n in wb.Names.List)
                root.Add(new XElement("name", new XAttribute("name", n.Name), new XAttribute("refersTo", n.RefersTo ?? ""), new XAttribute("visible", n.Visible)));
            foreach (var p in wb.CustomXMLParts.List)
                root.Add(new XElement("customXml", new XAttribute("id", p.Id), new XCData(p.XML)));
            new XDocument(root).Save(file);
        }

        internal static void Read(Workbook wb, string file)
        {
            var root = XDocument.Load(file).Root;
            if (root == null || root.Name != "workbook") throw new System.Runtime.InteropServices.COMException("The file format or file extension is not valid.");
            foreach (var sx in root.Elements("sheet"))
            {
                var ws = wb.AddSheet((string)sx.Attribute("name"), wb.SheetList.Count);
                foreach (var cx in sx.Elements("c"))
                {
                    var c = ws.Get((int)cx.Attribute("r"), (int)cx.Attribute("col"));
                    if (cx.Attribute("n") != null) c.Value = double.Parse((string)cx.Attribute("n"), Inv);
                    else if (cx.Attribute("b") != null) c.Value = (bool)cx.Attribute("b");
                    else if (cx.Attribute("s") != null) c.Value = (string)cx.Attribute("s");
                    c.Formula = (string)cx.Attribute("f");
                    c.NumberFormat = (string)cx.Attribute("fmt");
                    c.Locked = (bool?)cx.Attribute("locked") ?? true;
                    c.InteriorColor = (int?)cx.Attribute("fill");
                    c.FontColor = (int?)cx.Attribute("color");
                    c.FontSize = cx.Attribute("size") == null ? (double?)null : double.Parse((string)cx.Attribute("size"), Inv);
                    c.FontBold = (bool?)cx.Attribute("bold");
                    c.WrapText = (bool?)cx.Attribute("wrap") ?? false;
                    if (cx.Attribute("dvType") != null) c.Validation = new ValidationRule { Type = (int)cx.Attribute("dvType"), Formula1 = (string)cx.Attribute("dvList") };
                }
                foreach (var lx in sx.Elements("layer"))
                {
                    string field = (string)lx.Attribute("field"), v = (string)lx.Attribute("value");
                    object value;
                    switch (field)
                    {
                        case nameof(Cell.Locked): case nameof(Cell.WrapText): value = bool.Parse(v); break;
                        case nameof(Cell.FontBold): value = v == null ? (bool?)null : bool.Parse(v); break;
                        case nameof(Cell.InteriorColor): case nameof(Cell.FontColor): value = v == null ? (int?)null : int.Parse(v, Inv); break;
                        case nameof(Cell.FontSize): value = v == null ? (double?)null : double.Parse(v, Inv); break;
                        case nameof(Cell.Validation): value = lx.Attribute("dvType") == null ? null : new ValidationRule { Type = (int)lx.Attribute("dvType"), Formula1 = (string)lx.Attribute("dvList") }; break;
                        default: value = v; break;
                    }
                    ws.Layers.Add(new FormatLayer { Area = Worksheet.ParseArea((string)lx.Attribute("ref")).Value, Field = field, Value = value });
                }
                foreach (var tx in sx.Elements("table"))
                {
                    var area = Worksheet.ParseArea((string)tx.Attribute("ref")).Value;
                    ws.ListObjects.List.Add(new ListObject(ws, (string)tx.Attribute("name"), area) { ShowAutoFilter = (bool?)tx.Attribute("autoFilter") ?? true });
                }
                foreach (var hx in sx.Elements("shape"))
                {
                    var sh = ws.Shapes.AddTextbox(Microsoft.Office.Core.MsoTextOrientation.msoTextOrientationHorizontal,
                        float.Parse((string)hx.Attribute("left"), Inv), float.Parse((string)hx.Attribute("top"), Inv),
                        float.Parse((string)hx.Attribute("width"), Inv), float.Parse((string)hx.Attribute("height"), Inv));
                    sh.Name = (string)hx.Attribute("name");
                    sh.TextFrame.Chars.Text = (string)hx.Attribute("text");
                }
                var sel = Worksheet.ParseArea((string)sx.Attribute("selection") ?? "A1");
                if (sel != null) ws.Selection = new Range(ws, sel.Value);
                if ((bool?)sx.Attribute("protected") == true)
                    ws.Protect(Password: (string)sx.Attribute("password") is string pw && pw.Length > 0 ? pw : null);
            }
            if (wb.SheetList.Count == 0) wb.AddSheet("Sheet1", 0);
            foreach (var sx in root.Elements("sheet"))
                if (Enum.TryParse((string)sx.Attribute("visible"), out XlSheetVisibility v) && v != XlSheetVisibility.xlSheetVisible)
                    wb.FindSheet((string)sx.Attribute("name")).Visible = v;
            foreach (var nx in root.Elements("name"))
                wb.Names.Add((string)nx.Attribute("name"), (string)nx.Attribute("refersTo"), (bool?)nx.Attribute("visible") ?? true);
            foreach (var px in root.Elements("customXml"))
                wb.CustomXMLParts.List.Add(new Microsoft.Office.Core.CustomXMLPart(wb.CustomXMLParts, px.Value, (string)px.Attribute("id")));
            var active = wb.FindSheet((string)root.Attribute("activeSheet") ?? "");
            wb.ActiveSheetObj = active != null && active.Visible == XlSheetVisibility.xlSheetVisible ? active : wb.SheetList.First(s => s.Visible == XlSheetVisibility.xlSheetVisible);
            if ((bool?)root.Attribute("protectStructure") == true) wb.Protect(Structure: true);
        }
    }
}
