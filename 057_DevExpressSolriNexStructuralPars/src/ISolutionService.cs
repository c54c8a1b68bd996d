/*
 * Declares one lookup that returns an EnvDTE project for a name.
 */
using VSLangProj;
using System.Windows.Forms;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface ISolutionService
	{
		EnvDTE.Project FindEnvDTEProject(string name);
	}
}
