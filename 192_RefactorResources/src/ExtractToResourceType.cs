/*
 * Lists the two scopes for extracting a value to a resource.
 */
namespace Refactor_Resources {

	public enum ExtractToResourceType {
		SingleInstance,
		AllInstances
	}
}
