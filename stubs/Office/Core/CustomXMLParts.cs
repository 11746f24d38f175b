// Stand-in for the host's shared object library (Microsoft.Office.Core), which can't be had here:
// a workbook's custom XML parts (XML documents stored inside the workbook file).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Core
{
    public class CustomXMLParts : IEnumerable
    {
        private readonly object _owner;
        internal readonly List<CustomXMLPart> List;
        internal CustomXMLParts(object owner) : this(owner, new List<CustomXMLPart>()) { }
        private CustomXMLParts(object owner, List<CustomXMLPart> list) { _owner = owner; List = list; }

        public int Count => List.Count;
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public CustomXMLPart this[object Index] => Index is string id ? SelectByID(id) : List[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => List.ToList().GetEnumerator();

        /// <summary>
        /// The SchemaCollection argument is ignored and the XML text is stored without any check in
        /// this stub, unlike the host, which rejects text that is not well-formed XML.
        /// </summary>
        public CustomXMLPart Add(string XML = "", object SchemaCollection = null)
        {
            var p = new CustomXMLPart(this, XML, null);
            List.Add(p);
            (_owner as Microsoft.Office.Interop.Excel.Workbook)?.MarkDirty();
            return p;
        }

        public CustomXMLPart SelectByID(string Id) => List.FirstOrDefault(p => p.Id == Id);

        /// <summary>The parts whose root element is in the given namespace (a view; deleting from it deletes from the workbook).</summary>
        public CustomXMLParts SelectByNamespace(string NamespaceURI)
            => new CustomXMLParts(_owner, List.Where(p => p.NamespaceURI == (NamespaceURI ?? "")).ToList()) { _parent = this };
        private CustomXMLParts _parent;

        internal void Remove(CustomXMLPart p)
        {
            List.Remove(p);
            _parent?.Remove(p);
            (_owner as Microsoft.Office.Interop.Excel.Workbook)?.MarkDirty();
        }
    }

    public class CustomXMLPart
    {
        private CustomXMLParts _owner;
        internal CustomXMLPart(CustomXMLParts owner, string xml, string id)
        {
            _owner = owner; XML = xml ?? "";
            Id = id ?? "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
        }
        public string Id { get; }
        public string XML { get; private set; }
        public bool BuiltIn => false;
        public string NamespaceURI
        {
            get { try { return XDocument.Parse(XML).Root?.Name.NamespaceName ?? ""; } catch (System.Xml.XmlException) { return ""; } }
        }
        public void Delete() => _owner.Remove(this);
    }
}
