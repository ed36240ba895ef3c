// Stand-in for Rhino's SDK: commands, which the host creates once each and runs by name.
using Rhino.DocObjects;

namespace Rhino.Commands
{
    public enum Result { Success, Cancel, Nothing, Failure }

    public enum RunMode { Interactive }

    public abstract class Command
    {
        protected Command() { }

        public abstract string EnglishName { get; }

        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        protected virtual bool ReplayHistory(ReplayHistoryData replayData) => false;

        internal Result Run(RhinoDoc doc) => RunCommand(doc, RunMode.Interactive);

        internal bool Replay(ReplayHistoryData replayData) => ReplayHistory(replayData);
    }
}
