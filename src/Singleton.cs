/*
 * Creates one shared T on first access to Instance, through T's parameterless constructor.
 */
using System;

public abstract class Singleton<T>
{
  protected Singleton()
  {
  }
  public static T Instance
  {
    get
    {
      return Creator._instance;
    }
  }
  class Creator
  {
    internal static readonly T _instance =
      Activator.CreateInstance<T>();
    static Creator()
    { }
  }
}
