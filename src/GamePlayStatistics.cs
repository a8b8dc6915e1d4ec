/*
 * Holds lifetime challenge-mode statistics in one shared instance from Singleton. Init loads the
 * saved Data from Storage, or builds defaults when none is stored, and does this only once. Save
 * writes the current Data back under the same key. Init must run before ChallengeModeLifetime is
 * read or Save is called, because the property is null until then.
 */
using System;
using System.Runtime;
using UnityEngine;
using UnityEngine.Analytics;

public sealed class GamePlayStatistics
{
  [Serializable]
  public sealed class Data
  {
    public int[] LevelResult;
    public int[] LevelValidRetryCount;

    public int BallLaunched;
    public int BlockerPassedThrough;
    public int BallRejected;
    public int Swished;

    public void Default()
    {
      LevelResult = new int[kReservedLevelCount];
      LevelValidRetryCount = new int[kReservedLevelCount];

      for (int i = 0; i < LevelValidRetryCount.Length; i++)
      {
        // Retry counts start at -1 rather than 0 for every one of the 1000 reserved levels.
        LevelValidRetryCount[i] = -1;
      }

      BallLaunched = 0;
      BlockerPassedThrough = 0;
      BallRejected = 0;
      Swished = 0;
    }
  }

  static readonly int kReservedLevelCount = 1000;

  public Data ChallengeModeLifetime
  {
    get;
    private set;
  }

  public bool IsInited
  {
    get;
    private set;
  }

  public static GamePlayStatistics GetInstance()
  {
    return Singleton<GamePlayStatistics>.Instance;
  }

  public void Init()
  {
    if (!IsInited)
    {
      if (Storage.Exist(Constants.StorageKeys.kGamePlayStatistics))
      {
        this.ChallengeModeLifetime = (GamePlayStatistics.Data)Storage.Load(Constants.StorageKeys.kGamePlayStatistics);
      }
      else
      {
        this.ChallengeModeLifetime = new GamePlayStatistics.Data();
        this.ChallengeModeLifetime.Default();
      }
      IsInited = true;
    }
  }

  public void Save()
  {
    Storage.Save(Constants.StorageKeys.kGamePlayStatistics, this.ChallengeModeLifetime);
  }
}
