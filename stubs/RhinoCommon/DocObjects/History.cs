// Stand-in for Rhino's SDK: history records. The object table keeps each record with the object
// it made; when one of the record's input objects changes through the table, the recording
// command's ReplayHistory runs and its updated brep takes the old one's place.
using System;
using System.Collections.Generic;
using Rhino.Commands;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class HistoryRecord
    {
        internal readonly Dictionary<int, Guid> Inputs = new Dictionary<int, Guid>();

        public HistoryRecord(Command command, int version)
        {
            Command = command;
            Version = version;
        }

        internal Command Command { get; }

        internal int Version { get; }

        public bool SetObjRef(int id, ObjRef value)
        {
            Inputs[id] = value.ObjectId;
            return true;
        }
    }

    public class ReplayHistoryResult
    {
        internal GeometryBase Updated { get; private set; }

        public bool UpdateToBrep(Brep brep, ObjectAttributes attributes)
        {
            Updated = brep;
            return brep != null;
        }
    }

    public class ReplayHistoryData
    {
        readonly RhinoDoc doc;
        readonly HistoryRecord record;

        internal ReplayHistoryData(RhinoDoc doc, HistoryRecord record)
        {
            this.doc = doc;
            this.record = record;
        }

        public int HistoryVersion => record.Version;

        public RhinoDoc Document => doc;

        public ReplayHistoryResult[] Results { get; } = { new ReplayHistoryResult() };

        public ObjRef GetRhinoObjRef(int id) => record.Inputs.TryGetValue(id, out var guid) ? new ObjRef(doc, guid) : null;
    }
}
