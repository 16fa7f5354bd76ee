/*
 * Holds the version and commit strings as compile-time constants.
 */
using UnityEngine;

public class VersionInfo
{
	public const string VERSION_NUMBER	= "1.0";
	public const string COMMIT_NUMBER	= "410";
}
