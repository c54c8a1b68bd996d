/*
 * Exposes the SecurityAction of a permission set, using the System.Security.Permissions enum.
 */
using System;
using System.Security.Permissions;

namespace DevExpress.ZenmeRix.MetaData {
	public interface IPermissionSetInfo {
		SecurityAction Action { get; }
	}

}
