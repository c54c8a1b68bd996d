/*
 * Defines mnemonic modifier bit flags and a two-value match mode.
 */
using System;

namespace CR_Training
{
    [Flags]
    public enum MnemonicModifier
    {
        None = 0,
        Abstract = 1,
        ShorterVersion = 2,
        /// <summary>
        /// Each value is a distinct bit, so Array | Nullable equals 12.
        /// </summary>
        Array = 4,
        Nullable = 8,
        Error = 16
    }
     
    public enum MatchType
    {
        StartsWith = 0,
        Exact = 1
    };
}
