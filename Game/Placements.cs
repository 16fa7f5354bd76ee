/*
 * Three placement points: game launch, zero balls left, and game exit.
 */
using UnityEngine;

public enum Placements
{
  GameLaunch,
  ZeroBalls,
  GameExit
}
