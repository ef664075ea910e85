/*
 * Carries progress data for a batch of downloads by adding total and finished file counts to the
 * single-request arguments, while done state is still read from the wrapped request.
 */
using System;
using UnityEngine;

namespace PritaDor
{
    public class WWWMultiFileDownloadProgressEventArgs : WWWProgressEventArgs
    {
        public WWWMultiFileDownloadProgressEventArgs(WWW www, int totalCount, int finishedCount, object userObject) : base(www, userObject)
        {
            this.UserObject = userObject;
            this.TotalCount = totalCount;
            this.FinishedCount = finishedCount;
            this.Progress = finishedCount / totalCount;
            this.IsDone = (finishedCount / totalCount).Equals(1) ? true : false;
        }

        public int TotalCount { get; private set; } 

        public int FinishedCount { get; private set; }

        /// <summary>
        /// Hides the base UserObject with new, so which property is read depends on the static type
        /// used; the base constructor and this constructor both store the same value.
        /// </summary>
        public new object UserObject { get; private set; }

        /// <summary>
        /// Reports the wrapped request's own completion, not whether every file has finished, and
        /// returns false when no request is held.
        /// </summary>
        public override bool IsDone
        {
            get
            {
                if (WWWObject != null) return WWWObject.isDone;
                return false;
            }
        }
    }
}
