namespace DevExpress.SolriNex.VSCore
{
  /// <summary>
  /// How a C++ project compiles for the CLR: not set (Default), native only (None, NoCLRSupport),
  /// mixed (AsEmbeddedIJW), pure or verifiable MSIL, or the old managed syntax.
  /// </summary>
  public enum CLRSupportType
  {
    Default,
    None,
    NoCLRSupport,
    AsEmbeddedIJW,
    AsPureMSIL,
    AsVerifiableMSIL,
    OldSyntax
  }
}
