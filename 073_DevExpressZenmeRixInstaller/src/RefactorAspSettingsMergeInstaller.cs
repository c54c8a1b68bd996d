/*
 * Supplies "RefactorAsp" as the product name to the inherited settings-merge installer, which
 * RunInstaller(true) exposes to installer tooling.
 */
using Microsoft.Win32;
using System.ComponentModel;
using System.Configuration.Install;

namespace DevExpress.ZenmeRix.Installer
{
	[RunInstaller(true)]
	public class RefactorAspSettingsMergeInstaller : BaseSettingMergeInstaller
	{
		protected override string ProductName
		{ 
			get
			{
				return "RefactorAsp";
			}
		}
	}
}
