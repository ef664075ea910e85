/*
 * Event argument types for button clicks, boolean results and progress reports; the constructor
 * sets each value.
 */
using System;
using UnityEngine;

namespace PritaDor
{
    public class ButtonClickEventArgs : EventArgs
    {
        public ButtonClickEventArgs(
            MIButton button, string buttonName)
        {
            Button = button;
            ClickButton = buttonName;
        }

        public MIButton Button { get; private set; }
        public string ClickButton { get; private set; }
    }

    public class ResultEventArgs : EventArgs
    {
        public ResultEventArgs(
            bool result)
        {
            Result = result;
        }

        public bool Result { get; private set; }
    }

    public class ProgressEventArgs : EventArgs
    {
        private bool _isDone = false;

        public ProgressEventArgs(
            float progress, bool isDone)
        {
            Progress = progress; IsDone = isDone;
        }

        /// <summary>
        /// Only this class or a subclass can change Progress after construction.
        /// </summary>
        public virtual float Progress { get; protected set;  }
        /// <summary>
        /// Unlike Progress, IsDone has a public setter, so any handler can change it after
        /// construction.
        /// </summary>
        public virtual bool IsDone
        {
            get { return _isDone; }
            set { _isDone = value; }
        }
    }
}
