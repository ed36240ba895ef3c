// Stand-in for Rhino's SDK: the document's groups; a group is its index on its objects' attributes.
using System;
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
    public class GroupTable
    {
        readonly RhinoDoc doc;

        internal GroupTable(RhinoDoc doc)
        {
            this.doc = doc;
        }

        public int Count { get; private set; }

        public int Add(IEnumerable<Guid> objectIds)
        {
            int index = Count++;
            foreach (var id in objectIds)
                doc.Objects.FindId(id)?.Attributes.Groups.Add(index);
            return index;
        }
    }
}
