/*
 * Holds one static build-time string shared process-wide; nothing here assigns it.
 */
using UnityEngine;

public class MITimeBuild
{
	public static string m_buildTime;
}
