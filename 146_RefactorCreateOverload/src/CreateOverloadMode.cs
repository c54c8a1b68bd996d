/*
 * Enumerates two modes, forMethod and forInterface, for creating overloads.
 */
namespace Refactor_CreateOverload
{
    public enum CreateOverloadMode { forMethod, forInterface };
}
