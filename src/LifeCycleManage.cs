/*
 * Declares shared enums for hiding scope and platform phases, and structs holding line endpoints,
 * with UVs for real lines.
 */
using UnityEngine;

public enum eHideMySelfState
{
	OnlyChildren,
	MeAndChildren,
}

public enum ePlatformState
{
	StartWait,
	PassengerEnter,
	GoAhead,
	EndWait,
}

public struct stDashed
{
	public Vector3 Point1;
	public Vector3 Point2;
}


public struct stRealLine
{
	public int i;
	public Vector3 Point1;
	public Vector3 Point2;

	public Vector2 uv1;
	public Vector2 uv2;
}
