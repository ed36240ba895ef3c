// Stand-in for Rhino's SDK: the document's object table. Objects are numbered in the order they
// are added; the host lists them and the user picks them by that number.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable
    {
        readonly RhinoDoc doc;
        readonly List<RhinoObject> objects = new List<RhinoObject>();
        readonly Dictionary<RhinoObject, HistoryRecord> histories = new Dictionary<RhinoObject, HistoryRecord>();

        internal ObjectTable(RhinoDoc doc)
        {
            this.doc = doc;
        }

        /// <summary>The objects in the document, in the order they were added.</summary>
        internal IEnumerable<RhinoObject> Live => objects.Where(o => !o.IsDeleted);

        internal RhinoObject FindNumber(int number) => Live.FirstOrDefault(o => o.Number == number);

        Guid AddObject(GeometryBase geometry, ObjectAttributes attributes)
        {
            if (geometry == null) return Guid.Empty;
            attributes = attributes?.Duplicate() ?? new ObjectAttributes { LayerIndex = doc.Layers.CurrentLayerIndex };
            var rhinoObject = new RhinoObject(doc, geometry.Duplicate(), attributes, objects.Count + 1);
            objects.Add(rhinoObject);
            return rhinoObject.Id;
        }

        public Guid Add(GeometryBase geometry) => AddObject(geometry, null);

        public Guid AddCurve(Curve curve) => AddObject(curve, null);

        public Guid AddCircle(Circle circle) => AddObject(circle.ToNurbsCurve(), null);

        public Guid AddEllipse(Ellipse ellipse) => AddObject(ellipse.ToNurbsCurve(), null);

        public Guid AddSurface(Surface surface) => AddObject(surface, null);

        public Guid AddMesh(Mesh mesh) => AddObject(mesh, null);

        public Guid AddSphere(Sphere sphere) => AddObject(sphere.ToBrep(), null);

        public Guid AddBrep(Brep brep) => AddObject(brep, null);

        public Guid AddBrep(Brep brep, ObjectAttributes attributes) => AddObject(brep, attributes);

        /// <summary>
        /// The reference flag is ignored here; in Rhino it marks the object as a reference object
        /// that is not saved with the document.
        /// </summary>
        public Guid AddBrep(Brep brep, ObjectAttributes attributes, HistoryRecord history, bool reference)
        {
            var id = AddObject(brep, attributes);
            if (history != null && id != Guid.Empty) histories[FindId(id)] = history;
            return id;
        }

        public RhinoObject FindId(Guid id) => Live.FirstOrDefault(o => o.Id == id);

        public RhinoObject Find(Guid id) => FindId(id);

        public bool Delete(Guid objectId, bool quiet)
        {
            var rhinoObject = FindId(objectId);
            if (rhinoObject == null) return false;
            rhinoObject.IsDeleted = true;
            histories.Remove(rhinoObject);
            return true;
        }

        public bool Delete(RhinoObject obj, bool quiet = true) => obj != null && Delete(obj.Id, quiet);

        public bool Delete(ObjRef objref, bool quiet) => objref != null && Delete(objref.ObjectId, quiet);

        public int Delete(IEnumerable<Guid> objectIds, bool quiet) => objectIds.Count(id => Delete(id, quiet));

        /// <summary>
        /// Always 0 here, whereas Rhino unselects every selected object and returns how many it
        /// unselected.
        /// </summary>
        public int UnselectAll() => 0;

        public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal)
        {
            var rhinoObject = FindId(objectId);
            if (rhinoObject == null) return Guid.Empty;
            var geometry = rhinoObject.Geometry;
            if (!geometry.Transform(xform)) return Guid.Empty;
            if (!deleteOriginal) return AddObject(geometry, rhinoObject.Attributes);
            Replace(rhinoObject, geometry);
            return objectId;
        }

        /// <summary>Puts new geometry in an object's place, then replays the histories that read it.</summary>
        void Replace(RhinoObject rhinoObject, GeometryBase geometry)
        {
            rhinoObject.geometry = geometry;
            foreach (var pair in histories.ToList())
            {
                if (pair.Key.IsDeleted || !pair.Value.Inputs.ContainsValue(rhinoObject.Id)) continue;
                var replay = new ReplayHistoryData(doc, pair.Value);
                if (pair.Value.Command.Replay(replay) && replay.Results[0].Updated != null)
                    Replace(pair.Key, replay.Results[0].Updated);
            }
        }
    }
}
