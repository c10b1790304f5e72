/*
 * Lazily creates two shared loggers, one for the configuration module and one for satellite
 * management. Each is built on its first read and the same instance is returned to every later
 * caller.
 */
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Config
{
/// <summary>
/// LogConfig
/// </summary>
internal sealed class LogConfig
{
  //________________________= Logger Info =_______________________

  //_____________ Generic Logger ____________________________

  /// <summary>
  /// Generic Logger
  /// </summary>
  public static IATLoggingEx Generic
  {
    get
    {
      // The outer null check skips locking once the logger exists. The inner check, made under the
      // lock, stops two threads that both saw null from each creating a logger.
      if (m_logGeneric == null)
      {
        lock (m_csGeneric)
        {
          if (m_logGeneric == null)
          {
            m_logGeneric = new ATLoggingEx("ConfigModule", "ConfigModule.LogCategory.Module");
          }
        }
      }
      return m_logGeneric;
    }
  }

  private static ATLoggingEx m_logGeneric = null;
  /// <summary>
  /// Each logger has its own lock object, so the first access to one never waits on the first
  /// access to the other.
  /// </summary>
  private static object m_csGeneric = 1;

  //_____________ SatelliteManagement Logger __________________

  /// <summary>
  /// SatelliteManagement Logger
  /// </summary>
  public static IATLoggingEx Satellites
  {
    get
    {
      // Same double-checked creation as Generic, guarded by its own lock.
      if (m_logSatellites == null)
      {
        lock (m_csSatellites)
        {
          if (m_logSatellites == null)
          {
            m_logSatellites = new ATLoggingEx("SatelliteManagement", "General");
          }
        }
      }
      return m_logSatellites;
    }
  }

  private static ATLoggingEx m_logSatellites = null;
  private static object m_csSatellites = 1;
}
}
