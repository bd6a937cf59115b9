/*
 * Event data carrying a list of per-feature results so several outcomes travel in one event.
 */
using System;
using System.Collections.Generic;

namespace FeatureGenerics
{
    public class MasterFeatureHandlerResultEventArgs : EventArgs
    {
        public MasterFeatureHandlerResultEventArgs() { }

        public MasterFeatureHandlerResultEventArgs(List<ResultEventArgs> resultEventArgs)
        {
            // Keeps the caller's list reference, so later edits to that list show here.
            this.ResultEventArgs = resultEventArgs;
        }

        public List<ResultEventArgs> ResultEventArgs { get; set; }
    }
}
