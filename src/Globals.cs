/*
 * Holds process-wide static settings: world id, billing readiness, the server address, store flags
 * and the version string that saves carry, with "Beta" appended when Beta is set.
 */
using UnityEngine;
using System;

public class Globals
{
	
	public static int WorldId = 0;
	public static bool BillerReady = false;
	
	public static string API_URL = "http://api.example:12000/cts";
	private static string __VERSION = "v1.0.2";
	
	public static bool GooglePlay = true;
	public static string NextLevelName = "Menu";
	
	public static bool ShowFPS = false;
	
	public static string GooglePlayKey { get { return SSTools.GetBase64(UnityEngine.Purchasing.Security.GooglePlayTangle.Data()); } }
	public static string VERSION { get { return __VERSION + (Beta ? "Beta":String.Empty); } }
	
	public static bool Force512MB = false;
	public static bool Beta = false;
	public static bool IsLowMemory()
	{
		// systemMemorySize is in megabytes; 512 or less counts as low, and 0 (unknown) counts only
		// when Force512MB is set.
		return Force512MB ||  ( (SystemInfo.systemMemorySize > 0 ) && ! (SystemInfo.systemMemorySize > 512) );
	}
}
