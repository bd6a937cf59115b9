/*
 * Event data describing one feature's outcome: its name, a success value, a message, an optional
 * title and a communication action, all settable after construction.
 */
using System;

namespace FeatureGenerics
{
    public class ResultEventArgs : EventArgs
    {
        #region Constructor
        public ResultEventArgs(string featureName, Success success, string message, CommunicationAction action)
        {
            FeatureName = featureName;
            Message = message;
            this.Success = success;
            CommunicationAction = action;
        }

        /// <summary>
        /// Chains to the four-argument constructor first, then adds Title; the other constructors
        /// leave Title null.
        /// </summary>
        public ResultEventArgs(string featureName, Success success, string message, CommunicationAction action, string title):this(featureName, success, message, action)
        {
            Title = title;
        }

        /// <summary>
        /// Leaves all properties at their defaults so they can be set afterwards.
        /// </summary>
        public ResultEventArgs() { }
        #endregion

        #region Properties
        public string FeatureName { get; set; }

        public Success Success { get; set; }

        public string Message { get; set; }

        public string Title { get; set; }

        public CommunicationAction CommunicationAction { get; set; }
        #endregion
    }
}
