/*
 * Callback signature reporting a named control's new checked state.
 */
using UnityEngine;

namespace PritaDor
{
	public delegate void MICheckChangedEvent(string controlName, bool isChecked);
}
