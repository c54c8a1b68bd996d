/*
 * Declares the install or uninstall direction and the kinds a registry item value can take.
 */
using System;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer {
	public enum InstallAction {
		Install,
		Uninstall
	}

	public enum RegistryItemKind {
		Binary,
		Bool,
		Currency,
		Date,
		DateTime,
		ExpandString,
		Float,
		Integer,
		String,
		Time
	}
}
