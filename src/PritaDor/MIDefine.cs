/*
 * Generic event callback with an extra untyped argument, plus a form-named callback.
 */
using System;

namespace PritaDor
{
	[Serializable]
	public delegate void MIEventHandler<TEventArgs>(TEventArgs e, object addArg) where TEventArgs : EventArgs;
	public delegate void MIFormEvent(string formName, object o);
}
