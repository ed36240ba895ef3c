// Stand-in for Rhino's SDK: the results of the interactive getters, and the one-call getter.
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input.Custom;

namespace Rhino.Input
{
    public enum GetResult { NoResult, Cancel, Nothing, Option, Number, Point, Object, String }

    public static class RhinoGet
    {
        public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
        {
            var go = new GetObject { GeometryFilter = filter };
            go.SetCommandPrompt(prompt);
            go.AcceptNothing(acceptNothing);
            var result = go.Get();
            rhObject = result == GetResult.Object ? go.Object(0) : null;
            return result == GetResult.Nothing ? Result.Nothing : go.CommandResult();
        }
    }
}
