/*
 * Serializable entry linking an achievement key to its platform codes and count.
 */
using System;

[Serializable]
public class AchievemntsCodes
{
  public GameCenterController.Achievements achievementId;
  public string achievementAndroidCode;
  public string achievementIOSCode;
  public int achievementCount;
}
