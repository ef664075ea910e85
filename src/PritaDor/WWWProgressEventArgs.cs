/*
 * Wraps a WWW request as progress event data, reading progress and done state live from the
 * request on every access instead of the values passed to the base constructor.
 */
using System;
using UnityEngine;

namespace PritaDor
{
    public class WWWProgressEventArgs : ProgressEventArgs
    {
        /// <summary>
        /// The www argument must be non-null, since the base call reads it before WWWObject is set.
        /// </summary>
        public WWWProgressEventArgs(WWW www, object userObject) : base(www.progress, www.isDone)
        {
            WWWObject = www;
            UserObject = userObject;
        }

        public WWW WWWObject { get; private set; } 

        public object UserObject { get; private set; }

        public override bool IsDone
        {
            get
            {
                if (WWWObject != null) return WWWObject.isDone;
                return false;
            }
        }

        public override float Progress
        {
            get
            {
                if (WWWObject != null) return WWWObject.progress;
                // Returns -1 to mark that no request is held, outside the 0 to 1 range of real
                // progress.
                return -1f;
            }
        }
    }
}
