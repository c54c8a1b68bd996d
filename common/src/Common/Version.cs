using System;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// How far a build is from release.
  /// </summary>
  public enum ReleaseType
  {
    Alpha,
    Beta4,
    Stable,
    Release
  }

  /// <summary>
  /// A product or engine version: major.minor.build.revision and the kind of release.
  /// </summary>
  public class Version
  {
    readonly System.Version _Number;
    readonly ReleaseType _ReleaseType;

    public Version(int major, int minor, int build, int revision, ReleaseType releaseType)
    {
      _Number = new System.Version(major, minor, build, revision);
      _ReleaseType = releaseType;
    }
    public Version(int major, int minor, int build, int revision)
      : this(major, minor, build, revision, ReleaseType.Release)
    {
    }
    /// <summary>
    /// Reads "major.minor[.build[.revision]]"; missing parts are 0.
    /// </summary>
    public Version(string version)
    {
      System.Version number = new System.Version(version);
      _Number = new System.Version(number.Major, number.Minor, Math.Max(number.Build, 0), Math.Max(number.Revision, 0));
      _ReleaseType = ReleaseType.Release;
    }

    public int Major { get { return _Number.Major; } }
    public int Minor { get { return _Number.Minor; } }
    public int Build { get { return _Number.Build; } }
    public int Revision { get { return _Number.Revision; } }
    public ReleaseType ReleaseType { get { return _ReleaseType; } }

    /// <summary>
    /// "major.minor.build.revision", with the release kind after it unless it is a release.
    /// </summary>
    public override string ToString()
    {
      if (_ReleaseType == ReleaseType.Release)
        return _Number.ToString();
      return _Number + " " + _ReleaseType;
    }
  }
}
