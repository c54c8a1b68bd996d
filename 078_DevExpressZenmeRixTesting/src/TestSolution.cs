/*
 * Creates the Visual Studio solution that test projects are added to. The parameterless
 * constructor closes any open solution and creates TestSolution.sln in a fresh ZenmeRix_TestN
 * folder under the temp path. The other constructor creates a named solution at a given folder
 * without closing first. TestProject reads and increments ProjectCount to number its projects, and
 * Close either keeps the files for reopening or hands the folder to FileCleanUpHelper.
 */
using System.IO;
using DevExpress.SolriNex.Core;
using EnvDTE;

namespace DevExpress.ZenmeRix.Testing {
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;
	using Solution = EnvDTE.Solution;
	public class TestSolution {
    private const string SolutionName = @"TestSolution.sln";
		private string m_DirectoryPath = null;
		private Solution m_Solution = null;
    private bool _SaveFirst = false;
    private int _ProjectCount = 0;
    private string _DefaultName = SolutionName;

		public TestSolution() {
			// Create the tempoary solution files in the "TEMP" folder
      m_DirectoryPath = CreateUniqueSolutionDirectoryPath();

			// Close the current solution
			m_Solution = SolriNex.ApplicationObject.Solution;
			// SaveFirst is still false here, so an open solution is closed without saving.
			if (m_Solution.IsOpen)
				m_Solution.Close(SaveFirst);
				
			// Create the new solution
			m_Solution.Create(m_DirectoryPath, SolutionName);
      // Fails the test at once if creation did not leave the solution open.
      Assert.IsTrue(m_Solution.IsOpen, @"TestSolution is not open.");

      _ProjectCount = 0;
		}
		
    /// <summary>
    /// DefaultName becomes the given solution name, which Open and TestProject use; the current
    /// solution is not closed first.
    /// </summary>
    public TestSolution(string solutionDistanation, string solutionName) {
			// Create the tempoary solution files in the selected folder (location,name)
			m_DirectoryPath = solutionDistanation;

			m_Solution = SolriNex.ApplicationObject.Solution;
				
			// Create the new solution
			m_Solution.Create(m_DirectoryPath, solutionName);
      _DefaultName = solutionName;
    }
		
		/// <summary>
		/// Tries ZenmeRix_Test1, ZenmeRix_Test2 and so on until it finds a folder that does not
		/// exist, then creates it.
		/// </summary>
		static string CreateUniqueSolutionDirectoryPath() {
			string result;
			string tempFolder = Path.GetTempPath();
			int number = 1;
      do {
        result = Path.Combine(tempFolder, @"ZenmeRix_Test" + number++);
      } while (Directory.Exists(result));
			Directory.CreateDirectory(result);
			return result;
		}
		
    /// <summary>
    /// Reopens the solution file at DirectoryPath combined with DefaultName; does nothing if either
    /// is empty, or if the solution object is null or already open.
    /// </summary>
    public void Open() {
      if (_DefaultName == null || _DefaultName == string.Empty || 
        m_DirectoryPath == null || m_DirectoryPath == string.Empty)
        return;
      if (m_Solution == null || m_Solution.IsOpen)
        return;
      string solutionName = Path.Combine(m_DirectoryPath, _DefaultName);
      if (solutionName == null || solutionName == string.Empty)
        return;
      m_Solution.Open(solutionName);
    }
    
    public void Close() {
			if (m_Solution == null || !m_Solution.IsOpen)
				return;
      m_Solution.Close(SaveFirst);
      // Without saving, the folder is queued for deletion and the path and solution are cleared,
      // so a later Open returns early; with SaveFirst set both are kept for reopening.
      if (!SaveFirst) {
        FileCleanUpHelper.AddDirectory(m_DirectoryPath);
        m_DirectoryPath = null;
        m_Solution = null;
      }
		}

    public bool SaveFirst {
      get { return this._SaveFirst; }
      set { this._SaveFirst = value; }
    }

    public TestProject AddProject(Language language) {
      return new TestProject(this, language);
    }

    public TestProject AddProject(string name, Language language) {
      return new TestProject(this, language, name);
    }

    public string DirectoryPath {
      get { return this.m_DirectoryPath; }
      set { this.m_DirectoryPath = value; }
    }

    public string DefaultName {
      get { return this._DefaultName; }
      set { this._DefaultName = value; }
    }

    /// <summary>
    /// Counter that TestProject reads for its default name and then increments.
    /// </summary>
    internal int ProjectCount {
      get { return this._ProjectCount; }
      set { this._ProjectCount = value; }
    }

    public Solution Solution {
      get { return this.m_Solution; }
    }

  }
}
