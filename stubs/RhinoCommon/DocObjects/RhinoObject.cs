// Stand-in for Rhino's SDK: document objects, their attributes and references to them.
// Geometry handed out by RhinoObject.Geometry and ObjRef is a copy; objects change only through
// the object table. Attributes is the live attributes object.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;
using Rhino.Render;

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType
    {
        None = 0,
        Curve = 4,
        Surface = 8,
        Brep = 16,
        Mesh = 32,
        /// <summary>
        /// Rhino gives Extrusion, SubD and PolysrfFilter other values (1073741824, 262144 and
        /// 2097152), so numbers stored from these flags do not carry over.
        /// </summary>
        Extrusion = 64,
        SubD = 128,
        PolysrfFilter = 256
    }

    public enum ObjectColorSource { ColorFromLayer, ColorFromObject }

    public class ObjectAttributes
    {
        internal readonly SortedDictionary<string, string> UserStrings = new SortedDictionary<string, string>();

        internal readonly List<int> Groups = new List<int>();

        public Color ObjectColor { get; set; } = Color.Black;

        public ObjectColorSource ColorSource { get; set; }

        public int LayerIndex { get; set; }

        public string Name { get; set; }

        public bool SetUserString(string key, string value)
        {
            UserStrings[key] = value;
            return true;
        }

        internal ObjectAttributes Duplicate()
        {
            var copy = new ObjectAttributes { ObjectColor = ObjectColor, ColorSource = ColorSource, LayerIndex = LayerIndex, Name = Name };
            foreach (var pair in UserStrings) copy.UserStrings[pair.Key] = pair.Value;
            copy.Groups.AddRange(Groups);
            return copy;
        }
    }

    public class RhinoObject
    {
        internal GeometryBase geometry;

        internal RhinoObject(RhinoDoc doc, GeometryBase geometry, ObjectAttributes attributes, int number)
        {
            Document = doc;
            this.geometry = geometry;
            Attributes = attributes;
            Number = number;
        }

        internal RhinoDoc Document { get; }

        /// <summary>The number the host lists the object under and the user picks it by (#N).</summary>
        internal int Number { get; }

        internal bool IsDeleted { get; set; }

        public Guid Id { get; } = Guid.NewGuid();

        public GeometryBase Geometry => geometry.Duplicate();

        public ObjectAttributes Attributes { get; internal set; }

        public RenderMaterial RenderMaterial { get; set; }

        /// <summary>
        /// Always 1 here and nothing changes, whereas Rhino really selects or unselects the object
        /// and its result reflects that.
        /// </summary>
        public int Select(bool on) => 1;

        public bool CommitChanges() => !IsDeleted;

        internal ObjectType Kind
        {
            get
            {
                switch (geometry)
                {
                    case Curve _: return ObjectType.Curve;
                    case Mesh _: return ObjectType.Mesh;
                    case SubD _: return ObjectType.SubD;
                    case Brep brep when brep.Faces.Count == 1: return ObjectType.Surface | ObjectType.Brep;
                    case Brep _: return ObjectType.Brep | ObjectType.PolysrfFilter;
                    case Extrusion _: return ObjectType.Surface | ObjectType.Extrusion;
                    case Surface _: return ObjectType.Surface;
                    default: return ObjectType.None;
                }
            }
        }
    }

    public class ObjRef
    {
        readonly RhinoDoc doc;

        public ObjRef(RhinoDoc doc, Guid id)
        {
            this.doc = doc;
            ObjectId = id;
        }

        public Guid ObjectId { get; }

        public RhinoObject Object() => doc.Objects.FindId(ObjectId);

        public GeometryBase Geometry() => Object()?.Geometry;

        public Curve Curve() => Geometry() as Curve;

        public Mesh Mesh() => Geometry() as Mesh;

        public SubD SubD() => Geometry() as SubD;

        public Brep Brep()
        {
            var geometry = Geometry();
            return geometry as Brep ?? (geometry as Surface)?.ToBrep();
        }

        /// <summary>The picked face: a whole surface, or the first face of a brep.</summary>
        public Surface Surface()
        {
            var geometry = Geometry();
            // A brep with several faces gives its first face in this stub, whereas Rhino gives the
            // face that was picked, or null when the reference is to the whole polysurface.
            return geometry as Surface ?? ((geometry is Brep brep && brep.Faces.Count > 0) ? brep.Faces[0] : null);
        }

        public BrepFace Face()
        {
            var brep = Brep();
            return brep != null && brep.Faces.Count > 0 ? brep.Faces[0] : null;
        }
    }
}
